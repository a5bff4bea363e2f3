/*
 * Wraps one RenderingSnapshotWorker, created on a new GameObject, to capture a texture. process
 * hands the worker the root, size, format and alpha. When the worker reports the texture, it is
 * stored in snapshot_ before the caller's callback runs, so IsValid and Snapshot reflect the
 * result only after completion.
 */
using UnityEngine;

/**
 * 指定されたObject以下のオブジェクトに対して
 * スナップショットを取る
 * 生成されたスナップショットはcallback関数で渡される
 */
public class RenderingSnapshot {
	
	private Texture snapshot_;
	private RenderingSnapshotWorker worker_;

	public delegate void Callback( Texture texture );

	public RenderingSnapshot(){}
	
	public bool IsValid { get { return ( null != snapshot_ ); } }
	public Texture Snapshot { get { return snapshot_; } }

	public GameObject Worker{
		get{
			if ( null != worker_ ) {
				return worker_.gameObject;
			} else {
				return null;
			}
		}
	}
	
	public void release() {
		// Needs a prior process call, since worker_ is assigned only there.
		worker_.release( false );
	}

	// @param callback 完了通知ハンドラ
	// @param root スナップショットを取る対象のオブジェクト
	// @param width 生成テクスチャの横幅
	// @param height 生成テクスチャの縦幅
	public RenderingSnapshotWorker process(
		GameObject root,
		int width, int height,
		RenderTextureFormat format,
		Callback callback,
		float alpha = 0.0f )
	{
		//workerのスナップショットを作成する
		worker_ = new GameObject( typeof( RenderingSnapshotWorker ).Name ).AddComponent< RenderingSnapshotWorker >();
		worker_.process(
			root, width, height, format,
			delegate( Texture texture ){
				//スナップショットを取得
				snapshot_ = texture;
				//callbackを実行する
				callback(texture);
			}, 
			true, 
			alpha);
		return worker_;
	}
	
	
}
