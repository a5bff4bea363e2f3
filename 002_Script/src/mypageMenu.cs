/*
 * Builds the my-page menu as a grid of items, one per entry in a table of menu kind and handler.
 * Each handler either asks the parent to change task or opens a window or scene directly. The
 * shared mypage_.on_ flag blocks a second selection while one is in progress. For post and login
 * stamp, the flag is cleared in the close callbacks.
 */
using System.Collections.Generic;
using UnityEngine;

public class mypageMenu : mypageTask {
	public Transform parentItem_g;
	/// <summary>
	/// The order of these values fixes the integer sent with changeTask in onSelect.
	/// </summary>
	public enum Menu {
		none,
		profile,		// プロフィール
		collection,		// 獲得情報
		library,		// 図鑑
		ranking,		// ランキング
		battleLog,		// 対戦ログ
		record,			// 戦績
		rasetsu,		// 螺刹
		post,			// ポスト
		loginStamp,		// ログインスタンプ
		serialcode,		// シリアルコード入力
		invitation,		// 招待コード入力
		navigator,		// ナビゲータ変更
		lesson,			// やさしい戦い方
		term,			// 利用規約(使われていない)
	};
	
	/// <summary>
	/// The grid is 4 wide and at least 3 high; createMenu adds rows as the entries need them.
	/// </summary>
	private const int widthNum_g = 4;
	private const int heightNum_g = 3;
	
	private float basex_g = -250.0f;
	private float basey_g = 115.0f;
	private float basez_g = -0.1f;
	private float offsetx_g = 168.0f;
	private float offsety_g = 118.0f;
	private GameObject prefabItem_;
	private List<mypageMenuItem> itemList_;
	/// <summary>
	/// Pairs a menu kind with the handler its item invokes when pressed.
	/// </summary>
	private struct menuItemInfo {
		public Menu menu;
		public System.Action callback;
		public void init(Menu menu, System.Action callback) {
			this.menu = menu;
			this.callback = callback;
		}
	}
	private List<menuItemInfo> infoList_; 

	public override void setup(mypage _mypage)
	{
		base.setup(_mypage);
		itemList_ = new List<mypageMenuItem>();
		itemList_.Clear();
		
		// initTable must run before createMenu, which iterates the table it builds.
		initTable();
		createMenu();
	}
	
	private menuItemInfo createInfo(Menu menu, System.Action callback)
	{
		menuItemInfo info = new menuItemInfo();
		info.init(menu, callback);
		return info;
	}
	
	private void initTable()
	{
		infoList_ = new List<menuItemInfo>();
		
		infoList_.Add(createInfo(Menu.profile, onProfile));						// プロフィール
		infoList_.Add(createInfo(Menu.collection, onCollection));				// 獲得情報
		infoList_.Add(createInfo(Menu.library, onLibrary));					// 図鑑
		infoList_.Add(createInfo(Menu.ranking, onRanking));					// ランキング
		infoList_.Add(createInfo(Menu.battleLog, onBattleLog));					// 対戦ログ
		infoList_.Add(createInfo(Menu.record, onRecord));						// 戦績
		infoList_.Add(createInfo(Menu.rasetsu, onRasetsu));						// 螺刹
		infoList_.Add(createInfo(Menu.post, onPost));							// ポスト
		infoList_.Add(createInfo(Menu.loginStamp, onLoginStamp));				// ログインスタンプ
		
		// With open content, serial code and invitation come before navigator. Otherwise navigator
		// comes first. Lesson is last in both cases, so the grid positions differ by this setting.
		if(ServiceLocator<Configs>.Instance.IsOpenContent)
		{
			infoList_.Add(createInfo(Menu.serialcode, onSerialCode));				// シリアルコード
			infoList_.Add(createInfo(Menu.invitation, onInvitationCode));				// 招待コード
			infoList_.Add(createInfo(Menu.navigator, onNavigator));					// ナビゲータ変更
		}
		else{
			infoList_.Add(createInfo(Menu.navigator, onNavigator));					// ナビゲータ変更
			infoList_.Add(createInfo(Menu.serialcode, onSerialCode));				// シリアルコード
			infoList_.Add(createInfo(Menu.invitation, onInvitationCode));				// 招待コード
		}
		infoList_.Add(createInfo(Menu.lesson, onLesson));						// チュートリアル
	}

	private void createMenu()
	{
		GameObject prefab = SceneResources.load<GameObject>("mypageMenuItem");
		Vector3 pos = new Vector3(0.0f, 0.0f);
		int no_x = 0;
		int no_y = 0;
		// With 13 entries, as initTable builds, a fourth row is used so lesson, the last
		// entry, is placed too.
		for(int i = 0; i < infoList_.Count; ++i) {
			GameObject go = (GameObject)Object.Instantiate(prefab);
			go.transform.parent = parentItem_g;
			mypageMenuItem item = go.GetComponent<mypageMenuItem>();
			menuItemInfo info = infoList_[i];
			// The layout is read each time through the loop, but it only selects between the Low
			// spacing and the larger spacing used by Mid, Hi and any other layout.
			switch(ServiceLocator<Configs>.Instance.Layout) {
			case Configs.LayoutType.Low:
				offsetx_g = 168.0f;
				offsety_g = 118.0f;
				basex_g = -250.0f;
				basey_g = 115.0f;
				basez_g = -0.1f;
				break;
			case Configs.LayoutType.Mid:
			case Configs.LayoutType.Hi:
			default:
				offsetx_g = 220.0f;
				offsety_g = 153.0f;
				basex_g = -330.0f;
				basey_g = 151.0f;
				basez_g = -0.1f;
				break;
			}
			// Items fill left to right, then downward. For example, in the Mid layout, entry 5
			// sits at column 1 and row 1, at (-330 + 220, 151 - 153) = (-110, -2).
			pos.x = basex_g+((offsetx_g)*no_x);
			pos.y = basey_g-((offsety_g)*no_y);
			pos.z = basez_g;
			item.setup(info.menu, pos, info.callback);
			itemList_.Add(item);
			
			no_x++;
			if(no_x >= widthNum_g) {
				no_y++;
				// Placement stops once the row count reaches the larger of 3 and the rows the
				// entries need. The loop also ends when all entries are placed.
				if(no_y >= Mathf.Max(heightNum_g, (infoList_.Count + widthNum_g - 1) / widthNum_g)) {
					break;
				}
				else {
					no_x = 0;
				}
			}
		}
	}
	
	public override bool init(string key)
	{
		base.init(key);
		// Moves the avatar in, hides the header, activates the whole menu, and sends "update" to
		// every component below it.
		mypage_.avatarMoveIn();
		mypage_.enableHeader(false);
		gameObject.SetActiveRecursively(true);
		gameObject.BroadcastMessage("update");
		return true;
	}
	
	public override void term()
	{
	}
	
	private void onSelect(Menu menu)
	{
		// While another selection is in progress, the press is ignored. The flag stays set until
		// something else clears it.
		if(mypage_.on_) return;
		mypage_.on_ = true;
		
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		// The enum's hash code is its underlying integer, so the parent receives, for example, 3
		// for library.
		transform.parent.gameObject.SendMessage("changeTask", menu.GetHashCode());
	}
	
	private void onProfile()
	{
		onSelect(Menu.profile);
	}

	private void onCollection()
	{
		onSelect(Menu.collection);
	}

	private void onRanking()
	{
		onSelect(Menu.ranking);
	}

	private void onLibrary()
	{
		onSelect(Menu.library);
	}

	private void onBattleLog()
	{
		onSelect(Menu.battleLog);
	}

	private void onRecord()
	{
		onSelect(Menu.record);
	}

	private void onRasetsu()
	{
		onSelect(Menu.rasetsu);
	}
	
	private void onSerialCode()
	{
		onSelect(Menu.serialcode);
	}

	private void onInvitationCode()
	{
		onSelect(Menu.invitation);
	}
	
	/// <summary>
	/// Navigator change and lesson go straight to a scene change. They do not set the in-progress
	/// flag, and they skip the press while a scene change is already running.
	/// </summary>
	private void onNavigator()
	{
		onChangeNavigator();
	}
	
	private void onLesson()
	{
		if(mypage_.on_) return;
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
		
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		ServiceLocator<StreamingSceneChanger>.Instance.process("lesson", 0.5f, null);
	}

    private void onPost()
    {
        if (mypage_.on_) return;
        mypage_.on_ = true;

        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

        GameObject go = new GameObject("inbox");
        InboxReader reader = go.AddComponent<InboxReader>();
        // The in-progress flag is cleared only when the inbox reports that it closed.
        reader.open("inbox_frame", delegate
        {
            mypage_.on_ = false;
            Debug.Log("inbox close");
        });
    }
	
	private void onLoginStamp()
	{
		if(mypage_.on_) return;
		mypage_.on_ = true;

		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		string windowName = "mypageLoginStampDialog";
		// The window name is also passed as its id. The flag is cleared in the result callback,
		// whatever the result.
		ServiceLocator<WindowController>.Instance.create(windowName, windowName, null, true, false, false, delegate(WindowController.WindowResult result) {
			mypage_.on_ = false;
		});
	}

	private void onChangeNavigator() {
		if(mypage_.on_) return;
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
		
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		ServiceLocator<StreamingSceneChanger>.Instance.process("navigatorChange", 0.5f, null);
	}
}
