namespace Script
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	
	//---------------------------------------------------------------------
	/// <summary>
	/// レイアウター.
	/// </summary>
	//---------------------------------------------------------------------
	public class Layouter
	{
		//-----------------------------------------------------------------
		/// <summary>
		/// 性別.
		/// </summary>
		//-----------------------------------------------------------------
		public enum SexType : int
		{
			MALE,		///< 男性.
			FEMALE,		///< 女性.
			UNKNOWN,	///< 不明.
		}
		
		public static readonly string selectorNodeName_g	= "selector";
		public static readonly string messageNodeName_g		= "messageLayout/message";
		public static readonly string textNodeName_g		= "text";
		public static readonly string fileGroupName_g		= "Layouter";
		public static readonly string nextNodeName_g		= "next";

		private const int bgImageLayerId_g		= 2;	///< LayerのID(システム用).
		private const int bgEffectLayerId_g		= 1;	///< LayerのID(システム用).
		private const int postEffectLayerId_g	= 0;	///< LayerのID(システム用).

		private const int anchorCenter_g	= 9;	///< アンカー中央.
		private const int anchorBottom_g	= 7;	///< アンカー下.

		static uint entityCounter_	= 0;	///< エンティティ用カウンタ.

		private GameObject layoutTree_	= null;	///< レイアウトツリー.
		private EffectiveText effectiveText_ = null;					///< 文章表示エフェクト.
		private ScriptCommandSelector commandSelector_ = null;	///< コマンドセレクター.
		
		//! エンティティのリスト.
		private Dictionary<uint, EffectiveEntity> entityList_ = new Dictionary<uint, EffectiveEntity>();

		//! バインド済み関数リスト.
		private List<string> functionList_ = new List<string>();

		private static int counter_g = 0;///< カウンタ.

		private Interpreter interpreter_;							///< スクリプトのインタプリタ.

		public static bool isClickEnable_ = true;

		public static bool isAutoSkip_ = false;							///< 未読時もスキップするか.
		public static bool isFullAutoSkip_ = false;						///< 最後まで.

		//-----------------------------------------------------------------
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		//-----------------------------------------------------------------
		public Layouter(Environment env, Interpreter interpreter)
		{
			bindFunctions(env, interpreter);
		}

		//-----------------------------------------------------------------
		/// <summary>
		/// レイアウトツリープロパティ.
		/// </summary>
		//-----------------------------------------------------------------
		public GameObject LayoutTree {
			get {
				return layoutTree_;
			}
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// 関数群のバインド.
		/// </summary>
		//-----------------------------------------------------------------
		private void bindFunctions(Environment env, Interpreter interpreter)
		{
			clear();

			Functions funcs = env.Funcstion;
			interpreter_ = interpreter;

			functionList_.Add(funcs.bind< string >("loadLayout", loadLayout));
			functionList_.Add(funcs.bind< uint, string, string >("loadChara", loadChara));
			functionList_.Add(funcs.bind< uint, string, string >("loadObject", loadObject));
			functionList_.Add(funcs.bind< uint, string, float, float, float, float >("createPlane", createPlane));
			functionList_.Add(funcs.bind< uint >("removeObject", removeObject));
			functionList_.Add(funcs.bind< uint, bool >("setVisible", setVisible));
			functionList_.Add(funcs.bind< uint, int, float >("playEffect", playEffect));
			functionList_.Add(funcs.bind< uint >("stopEffect", stopEffect));
			functionList_.Add(funcs.bind< IEnumerator, uint >("waitEffectEnd", waitEffectEnd));
			functionList_.Add(funcs.bind< IEnumerator >("waitEffectEndAll", waitEffectEndAll));
			functionList_.Add(funcs.bind< int >("setMessageSpped", setMessageSpped));
			functionList_.Add(funcs.bind("clearMessage", clearMessage));
			functionList_.Add(funcs.bind< bool >("setVisibleMessage", setVisibleMessage));
			functionList_.Add(funcs.bind< string >("setSelectTitle", setSelectTitle));
			functionList_.Add(funcs.bind< string >("getSelectTitle", getSelectTitle));
			functionList_.Add(funcs.bind< string >("addSelectCommand", addSelectCommand));
			functionList_.Add(funcs.bind< IEnumerator >("showSelectCommand", showSelectCommand));
			functionList_.Add(funcs.bind< IEnumerator, int >("showSelectCommandSkip", showSelectCommandSkip));
			functionList_.Add(funcs.bind("closeCommand", closeCommand));
			functionList_.Add(funcs.bind< IEnumerator, float >("fadeout", fadeout));
			functionList_.Add(funcs.bind< IEnumerator, float >("fadein", fadein));
			functionList_.Add(funcs.bind< IEnumerator, string >("playScript", playScript));
			functionList_.Add(funcs.bind< bool >("isAutoSkip", isAutoSkip));
			functionList_.Add(funcs.bind< bool >("isFullAutoSkip", isFullAutoSkip));
			functionList_.Add(funcs.bind< bool >("isAutoSkipAll", isAutoSkipAll));

			bind(env);

			EffectiveAnimation.bind(env);
			EffectiveText.bind(env);
			interpreter.setMessageRenderer(renderMessage);
		}

		//-----------------------------------------------------------------
		/// <summary>
		/// 関数バインド.
		/// </summary>
		/// <remarks>
		/// 定数系も扱う予定.
		/// </remarks>
		//-----------------------------------------------------------------
		private void bind(Environment env)
		{
			Variables vars = env.Variable;
			
			vars["EthnicType_Human"]	= 0;
			vars["EthnicType_Oni" ]		= 1;
			vars["EthnicType_Evil"]		= 2;
			vars["SexType_Male"]		= (int)SexType.MALE;
			vars["SexType_Female"]		= (int)SexType.FEMALE;
			vars["SexType_Unknown"]		= (int)SexType.UNKNOWN;
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// レイアウト内容のクリア.
		/// </summary>
		//-----------------------------------------------------------------
		public void clear()
		{
			// Unbinds by the names returned from bind; on first construction functionList_ is
			// still empty, so this loop does nothing then.
			Functions funcs = Singleton<Environment>.Instance.Funcstion;
			foreach(string name in functionList_)
			{
				funcs.unbind(name);
			}
			
			unloadLayout();
			
			// Entities are parented under layout nodes, but unloadLayout destroys only the tree;
			// this loop still destroys each component and empties the list so no stale handle
			// stays valid.
			foreach(KeyValuePair<uint, EffectiveEntity> entity in entityList_)
			{
				UnityEngine.Object.Destroy(entity.Value);
			}
			entityList_.Clear();
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// エンティティの登録.
		/// </summary>
		/// <returns>生成したハンドル.</returns>
		/// <param name="category">カテゴリ.</param>
		/// <param name="fileName">ファイル名.</param>
		/// <param name="anchor">アンカー位置.</param>
		/// <param name="parent">設置する親.</param>
		//-----------------------------------------------------------------
		private uint registEntity(string category, string fileName, int anchor, UnityEngine.Transform parent)
		{			
			// The counter goes into the name so every entity name, and so its CRC32 handle,
			// differs; the same file loaded twice still gets two handles.
			string name = string.Format("{0}:{1}:{2}", category, entityCounter_, fileName);
			entityCounter_++;
			
			EffectiveEntity entity = new UnityEngine.GameObject (name).AddComponent< EffectiveEntity >();
			entity.transform.parent = parent;
			entity.transform.localPosition = Vector3.zero;
			entity.load (fileName, fileGroupName_g, anchor, layoutTree_.transform);
			
			// Handles are CRC32 values of the entity name. Dictionary.Add throws if two names ever
			// hash to the same value, so the counter must keep advancing and is never reset.
			uint handle = CRC32.Compute (name);
			entityList_.Add (handle, entity);
			
			return handle;
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// エンティティの取得.
		/// </summary>
		/// <returns>エンティティ.</returns>
		/// <param name="handle">ハンドル.</param>
		//-----------------------------------------------------------------
		public EffectiveEntity getEntity(uint handle)
		{
			if (!entityList_.ContainsKey(handle))
				return null;
			return entityList_[handle];
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// 板ポリの生成.
		/// </summary>
		/// <returns>生成したハンドル.</returns>
		/// <param name="color">面の色.</param>
		/// <param name="parent">設置する親.</param>
		//-----------------------------------------------------------------
		private uint createPlane(Color color, UnityEngine.Transform parent)
		{			
			string name = string.Format ("geometry:{0}:plane", entityCounter_);
			entityCounter_++;
			
			EffectiveEntity entity = new UnityEngine.GameObject (name).AddComponent<EffectiveEntity> ();
			entity.transform.parent = parent;
			entity.transform.localPosition = Vector3.zero;
			entity.createPlane (color, layoutTree_.transform);
			
			uint handle = CRC32.Compute (name);
			entityList_.Add (handle, entity);
			
			return handle;
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// ノードの検索.
		/// </summary>
		/// <returns>ノードのTransform.</returns>
		/// <param name="name">ノード名.</param>
		//-----------------------------------------------------------------
		public UnityEngine.Transform findNode(string name)
		{
			if (null == layoutTree_)
				return null;
			return layoutTree_.transform.Find(name);
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// レイアウトにオブジェクトをロード.
		/// </summary>
		/// <returns>オブジェクトのハンドル.</returns>
		/// <param name="nodeName">ノード名</param>
		/// <param name="fileName">ファイル名.</param>
		/// <param name="anchor">アンカー位置</param>
		//-----------------------------------------------------------------
		private uint loadEntity(string nodeName, string fileName, int anchor)
		{
			// Returns 0 when the file name is empty or the node is absent. Scripts see 0 as
			// "nothing created", and every handle-based call below ignores handles it does not
			// hold.
			if (fileName == string.Empty)
				return 0;
			UnityEngine.Transform node = findNode (nodeName);
			if (null == node)
				return 0;
			
			return registEntity(nodeName, fileName, anchor, node);
		}

		// 静的なレイアウトロード
		// カメラ位置を変えたくないレイアウトツリー
		private void loadLayout(string name)
		{
			// The previous layout, its text effect, selector and camera are released first, so
			// only one layout tree exists at a time.
			unloadLayout();

			layoutTree_ = GameObject.Instantiate (SceneResources.load<GameObject> (name)) as GameObject;

			// Scales horizontal screen offsets by screen height against a 720-pixel base. At 1080
			// pixels high the ratio is 1.5, so an offset of 100 becomes 150.
			float radio =  (float)(Screen.height) / 720f;
			foreach (EZScreenPlacement place in layoutTree_.GetComponentsInChildren<EZScreenPlacement>()) {
				// Only placements tied to the left or right screen edge are scaled; centred and
				// vertical placements keep their authored offsets.
				if(place.relativeTo.horizontal == EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT
					|| place.relativeTo.horizontal == EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT)
				{ //左右の場合のみスケールアップ
					place.screenPos.x *= radio;
				}
			}

			setupLayout (layoutTree_);
		}

		private bool isClick()
		{
			if(!isClickEnable_) return false;	// 外部扱いでクリック無効状態になっている

			bool isMouseTap = false;

			// メッセージ送り状態は優先位置を移動させる
			Vector3 pos = Input.mousePosition;
			if (Input.GetMouseButtonDown (0) && !UIManager.instance.DidAnyPointerHitUI ()) {
				isMouseTap = true;
			}

			// Holding skip counts as a click on every frame, so text waits pass at once while
			// skipping. A click that lands on UI is ignored so buttons do not also advance text.
			return isMouseTap || IsSkip || Input.GetKeyDown (KeyCode.Return);
		}

		//-----------------------------------------------------------------
		// スキップ状態を調べる
		//-----------------------------------------------------------------
		public static bool IsSkip
		{
			get {
				// While clicks are disabled from outside, skip is reported off too, so neither
				// Control nor the auto-skip flags can push the story forward.
				if (! isClickEnable_)
					return false;

				return Input.GetKey(KeyCode.LeftControl) || isAutoSkipAll();
			}
		}


		private static bool isAutoSkip()
		{
			return isAutoSkip_;
		}

		private static bool isFullAutoSkip()
		{
			return isFullAutoSkip_;
		}

		public static bool isAutoSkipAll()
		{
			return isAutoSkip_ || isFullAutoSkip_;
		}

		//======================================================================

		private IEnumerator processNexWait()
		{
			Transform nexNode = findNode (messageNodeName_g + "/" + nextNodeName_g);
			if (null == nexNode)
				yield break;
			
			// The "next" marker is shown only while waiting and hidden again once the wait ends;
			// setupLayout starts it hidden.
			nexNode.gameObject.active = true;

			UIButton button = nexNode.GetComponent< UIButton >();
			if (null != button)
			{
				// ボタンのクリック待ち（UIスタイル）
				ScriptButtonEventMediator eventMediator = button.gameObject.GetComponent< ScriptButtonEventMediator >();
				bool isClick = false;
				// The mediator is added in setupLayout; this replaces its callback each wait so
				// the click sets this wait's local flag.
				eventMediator.setup( delegate( object argv ){ isClick = true; }, null );
		
				while (! isClick)
					yield return 0;
			}
			else
			{
				// 通常押した判定でのウェイト
				while (! this.isClick())
					yield return 0;
			}
			
			nexNode.gameObject.active = false;
			
		}


		// 親カメラを登録する.
		private void registUiCamera(Camera camera)
		{
			UIManager uiMgr = UIManager.instance;
			// UIマネージャ経由でカメラを登録
			foreach( EZCameraSettings cs in uiMgr.uiCameras ) {
				if (cs.camera.Equals (camera)) {
					return; // 同じカメラがすでに登録されているので登録しない.
				}
			}
			// The camera is appended at the end of the UI camera list with a full layer mask; a
			// camera already present is not added twice.
			uiMgr.AddCamera (camera, (LayerMask)(-1), 10000f, uiMgr.uiCameras.Length);

			// フルスクリーン対応カメラに登録.
			ServiceLocator<FullScreenChanger>.Instance.addFullScreenCamera(camera);
		}

		// 親カメラを解放する.
		private void unregistUiCamera(Camera camera)
		{
			UIManager uiMgr = UIManager.instance;
			if (null == uiMgr)
				return;

			// 解放
			int index = 0;
			// The index counts position in uiCameras so RemoveCamera gets the slot of the matching
			// camera. Only the first match is removed.
			foreach(EZCameraSettings cs in uiMgr.uiCameras){
				if (cs.camera.Equals (camera)) {
					uiMgr.RemoveCamera (index);

					// フルスクリーン対応カメラから解除.
					ServiceLocator<FullScreenChanger>.Instance.deleteFullScreenCamera(camera);
					return;
				}
				index++;
			}
		}

		private void setupLayout(GameObject layout)
		{
			// The layout is moved far down the z axis so its own camera renders it apart from the
			// rest of the scene.
			layout.transform.position = new Vector3(0.0f, 0.0f, -10000.0f);
			
			// カメラの登録
			Camera camera = layout.transform.GetComponentInChildren< Camera >();

			if (null != camera) {
				// カメラの名前に番号を付けておく
				camera.name = "camera" + counter_g;

				registUiCamera (camera);
			}

			// 文章
			Transform message = findNode (messageNodeName_g + "/" + textNodeName_g);
			if (null != message) {
				effectiveText_ = new GameObject ("EffectiveText").AddComponent< EffectiveText >();
				effectiveText_.transform.parent = message;
				effectiveText_.transform.localPosition = Vector3.zero;
				effectiveText_.setup (message.gameObject.GetComponent< SpriteText >(),
						      processNexWait,
						      isClick);
			}

			// 改めてクリック待ちを作る
			Transform nexNode = findNode (messageNodeName_g + "/" + nextNodeName_g);
			if (null != nexNode) {
				nexNode.gameObject.active = false;
				
				UIButton button = nexNode.GetComponent< UIButton >();
				if (null != button) {
					// The button's click is routed to the mediator's "call" method, which
					// processNexWait later hooks with its callback.
					ScriptButtonEventMediator eventMediator = button.gameObject.AddComponent< ScriptButtonEventMediator >();
					button.scriptWithMethodToInvoke = eventMediator;
					button.methodToInvoke = "call";
				}
			}
			
			// 選択肢
			Transform selector = findNode (selectorNodeName_g);
			if (null != selector) {
				commandSelector_ = selector.gameObject.AddComponent< ScriptCommandSelector >();
				// The selector starts hidden; showSelectCommand shows it when a script asks for
				// choices.
				commandSelector_.gameObject.active = false;
			}



			counter_g++;
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// レイアウトの破棄.
		/// </summary>
		//-----------------------------------------------------------------
		private void unloadLayout()
		{
			if (null == layoutTree_)
				return;

			// 文章エフェクト
			if (null != effectiveText_) {
				effectiveText_.stop();
				UnityEngine.Object.Destroy(effectiveText_.gameObject);
				effectiveText_ = null;
			}
			// 選択肢
			if (null != commandSelector_) {
				UnityEngine.Object.Destroy (commandSelector_.gameObject);
				commandSelector_ = null;
			}

			// カメラの削除
			Camera camera = layoutTree_.transform.GetComponentInChildren<Camera > ();
			if (null != camera) {
				unregistUiCamera (camera);
			}	
			
			UnityEngine.Object.Destroy (layoutTree_.gameObject);
			layoutTree_ = null;

		}

		//-----------------------------------------------------------------
		/// <summary>
		/// キャラクターイメージの登録.
		/// </summary>
		/// <returns>オブジェクトのハンドル.</returns>
		/// <param name="nodeName">ノード名</param>
		/// <param name="fileName">ファイル名.</param>
		//-----------------------------------------------------------------
		public uint loadChara(string nodeName, string fileName)
		{
			return loadEntity(nodeName, fileName, anchorBottom_g);
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// オブジェクトの登録.
		/// </summary>
		/// <returns>オブジェクトのハンドル.</returns>
		/// <param name="nodeName">ノード名.</param>
		/// <param name="fileName">ファイル名.</param>
		//-----------------------------------------------------------------
		public uint loadObject(string nodeName, string fileName)
		{
			return loadEntity(nodeName, fileName, anchorCenter_g);
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// 板ポリの生成.
		/// </summary>
		/// <returns>生成したハンドル.</returns>
		/// <param name="nodeName">ノード名.</param>
		/// <param name="r">red.</param>
		/// <param name="g">green.</param>
		/// <param name="b">blue.</param>
		/// <param name="a">alpha.</param>
		//-----------------------------------------------------------------
		public uint createPlane(string nodeName, float r, float g, float b, float a)
		{
			UnityEngine.Transform node = findNode(nodeName);
			if (null == node)
				return 0;
			
			return createPlane (new Color (r, g, b, Mathf.Clamp (a, 0.0f, 1.0f)), node);
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// オブジェクトの破棄.
		/// </summary>
		/// <param name="handle">オブジェクトのハンドル.</param>
		//-----------------------------------------------------------------
		public void removeObject(uint handle)
		{		
			if (!entityList_.ContainsKey(handle))
				return;
			entityList_[handle].clear();
			
			entityList_.Remove(handle);
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// 可視属性の変更.
		/// </summary>
		/// <param name="handle">オブジェクトのハンドル.</param>
		/// <param name="visible">true=可視, false=不可視.</param>
		//-----------------------------------------------------------------
		public void setVisible(uint handle, bool visible)
		{
			if (!entityList_.ContainsKey(handle))
				return;
			entityList_ [handle].Visible = visible;
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// エフェクト実行.
		/// </summary>
		/// <param name="handle">オブジェクトのハンドル.</param>
		/// <param name="pattern">エフェクトパターン.</param>
		/// <param name="sec">終了までにかかる秒数.</param>
		//-----------------------------------------------------------------
		public void playEffect(uint handle, int pattern, float sec)
		{
			if (!entityList_.ContainsKey(handle))
				return;
			
			// During skip the effect runs with zero duration so it completes at once.
			entityList_[handle].play(pattern, IsSkip ? 0.0f : sec);
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// エフェクト停止.
		/// </summary>
		/// <param name="handle">オブジェクトのハンドル.</param>
		//-----------------------------------------------------------------
		public void stopEffect(uint handle)
		{
			if (!entityList_.ContainsKey(handle))
				return;
			entityList_ [handle].stop ();
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// エフェクトが終了するまで待つ.
		/// </summary>
		/// <returns>ウェイト.</returns>
		/// <param name="handle">オブジェクトのハンドル.</param>
		//-----------------------------------------------------------------
		public IEnumerator waitEffectEnd(uint handle)
		{
			if (!entityList_.ContainsKey(handle))
				yield break;
			
			EffectiveEntity entity = entityList_ [handle];
			while (entity.IsPlaying) {
				yield return null;
			}
			// One more frame passes after the effect stops, so its final state is applied before
			// the script continues.
			yield return null;
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// 管理下の全エフェクトが終了するまで待つ.
		/// </summary>
		/// <returns>ウェイト.</returns>
		//-----------------------------------------------------------------
		public IEnumerator waitEffectEndAll()
		{
			bool isFinish = false;
			// Restarts the scan after every frame in which any entity is still playing; it
			// finishes only when one full pass finds none playing. With no entities it ends after
			// one frame.
			while(!isFinish)
			{
				isFinish = true;
				foreach (KeyValuePair<uint, EffectiveEntity> kv in entityList_) {
					if(kv.Value.IsPlaying)
					{
						isFinish = false;
						yield return null;
						break;
					}
				}
			}
			yield return null;
		}

		//-----------------------------------------------------------------
		/// <summary>
		/// メッセージの描画.
		/// </summary>
		/// <param name="msg">表示する文章.</param>
		/// <param name="isWait">タグで文章送りのウェイトかけるかどうか.</param>
		//-----------------------------------------------------------------
		public IEnumerator renderMessage(string msg, bool isWait)
		{
			if (null == effectiveText_)
				yield break;
			
			if (!effectiveText_.IsRendererable)
				yield break;
			
			effectiveText_.play (msg, isWait);
			
			while (!effectiveText_.IsFlushed) {
				yield return null;
				
				// 最後に呼び出されてフレームでその子供が全部Destoryされる前にprocessMessageを呼ばれる場合があるので。
				if(null == effectiveText_)
					yield break;
			}
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// メッセージの描画.
		/// </summary>
		/// <param name="msg">表示する文章.</param>
		//-----------------------------------------------------------------
		public IEnumerator renderMessage(string msg)
		{
			return renderMessage (msg, true);
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// スピード設定.
		/// </summary>
		/// <param name="type">速度.</param>
		//-----------------------------------------------------------------
		public void setMessageSpped(int type)
		{
			if (null == effectiveText_)
				return;

			// Script speed values map by index: 0 slow, 1 normal, 2 fast, 3 flush. Values outside
			// 0 to 3 are ignored.
			EffectiveText.SpeedType[] st = new EffectiveText.SpeedType[]{EffectiveText.SpeedType.Slow, EffectiveText.SpeedType.Normal,
				EffectiveText.SpeedType.Fast, EffectiveText.SpeedType.Flush};
			if (st.Length <= type || 0 > type)
				return;
			
			effectiveText_.Speed = st [type];
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// 文章のクリア.
		/// </summary>
		//-----------------------------------------------------------------
		public void clearMessage()
		{
			if (null == effectiveText_)
				return;
			effectiveText_.clearText ();
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// メッセージ表示のオンオフ.
		/// </summary>
		/// <param name="visible">true=表示, false=非表示.</param>
		//-----------------------------------------------------------------
		public void setVisibleMessage(bool visible)
		{
			UnityEngine.Transform node = findNode(messageNodeName_g);
			if (null == node)
				return;
			
			// Rendererを持っている全てのメッシュでオンオフ状態の切り替え
			MeshRenderer[] renderers = node.gameObject.GetComponentsInChildren<MeshRenderer>();
			foreach(var renderer in renderers)
			{
				// Only renderers on active objects are switched, so a hidden "next" marker keeps
				// its renderer state.
				if (renderer.gameObject.active)
					renderer.enabled = visible;
			}
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// 選択肢群のタイトルを登録.
		/// </summary>
		/// <param name="msg">タイトル文字列.</param>
		//-----------------------------------------------------------------
		public void setSelectTitle(string msg)
		{
			if (null == commandSelector_)
				return;
			commandSelector_.setTitle (msg);
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// 選択肢群のタイトルを取得.
		/// </summary>
		/// <returns>タイトル文字列.</returns>
		//-----------------------------------------------------------------
		public string getSelectTitle()
		{
			// Returns an empty string when the layout has no selector.
			return commandSelector_ == null ? string.Empty : commandSelector_.getTitle ();
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// 選択肢の追加.
		/// </summary>
		/// <param name="msg">表示文字列.</param>
		//-----------------------------------------------------------------
		public void addSelectCommand(string msg)
		{
			if (null == commandSelector_)
				return;
			commandSelector_.addCommand (msg);
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// 選択肢群の表示.
		/// </summary>
		/// <returns>処理.</returns>
		//-----------------------------------------------------------------
		public IEnumerator showSelectCommand()
		{
			if (null == commandSelector_)
				yield break;

			commandSelector_.show ();

			while(!commandSelector_.IsSelected) {
				// With a single choice and skip on, that choice is picked automatically so
				// skipping does not stop on it.
				if (commandSelector_.SelectCount == 1 && IsSkip) {
					commandSelector_.onDecide(0);
					yield return null;
					break;
				}
				yield return 0;
			}
			// The last value yielded is the chosen id, which the caller reads as the result.
			yield return commandSelector_.SelectedId;
		}

		private IEnumerator showSelectCommandSkip(int selectId)
		{
			if (null == commandSelector_)
				yield break;
			
			commandSelector_.show ();

			// スキップ中であれば、該当選択肢を指定して選択する
			if(IsSkip)
			{
				// While skipping, the given choice is pressed visibly: 0.3 seconds active, then
				// 0.15 seconds normal, then the selector closes and the id is returned. If no
				// button exists for that id, it waits for a normal choice.
				UIButton btn = commandSelector_.getButton(selectId);
				if (null != btn)
				{
					btn.SetControlState( UIButton.CONTROL_STATE.ACTIVE );
					IEnumerator wait = waitSec( 0.3f );
					while (wait.MoveNext())
						yield return null;
					btn.SetControlState( UIButton.CONTROL_STATE.NORMAL );
					wait = waitSec( 0.15f );
					while (wait.MoveNext())
						yield return null;
					commandSelector_.close();
					yield return selectId;
				}
				else
				{
					while(!commandSelector_.IsSelected) {
						if (commandSelector_.SelectCount == 1 && IsSkip) {
							commandSelector_.onDecide(0);
							yield return null;
							break;
						}
						yield return 0;
					}
					yield return commandSelector_.SelectedId;
				}
			}
			else
			{
				while(!commandSelector_.IsSelected) {
					if (commandSelector_.SelectCount == 1 && IsSkip) {
						commandSelector_.onDecide(0);
						yield return null;
						break;
					}
					yield return 0;
				}
				yield return commandSelector_.SelectedId;
			}
		}
		
			
		//-----------------------------------------------------------------
		/// <summary>
		/// 選択肢群を閉じる.
		/// </summary>
		//-----------------------------------------------------------------
		public void closeCommand()
		{
			if (null == commandSelector_)
				return;
			commandSelector_.close ();
		}

		private IEnumerator waitSec(float sec)
		{
			float started = Time.realtimeSinceStartup;
			// Uses real time, so the wait is unaffected by Time.timeScale.
			while(Time.realtimeSinceStartup < started + sec)
			{
				yield return null;
			}
		}

		//-----------------------------------------------------------------
		/// <summary>
		/// 現在登録されているレイアウトの選択コマンドセレクターの取得(GUIでの動作に使用する)
		/// </summary>
		//-----------------------------------------------------------------
		public ScriptCommandSelector CommandSelector
		{
			get { return commandSelector_; }
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// フェードアウト.
		/// </summary>
		/// <returns>処理.</returns>
		/// <param name="sec">フェードが終了する秒数.</param>
		//-----------------------------------------------------------------
		public IEnumerator fadeout(float sec)
		{
			Fader fader = ServiceLocator<Fader>.Instance;		
			// The fader moves to full opacity; during skip it takes zero seconds.
			fader.play (1.0f, IsSkip ? 0.0f : sec);
			
			while (fader.IsRunning) {
				yield return null;
			}
		}
		
		//-----------------------------------------------------------------
		/// <summary>
		/// フェードイン.
		/// </summary>
		/// <returns>処理.</returns>
		/// <param name="sec">フェードが終了する秒数.</param>
		//-----------------------------------------------------------------
		public IEnumerator fadein(float sec)
		{
			Fader fader = ServiceLocator<Fader>.Instance;
			// The fader moves back to zero opacity; during skip it takes zero seconds.
			fader.play (0.0f, IsSkip ? 0.0f : sec);
			
			while (fader.IsRunning) {
				yield return null;
			}
		}

		//------------------------------------------------------------
		/// <summary>
		/// 別スクリプトの実行
		/// </summary>
		//------------------------------------------------------------
		public IEnumerator playScript(string fileName)
		{
			if (fileName == null || string.Empty == fileName) {
				yield break;
			}

			bool isFinish = false;
			// The child script runs in the same environment and this layouter, so it shares
			// variables and the current layout.
			Player player = new Player(interpreter_.CurrentState.Env);
			if(player.play(fileName, this, delegate(){isFinish = true;} )) {
				// Message drawing is set only when the play call returns true.
				player.CurrentInterpreter.setMessageRenderer(renderMessage);
			}

			// Waits for the finish callback and then stops the player.
			while(!isFinish) {
				yield return null;
			}
			player.stop();
		}
	}
}
