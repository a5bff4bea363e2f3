/*
 * Holds inspector-edited timeline data: tracks that each pair a model with clip units, a start
 * offset and flags, plus nested timelines that reference other BattleEventTimeline components. The
 * component runs nothing itself, since its Start and Update are empty, and getTrackList returns
 * the track list itself rather than a copy.
 */
using UnityEngine;
using System.Collections.Generic;

//------------------------------------
// Pシー用 timeline
//------------------------------------
[System.Serializable]
public class BattleEventTimeline : MonoBehaviour
{
	//--------------------------------
	// クリップをまとめたもの
	//--------------------------------
	[System.Serializable]
	public class ClipUnit
	{
		/// <summary>
		/// Each unit pairs one clip with its offsets; being serializable lets Unity edit the units
		/// inside each track's list.
		/// </summary>
		public AnimationClip	animationClip;
		public float			startOffsetTime;
		public float			endOffsetTime;	// 必要には思えないが一応作っておく
	};

	//--------------------------------
	// トラック １つ : モデル１つとする
	//--------------------------------
	[System.Serializable]
	public class Track
	{
		public GameObject 	root;				// modelを継承させるためのルート
		public GameObject 	model;
		public List<ClipUnit>	clips;

		public float 		startOffsetTime;	// 自分が再生スタートされるタイミング（このクラスの再生スタート時間から何秒後に始めるか）
		public Vector3 pos = new Vector3(0,0,0);		// spownした後の pos.y: 地表からの高さ

		/// <summary>
		/// Defaults to true, so a newly added track is in use until switched off in the inspector.
		/// </summary>
		public bool isUse = true;			// インスペクタでTrueにしたTrackの再生リストだけを使用して再生する
		public bool destroy;				// 再生終了後死亡するかどうか
		public bool forceInstanciate;		// 強制的にInstanciateするかどうか
		public bool loop;
		public bool stopPreLoopTrack;		// 再生開始時に１つ前のloopトラックを殺すかどうか
		public bool syncParentDestroy;		// 親の破棄に連動して破棄されるかどうか

		// 固定文字表示用デバッグ情報
		public string 		groupName = string.Empty;		// 同時に起動されるもの全体のグループ名
		public string 		idInGroup = string.Empty;		// グループ名の中でのクリップの番号
	};

	//--------------------------------
	// タイムラインを含んだタイムライン
	//--------------------------------
	[System.Serializable]
	public class InnerTimeline
	{
		/// <summary>
		/// Points at another timeline component, so timelines nest as deep as the edited data goes.
		/// </summary>
		public BattleEventTimeline	root;
		public Vector3 pos = new Vector3(0,0,0);

		public float 				startOffsetTime;	// 開始タイミング
		public bool destroy;
		public bool forceInstanciate;

		public string name = string.Empty;
	};

	//-------------------------
	// Public変数
	//-------------------------
	public float 	startOffsetTime;	// 再生開始遅延時間
	public float 	endOffsetTime;		// 終了時間
	public float 	eventInterval;		// clips,tracksの１時間・トラック毎の再生遅延時間
	public bool		useEventInterval = true;

	/// <summary>
	/// Both lists start empty rather than null, so readers can loop over them without a null check.
	/// </summary>
	public List<Track> 			tracks = new List<Track>();
	public List<InnerTimeline> 	innerTimelines = new List<InnerTimeline>();

	//-------------------------
	// プライベート関数
	//-------------------------
	// Use this for initialization	

	// 最初に一度だけ
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}

	// トラックリストを返す
	public List<BattleEventTimeline.Track> getTrackList()
	{
		return tracks;
	}
}
