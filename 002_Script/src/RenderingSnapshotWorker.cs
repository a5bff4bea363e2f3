/*
 * Renders a GameObject hierarchy once into a new RenderTexture through a temporary orthographic
 * camera and passes the texture to a callback. process parents the root under this worker at a
 * position chosen per call. A coroutine then waits for a static render lock that only one worker
 * can hold at a time, and builds the camera and texture. OnPostRender flags the render as done,
 * and Update delivers the texture, frees the lock and switches the camera off. It then either
 * releases the texture or polls it and re-renders if its contents are lost. The worker holds the
 * texture only weakly, so Update destroys the worker once the texture has been collected.
 */
using UnityEngine;
using System.Collections;

//! レンダリングのスナップショットを保存したレンダリングテクスチャを取るワーカー.
public class RenderingSnapshotWorker : MonoBehaviour {
	
	//! 完了通知.
	public delegate void Callback(Texture texture);

	//! 座標を保存しておく.
	Vector3 oldPosition_;

	//! callback.
	Callback callback_;
	
	//! 次のオブジェクト配置のズレ量.
	const int counterLimit_g = 100;
	
	// カウンター.
	static int counter_g;
	
	//! 除去フラグ.
	bool isRemove_;

	//! 更新を許可するオブジェクト.
	MeshRenderer[] validObjects_;
	
	//! 更新を許可するSysFondTextのオブジェクト.
	SysFontText[] validSysfontObjects_;
	
	//! キャンセルフラグ.
	bool bCancel_;
	
	//! texture.
	System.WeakReference textureRef_;

	//! カメラ.
	Camera camera_;

	//! レンダリング中のフラグ.
	bool bRendering_;
	
	//! レンダリングカウンタ.
	static int renderCount_g = 0;
	
	//! レンダリングカウントの最大値.
	static readonly int renderCountMax_g = 1;


	// 一時的なオブジェクトの生成数のチェック.
	static readonly int objectGCCheckCount_g = 15;

	// 一時的なオブジェクトの生成数（前回クリアチェックからの）.
	static int objectCount_g;
	
	// 一時的なオブジェクトのチェック間隔.
	static readonly float objectGCCheckTime_g = 10.0f;
	
	// 一時的なオブジェクトのGCチェック時間.
	static float objectGCElapsedTime_g = 0.0f;

	static int count_ = 0;

	//! レンダリングカウンタのリセット（レンダリングリソースの総数が分かる時しか使用してはならない）.
	public static void resetRenderCounter() {
		renderCount_g = 0;
	}

	//! レンダリングのロック
	bool lockRender(bool bLock) {

		// Returns true only when this call took or gave back a slot; with renderCountMax_g at 1, a
		// second worker's lockRender(true) returns false until the holder unlocks.
		bool result = false;
		
		if (bLock) {
			
			// 不使用中の場合.
			if (renderCount_g < renderCountMax_g) {

				// インクリメント.
				++renderCount_g;

				// フラグを立てる.
				bRendering_ = true;		
				result = true;
			}

		} else {
			
			// Unlocking does nothing unless this worker holds the lock, so the unlock in Update
			// followed by the one in OnDestroy lowers the shared count once.
			if (bRendering_) {
				
				// デクリメント.
				if (renderCount_g > 0) {
					--renderCount_g;
					result = true;
				}

				// フラグを消す.
				bRendering_ = false;
			}
		}
		
		return result;
	}

	//! フォーカス管理フラグ.
	bool isFocus_ = true;

	public void process(GameObject root, int width, int height, RenderTextureFormat format, Callback callback, bool isAutoDelete, float alpha = 0.0f) {
		
		bCancel_ = false;
		
		// objectCount_g counts live workers, since OnDestroy decrements it. Once more than 15
		// exist and over 10 seconds have passed since the last accepted unload, an unused-asset
		// unload is requested. The time stamp moves only when the collector returns non-null, so a
		// refused request is tried again on the next call.
		++objectCount_g;
		if (objectCount_g > objectGCCheckCount_g) {
			float timeDiff = Time.realtimeSinceStartup - objectGCElapsedTime_g;
			if (timeDiff > objectGCCheckTime_g) {
				if (ServiceLocator<RegularGarbageCollector>.Instance.unloadUnusedAssets() != null) {
					objectGCElapsedTime_g = Time.realtimeSinceStartup;
				}
			}
		}
		bRendering_ = false;
		
		// 反映.
		setHierarchy(root, height, alpha);
		// The hierarchy is placed at once, but the camera and texture are built only when the
		// coroutine holds the lock, which may be several frames later.
		StartCoroutine(_process(root, width, height, format, callback, isAutoDelete, alpha));
	}

	IEnumerator _process(GameObject root, int width, int height, RenderTextureFormat format, Callback callback, bool isAutoDelete, float alpha = 0.0f) {

		// Polls once per frame; textureRef_ stays null until then, so Update ignores this worker.
		while (!lockRender(true)) {
			yield return null;
		}

		callback_ = callback;

		// カメラ作成
		camera_ = gameObject.AddComponent<Camera>();

		// フィールドメッセージテクスチャ作成
		RenderTexture texture = new RenderTexture(width, height, 0, format);
		texture.useMipMap = false;
		texture.isCubemap = false;
		texture.wrapMode = TextureWrapMode.Clamp;
		texture.filterMode = FilterMode.Point;
		// Only a weak reference is kept, so once the texture is collected Update destroys this
		// worker.
		textureRef_ = new System.WeakReference(texture);
		texture.Create();
		
		// カメラ設定
		camera_.renderingPath = RenderingPath.VertexLit;
		camera_.far = 500.0f;
		camera_.orthographic = true;
		// orthographicSize is half the view height in world units, so one unit maps to one pixel;
		// integer division drops an odd pixel, e.g. height 101 gives 50.
		camera_.orthographicSize = height / 2;
		camera_.backgroundColor = new Color(0.0f, 0.0f, 0.0f, alpha);
		
		camera_.targetTexture = texture;
		camera_.ResetAspect();
	}
	
	//! 階層構造の設定を行う.
	void setHierarchy(GameObject root, int height, float alpha) {
		
		// counter_g is split into three base-100 digits. For example, 12345 gives counterX 45,
		// counterY 23 and hoge 1, which places the worker at (45000, 11000, -23300). Positions
		// wrap after 1,000,000 calls.
		int counterY = ((counter_g / counterLimit_g) % counterLimit_g);
		int hoge = counter_g / (counterLimit_g * counterLimit_g);
		int counterX = (counter_g % counterLimit_g);
		float x = counterX * 1000;
		float y = hoge * 1000;
		float counterZ = counterY * 1000;
		
		counter_g = (counter_g + 1) % (counterLimit_g * counterLimit_g * counterLimit_g);
		
		// Parenting keeps the root's world position, so the worker is first put at (0, 0, -300) to
		// fix the root's offset and then moved to its slot together with the root.
		transform.position = new Vector3(0.0f, 0.0f, -300);
		root.transform.parent = transform;	
		transform.position = new Vector3(x, (y + 10000), -300 - counterZ);
		
		// 更新を許可するオブジェクトを取得.
		validObjects_ = root.GetComponentsInChildren<MeshRenderer>();
		validSysfontObjects_ = root.GetComponentsInChildren<SysFontText>();
	}

	void OnDestroy() {
		
		// レンダリングのロックを解除する.
		lockRender(false);

		--objectCount_g;

		// 解放.
		release(true);
	}
	
	//! OnPostRenderイベント.
	void OnPostRender() {
		
		if ((null != camera_) && (null != camera_.targetTexture) && (null != callback_)) {
			isRemove_ = true;
		}
	}
	
	void OnApplicationFocus(bool isFocus) {
		isFocus_ = isFocus;
	}

	//! カメラからObjectを物理的に取り除き視覚的にカメラのターゲットから遠ざける事で追加の処理を減らす.
	void onRecovery() {
		
		// Recovery applies only after a completed snapshot, when the target has been cleared. It
		// re-renders into the same texture, and the countdown of 2 makes Update wait two frames
		// before switching off again.
		if ((null == camera_) || (null != camera_.targetTexture)) {
			return;
		}
		
		Debug.Log("RenderingSnapshotWorker::onRecovery");
		
		RenderTexture texture = textureRef_.Target as RenderTexture;

		isRemove_ = true;
		removeCountDown_ = 2;
		
		// ターゲットを元に戻す.
		setAllEnable(true);
		camera_.targetTexture = texture;
		camera_.enabled = true;
	}
	
	//! レンダリング対象全体のオンオフ.
	void setAllEnable(bool enable) {
		foreach (MeshRenderer renderer in validObjects_) {
			
			// null check
			if (null == renderer) {
				continue;
			}
			
			renderer.gameObject.active = enable;
		}
		
		foreach (var text in validSysfontObjects_) {
			
			// null check
			if (null == text) {
				continue;
			}
			
			text.gameObject.active = enable;
		}
	}

	//! コンテキストロストチェック.
	IEnumerator onCheckLostTexture() {
		
		// Checks every 0.25 seconds, and only while the application has focus; IsCreated turning
		// false means the contents were lost.
		while (true) {
			
			yield return new WaitForSeconds(0.25f);
			
			if ((isFocus_) && textureRef_.IsAlive) {
				RenderTexture texture = textureRef_.Target as RenderTexture;
				if (!texture.IsCreated()) {
					onRecovery();
					yield break;
				}
			}
		}
	}
	
	//! カメラターゲットテクスチャ除去までリトライする為のカウンタ.
	int removeCountDown_ = 1;
	
	//! Update is called once per frame
	void Update () {
	
		if (textureRef_ == null) {
			return;		
		}
	
		if (!textureRef_.IsAlive && !isRemove_) {
			
			// テクスチャは寿命が来ているので何もしない.
			DestroyObject(gameObject);
			return;
		}
		
		if (isRemove_) {
			// Post-decrement: the default of 1 skips one frame (1 returns, then 0 passes), and
			// onRecovery's 2 skips two.
			if (removeCountDown_-- > 0) {
				return;
			}
			
			// レンダリング完了.
			if (callback_ != null) {
			
				callback_(camera_.targetTexture);
				callback_ = null;

				// Freed right after delivery so the next waiting worker can render.
				lockRender(false);

				RenderTexture renderTexture = textureRef_.Target as RenderTexture;
				if (null != renderTexture) {
					renderTexture.DiscardContents();
				}
			}
			
			// カメラからターゲットのテクスチャを開放.
			isRemove_ = false;
			setAllEnable(false);
			camera_.targetTexture = null;
			camera_.enabled = false;
			
			if (bCancel_) {
				releaseRenderTexture();
			}else {
				StartCoroutine("onCheckLostTexture");
			}
		}
	}
	
	//! 解放命令.
	public void cancel() {
		bCancel_ = true;
	}
	
	//! 解放.
    public void release(bool isForceRelease = false) {

		cancel();
		
		// isForceReleaseがfalseの時はbCancel_フラグを見てコルーチンが最後にreleaseを呼び出す
		if ((null == callback_) || isForceRelease) {
		    if ((null != textureRef_) && (textureRef_.IsAlive)) {
    	    	releaseRenderTexture();
		    }
		}
	}
	
	//! レンダリングテクスチャのリリース.
	void releaseRenderTexture(){

		RenderTexture renderTexture = textureRef_.Target as RenderTexture;
		if (null != renderTexture)
		{
			renderTexture.Release();
		}
	}
}
