/*
 * Debug screen, drawn with immediate-mode GUI only while both debug mode and the global debug menu
 * are on, that looks up a typed item ID in the items table and shows its enable flag, category,
 * name, description and icon. The owner must call setup with the icon sprite before any search,
 * because the search button loads the icon into it. Pressing search resets the cached ItemInfo,
 * fills it when the ID exists, and starts an asynchronous icon load whose callback marks the icon
 * ready. Editing the ID hides the shown info until the next search, and a second button area
 * changes the scene to politic.
 */
using UnityEngine;
using System.Collections;

/// アイテム情報検索
public class DebugFindItemInfoMenu : MonoBehaviour {
	/// <summary>
	/// Snapshot of one item's table values as display strings; isValid decides whether OnGUI shows
	/// the info block and isIconDisp whether the icon texture is drawn.
	/// </summary>
	private class ItemInfo
	{
		public bool			isValid;
		public string		id;
		public string		enable;
		public string		category;
		public string		name;
		public string		desc;
		public string		iconName;
		public bool			isIconDisp;
		
		public ItemInfo()
		{
			reset();
		}
		
		public void reset()
		{
			isValid		= false;
			id			= string.Empty;
			enable		= string.Empty;
			category	= string.Empty;
			name		= string.Empty;
			desc		= string.Empty;
			iconName	= string.Empty;
			isIconDisp	= false;
		}
		
		/// <summary>
		/// Fills every field from ItemsTableAccessor; the description comes from getDesc unless the
		/// row's descId is the literal none, in which case desc becomes none, and if item.get
		/// returns null desc keeps its value, which is empty after reset.
		/// </summary>
		public void setId( string itemId )
		{
			isValid				= true;
			id					= itemId;
			ItemsTableAccessor tableAccessor = Singleton<ItemsTableAccessor>.Instance;
			ItemsTableAccessor.TableAccessor item = tableAccessor.get( itemId );
			enable				= tableAccessor.getEnable( itemId ) == true ? "true" : "false";
			category			= tableAccessor.getCategory( itemId );
			name				= tableAccessor.getName( itemId );
			Hashtable ht = item.get( itemId );
			if ( null != ht ) {
				string keyName = "descId";
				string noneDesc = "none";
				if ( noneDesc == (string)ht[ keyName ] ) {
					desc				= noneDesc;	
				}
				else {
					desc				= tableAccessor.getDesc( itemId );
				}
			}
			iconName			= tableAccessor.getIconName( itemId );
			isIconDisp			= false;
		}
	};

	// テキストエリアのサイズ
	private const float textAreaWidth_ = 140;
	// ラベルの幅
	private const float labelWidth_ = 80;
	// デバッグ情報
	private ItemInfo		itemInfo_;
	private string			itemId_ = string.Empty;
	private AsyncLoadSprite	itemIcon_;
	
	
	// Use this for initialization
	void Awake() {
		ItemsTableAccessor		itemsAccessor	= Singleton<ItemsTableAccessor>.Instance;
		MessageTableAccessor	messageAccessor	= Singleton<MessageTableAccessor>.Instance;
		
		// アイテム情報を初期化
		itemInfo_			= new ItemInfo();
	}
	
	void Start() {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// アイコンのロードコールバック
	void iconLoadCallback()
	{
		itemInfo_.isIconDisp = true;
	}

	void OnGUI() {
		// デバッグモードでなければ何もしない
		if ( !ServiceLocator<Configs>.Instance.IsDebugMode ) {
			return;
		}
		
		if ( !GlobalDebugMenu.IsEnableDebug ) {
			return;
		}
			
		ItemsTableAccessor accessor = Singleton<ItemsTableAccessor>.Instance;
		string inputStr = string.Empty;
	
		// 表示領域を再設定
		GUILayout.BeginArea(new Rect(20, 40, Screen.width-20, 640));

		GUILayout.Label("アイテムID");
		GUILayout.BeginHorizontal();
		inputStr = GUILayout.TextField(itemId_, GUILayout.Width(textAreaWidth_));
		// Any edit to the typed ID clears isValid, so info from an earlier search is not shown
		// next to a different ID.
		if ( inputStr != itemId_ ) {
			itemInfo_.isValid = false;
		}
			
		itemId_ = inputStr;
		
		// 検索ボタン
		if ( GUILayout.Button( "検索", GUILayout.Width(labelWidth_), GUILayout.Height(20) ) ) {
			itemInfo_.reset();
				
			// アイテムIDがなければ処理しない
			if ( itemId_ != string.Empty ) {
				// 存在しないIDだったら処理しない
				ItemsTableAccessor.TableAccessor ht = accessor.get ( itemId_ );
				// Only IDs present in the table are loaded; otherwise the reset above leaves
				// isValid false and the not-found label is shown.
				if ( ht != null && ht.ContainsKey( itemId_ ) ) {
					// 情報を更新
					itemInfo_.setId( itemId_ );
					
					// アイコン取得
					string	iconPackName= accessor.getIconName( itemId_ ); 
					// The content name is the icon pack name with _01 appended, and isIconDisp
					// turns true only once iconLoadCallback runs.
					string	iconName	= iconPackName + "_01";
					itemIcon_.gameObject.active	= true;
					itemIcon_.load( AssetPathConverter.convertUnity3dUrl( iconPackName ), iconName, iconLoadCallback );
				}
			}
		}
		GUILayout.EndHorizontal();
		
		// 情報表示
		GUILayout.Label("アイテム情報");
		if ( itemInfo_.isValid ) {
			GUILayout.BeginHorizontal();
			GUILayout.Label("アイテムID:", GUILayout.Width(labelWidth_));
			GUILayout.Label(itemId_);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Label("enable:", GUILayout.Width(labelWidth_));
			GUILayout.Label(itemInfo_.enable);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Label("カテゴリ:", GUILayout.Width(labelWidth_));
			GUILayout.Label(itemInfo_.category);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Label("アイテム名:", GUILayout.Width(labelWidth_));
			GUILayout.Label(itemInfo_.name);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Label("説明文:", GUILayout.Width(labelWidth_));
			GUILayout.Label(itemInfo_.desc);
			GUILayout.EndHorizontal();
			if ( itemInfo_.isIconDisp ) {
				GUI.Label(new Rect(0, 256, labelWidth_, 20), "アイコン:");
				GUI.DrawTexture(new Rect(85, 256, 64, 64), itemIcon_.gameObject.renderer.material.mainTexture);
			}
		}
		else {
			GUILayout.Label("取得出来ていません");
		}
		GUILayout.EndArea();
		
		GUILayout.BeginArea( new Rect( Screen.width-32-128, 64, 128, 512) );
		
		// 都に戻る
		if ( GUILayout.Button("城下町", GUILayout.Width(120), GUILayout.Height(labelWidth_) ) ) {
			ServiceLocator<StreamingSceneChanger>.Instance.process("politic", 0.5f, null);
		}
		
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// The icon object starts inactive with its renderer off, and the search only reactivates the
	/// object, so the icon appears solely through the texture OnGUI draws from its material.
	/// </summary>
	public void setup( ref AsyncLoadSprite itemIcon ) {
		itemIcon_ = itemIcon;
		itemIcon_.gameObject.active	= false;
		itemIcon_.gameObject.renderer.enabled = false;
 		ServiceLocator<Fader>.Instance.play(0.0f, 0.5f);
	}
}
