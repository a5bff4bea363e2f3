using UnityEngine;

/// <summary>
/// コンテナ上の画面表示ターゲット情報.
/// </summary>
[System.Serializable]
public class Target
{
	public ResourceType type_;				// 表示ターゲットのタイプ.
	public Transform transform_;			// 表示ターゲットのポジション情報.
}
	
/// <summary>
/// ゆっくり動かすパス情報.
/// </summary>
[System.Serializable]
public class PathPoint
{
	/// <summary>
	/// Outer point of the path.
	/// </summary>
	public Vector3 point1_;					// パス1(外側).
	public Vector3 point2_;					// パス2(内側).
}
