/*
 * Darkens the whole screen with a black 1×1 texture drawn at alpha_ from OnGUI, and sizes the
 * required BoxCollider to the screen resolution.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
//! スクリーンオーバーレイ.
public class ScreenOverlayLayer : MonoBehaviour {
	
	//! コライダー.
	BoxCollider collider_;
	
	//! 1ピクセルの画像.
	Texture2D image_;
	
	//! 透過値.
	public float alpha_ = 0.5f;
	
	void Awake() {
		
		// コライダーの形を直す.
		collider_ = GetComponent<BoxCollider>();
		collider_.center = Vector3.zero;
		collider_.size = new Vector3(Screen.currentResolution.width, Screen.currentResolution.height, 1.0f);
	}
	
	void Start() {
		
		// 1ピクセルの画像を作成.
		image_ = new Texture2D(1, 1);
		Color color = new Color(0.0f, 0.0f, 0.0f);
		
		// 1Pドットは黒.
		image_.SetPixel(0, 0, color);
		image_.Apply();
	}
	
	/// <summary>
	/// Runs every frame and sets the collider depth to 0, replacing the 1 set in Awake.
	/// </summary>
	void Update() {
		
		//! ウィンドウリサイズに対応する場合は必要.
		collider_.size = new Vector3(Screen.currentResolution.width, Screen.currentResolution.height, 0.0f);
	}
	
	void OnGUI() {
		
		GUI.depth = 0;
		// The texture exists only after Start, and an alpha_ of 0 or less draws nothing; GUI.color
		// gives the black pixel its transparency.
		if (alpha_ > 0.0f && image_ != null) {
			
			// 背景を暗くする.
			GUI.color = new Color(0.0f, 0.0f, 0.0f, alpha_);
			GUI.DrawTexture(new Rect(0, 0, Screen.currentResolution.width, Screen.currentResolution.height), image_);
		}
	}
}
