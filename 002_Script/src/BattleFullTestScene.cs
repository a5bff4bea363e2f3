/*
 * Builds an IMGUI debug screen for setting up a battle test: five ally and five enemy slots with
 * character, skill and tactics combo boxes, a boss combo box, and flag checkboxes. Awake fills the
 * choice lists from sorted table keys, creates every widget into GUIs, then loads saved values
 * from a JSON text file that BattleFullTestFileInfo finds by name under a fixed asset folder.
 * Clicking Start! sets a flag in OnGUI; on a later Update, if a callback was registered, each
 * widget writes its value into a Hashtable, which is saved as JSON to the same file and kept for
 * getDataHash, and then the callback runs. Each widget reads and writes under its own name as the
 * key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/**
 * BattleFullTestFileInfo
 * @brief バトルの開始時に使いたい外部調整用データのロード+手持ちデータ収集
 */
public class BattleFullTestFileInfo
{
	/// <summary>
	/// rootPath is both the folder scanned recursively for files and the prefix used by
	/// getFullName.
	/// </summary>
	public static string rootPath = "Assets/AssetBundle/jp/vsBattleAssets";
	public static string fileName = "battleFullDebugData";	

	/// <summary>
	/// Maps a bare file name with extension to the first full path found for it.
	/// </summary>
	private static Dictionary<string, string> pathMap = new Dictionary<string, string>();
	private static string getFullName(){
		return rootPath + "/" + fileName + ".txt";
	}

	/// <summary>
	/// Records the files of a directory before recursing into its subdirectories, and skips any
	/// name already recorded, so the first path seen for a name wins.
	/// </summary>
	private static void getFullPathCore(string pathName){
		string[] paths = Directory.GetFiles(pathName);
		foreach(string path in paths){
			string file = Path.GetFileName(path);
			if(pathMap.ContainsKey(file)){
				continue;
			}
			pathMap.Add(file, path);
		}
		// Directory
		string[] dirs = Directory.GetDirectories(pathName);
		foreach(string dir in dirs){
			getFullPathCore(dir);
		}
	}

	// 探すのが遅いので初回のみ実行
	private static bool getFullPath(string fileName, ref string outFullPath){
		// The scan runs only while the map is empty, so files added after the first lookup are not
		// seen; if the folder holds no files, the scan repeats on every call.
		if(pathMap.Count == 0){
			getFullPathCore(rootPath);
		}

		// Lookup is by exact file name, e.g. "battleFullDebugData" + ".txt" gives
		// "battleFullDebugData.txt".
		if(pathMap.ContainsKey(fileName)){
			outFullPath = pathMap[fileName];
			return true;
		}

		return false;
	}

	public static T load<T>(string fileName, string extName) where T : UnityEngine.Object{
		string fullPath = string.Empty;
		if(getFullPath (fileName + extName, ref fullPath)){
			// The "as" cast yields null when the asset at that path is not a T.
			return Resources.LoadAssetAtPath(fullPath, typeof(T)) as T;
		}
		return null;
	}

	// ファイル保存
	public static bool save(string fileName, string extName, string val)
	{
		string fullPath = string.Empty;
		// Only overwrites a file the scan already found; if none exists, nothing is created and
		// false is returned.
		if(getFullPath(fileName + extName, ref fullPath)){
			// Passing false for append truncates the file before writing.
			using( StreamWriter sw = new StreamWriter(fullPath, false) ) {
				if(sw != null) {
					sw.Write(val);
				}
			}
			return true;
		}

		return false;
	}
}

/**
 * BattleFullTestScene
 * @brief バトルの開始時に使いたい外部調整用データのロード+手持ちデータ収集
 */
public class BattleFullTestScene : MonoBehaviour
{
	public delegate void Callback();

	/// <summary>
	/// Registered by setDecideCallback; without it, Start! destroys the component without saving.
	/// </summary>
	private Callback decideCallback;
	private bool bDecide;

	// 表示情報達
	private List<GUIBase> GUIs;

	// 味方情報
	List<ComboBox> busho_a_list;
	
	// 敵情報
	List<ComboBox> busho_d_list;
	
	// ボス情報
	ComboBox boss;

	// フラグ情報
	List<CheckBox> checkBoxes;

	/*********************************************
	 * ロジック
	 *********************************************/
	void Awake()
	{
		// id達を並び替えて取得
		string[] character = getCharaKeys();
		string[] skill     = getSkillKeys();
		string[] tactics   = getTacticsKeys();
		string[] monster   = getMonsterCharKeys();
		
		GUIs          = new List<GUIBase>();
		busho_a_list  = new List<ComboBox>();
		busho_d_list  = new List<ComboBox>();
		checkBoxes    = new List<CheckBox>();

		// 表示形式作成
		// 味方
		for(int i=0; i<5; i++)
		{
			// Each Person lays out one column of combo boxes; columns sit 150 px apart, so slot 0
			// is at x=50 and slot 4 at x=650, with allies starting at y=80 and enemies at y=330.
			Person p = new Person();
			p.charaStrs        = character;
			p.skillStrs        = skill;
			p.tacticsStrs      = tactics;
			p.ofsX             = 50 + 150*i;
			p.ofsY             = 80;
			p.type             = "a";
			p.order            = i;
			p.awake(GUIs);
		}
		
		// 敵
		for(int i=0; i<5; i++)
		{
			Person p = new Person();
			p.charaStrs        = character;
			p.skillStrs        = skill;
			p.tacticsStrs      = tactics;
			p.ofsX             = 50 + 150*i;
			p.ofsY             = 330;
			p.type             = "d";
			p.order            = i;
			p.awake(GUIs);
		}

		// ボス
		boss = new ComboBox("mc", monster);
		boss.posX = 800;
		boss.posY = 300;
		boss.width = 180;
		boss.viewWidth = 200;
		GUIs.Add(boss);
		
		// フラグ
		int bx = 850;
		int y  = 50;
		// Each label is also the checkbox's key in the saved data; rows fall at y=50, 82, 114, 146
		// and 178.
		string[] checks = {"Use CommandResult","Use Cannon", "Use CommonEffect", "Use Pre Tactics", "Use Pre Skill"};
		int unitY = 32;
		foreach(string check in checks)
		{
			CheckBox c = new CheckBox(check, bx, y);
			GUIs.Add(c);
			y += unitY;
		}

		// Runs after every widget exists so each one can read its own key.
		load ();
	}
	
	void OnGUI()
	{
		// GUI.Button is true only during the event pass in which the click happens, so bDecide is
		// only set here and stays set until Update acts on it.
		if(GUI.Button (new Rect(30, 40, 100, 20), "Start!"))
		{
			bDecide = true;
		}

		foreach(GUIBase gui in GUIs)
		{
			gui.onGui();
		}
	}

	void Update()
	{
		if(bDecide)
		{
			// 入力値保存
			if(decideCallback != null)
			{
				save ();
				decideCallback();
			}
			
			// Removes only this component, not its GameObject.
			Destroy(this);	
		}
	}
	
	// 先に決めたモードに適して登録
	public void setDecideCallback(Callback callback)
	{
		decideCallback = callback;
	}

	/*******************************************************************
	 * 各種ファイルロード+保存
	 *******************************************************************/
	// データ取得
	void load()
	{
		// ファイル存在チェック
		TextAsset textAsset = BattleFullTestFileInfo.load<TextAsset>(BattleFullTestFileInfo.fileName, ".txt");
		// With no file, widgets keep their defaults: empty selections and unchecked boxes.
		if (textAsset == null) {
			return;
		}
		
		// データ展開
		Hashtable hash = (Hashtable)MiniJSON.JsonDecode(textAsset.text);
		
		// コンボ達
		foreach(GUIBase gui in GUIs)
		{
			gui.load(hash);
		}
	}

	// データ保存
	void save()
	{
		// コンボボックス取得
		Hashtable hash = new Hashtable();
		
		foreach(GUIBase gui in GUIs)
		{
			gui.save(hash);
		}
		
		// 設定書き込み
		string val = MiniJSON.JsonEncode(hash);
		BattleFullTestFileInfo.save(BattleFullTestFileInfo.fileName, ".txt", val);
		
		// 読込再現用
		dataHash = hash;
	}
	
	// 手持ちのデータは渡す
	static Hashtable dataHash = new Hashtable();
	public static Hashtable getDataHash()
	{
		return dataHash;
	}

	/*************************************************************
	 * Dataのキーから配列へ
	 *************************************************************/
	private List<string> getSortedKeys(TableAccessorCore table)
	{
		// Adds an empty entry so each list offers a blank choice; it sorts ahead of every
		// non-empty key.
		List<string> list = new List<string>();
		foreach(string str in table.Keys)
		{
			list.Add(str);
		}
		list.Add(string.Empty);
		list.Sort();
		return list;
	}

	private string[] getCharaKeys()
	{
		return getSortedKeys(Singleton<CharacterTableAccessor>.Instance).ToArray();
	}
	
	private string[] getSkillKeys()
	{
		return getSortedKeys(Singleton<SkillTableAccessor>.Instance).ToArray();
	}
	
	private string[] getTacticsKeys()
	{
		return getSortedKeys(Singleton<TacticsTableAccessor>.Instance).ToArray();
	}
	
	private string[] getMonsterCharKeys()
	{
		// Monster choices come from the entry for one fixed quest key rather than the whole
		// monster table.
		return getSortedKeys(Singleton<MonsterTableAccessor>.Instance.get("quest_3_0001_monster_01")).ToArray ();
	}

	/**********************************************************
	 * ゲームオブジェクト
	 **********************************************************/
	/*
	 * GUIBase
	 */
	protected class GUIBase
	{
		protected string name = string.Empty;
		/// <summary>
		/// Whether this widget is drawn; show sets it for every combo box at once.
		/// </summary>
		protected bool boz = true;

		/// <summary>
		/// Only ComboBox constructors add to this static list, and the shown code never clears it.
		/// </summary>
		protected static List<GUIBase> guiList = new List<GUIBase>();

		public GUIBase(string name)
		{
			this.name = name;
		}

		public virtual void onGui(){}

		// データリード
		public virtual void load(Hashtable hash){}
		
		// データセーブ
		public virtual void save(Hashtable hash){}

		// すべてを表示
		protected void show(bool isShow)
		{
			if(guiList != null)
			{
				foreach (GUIBase gui in guiList)
				{
					gui.boz = isShow;
				}
			}
		}
	
	}

	/*
	 * コンボボックス
	 */
	protected class ComboBox : GUIBase
	{
		// 選択肢
		private string[] items;
		
		// 編集
		private bool bEditing;
		
		// 座標やサイズ
		public int posX = 60;
		public int posY = 80;
		public int width = 130;
		public int height = 24;
		public int viewWidth = 150;
		public int viewHeight = 300;
		
		// 現時点選択中の文言
		public string selectItem = string.Empty;
		private int selectionId = -1;

		// スクロールバー用
		private Vector2 scroll = new Vector2(0,0);
		
		public ComboBox(string name, string[] items) : base(name)
		{
			this.items = items;
			guiList.Add (this);
		}
		
		/// <summary>
		/// Clicking the button while closed hides every other combo box via show(false), re-shows
		/// itself and opens the list; clicking again shows all and closes it. selectionId is reset
		/// to -1 on each click so the grid opens with nothing chosen.
		/// </summary>
		public override void onGui()
		{
			if(boz)
			{
				// ボタン処理
				if(GUI.Button(new Rect(posX, posY, width, height), selectItem))
				{
					selectionId = -1;
					show(bEditing);
					bEditing = !bEditing;
					boz = true;
				}
				
				// 編集モードなら
				if(bEditing)
				{
					GUILayout.BeginArea(new Rect(posX, posY+height, viewWidth, viewHeight));
					scroll = GUILayout.BeginScrollView(scroll, GUILayout.Width(viewWidth), GUILayout.Height(viewHeight) );
					selectionId = GUILayout.SelectionGrid(selectionId, items, 1);
					GUILayout.EndScrollView();
					GUILayout.EndArea();
					
					// 選択されたなら、Buttonに
					if(selectionId != -1)
					{
						selectItem = items[selectionId];
						bEditing = false;
						show(true);
					}
				}
			}
		}
		
		// データリード
		public override void load(Hashtable hash)
		{
			// A missing key leaves the selection empty.
			selectItem = HashAccessFuncs.getStr(hash, name, string.Empty);
		}
		
		// データセーブ
		public override void save(Hashtable hash)
		{
			// The selected text is stored as a string, including the empty choice.
			hash[name] = selectItem;
		}
	}
	
	/*
	 * チェックボックス
	 */
	protected class CheckBox : GUIBase
	{
		private bool bEnable;
		
		public int posX = 60;
		public int posY = 80;
		public int width = 120;
		public int height = 200;
		
		public CheckBox(string name, int posX, int posY): base(name)
		{
			this.posX = posX;
			this.posY = posY;
		}
		
		public override void onGui()
		{
			// チェックボックスUI表示
			bEnable = GUI.Toggle(new Rect(posX, posY, 120, 32), bEnable, name);
		}
		
		// データリード
		public override void load(Hashtable hash)
		{
			bEnable = HashAccessFuncs.getBool(hash, name);
		}
		
		// データセーブ
		public override void save(Hashtable hash)
		{
			hash[name] = bEnable;
		}
	}

	protected class Person
	{
		public int ofsX;
		public int ofsY;
		public int unitY = 24;
		public string[] charaStrs;
		public string[] skillStrs;
		public string[] tacticsStrs;
		public string[] monsterCharStrs;
		public string type = "a";
		public int order;
		/// <summary>
		/// Creates nine combo boxes stacked 24 px apart from ofsY: character, three pre skills, pre
		/// tactics, three rush skills and rush tactics, so the ally column ends at y=272. Keys join
		/// type, part, index and order, e.g. ally slot 2's second pre skill is "a"+"ps"+"1"+"2" =
		/// "aps12" and its character is "ac2".
		/// </summary>
		public void awake(List<GUIBase> GUIs)
		{
			int y = ofsY;
			
			// キャラ
			ComboBox character = new ComboBox(type+"c" + order, charaStrs);
			character.posX = ofsX;
			character.posY = y;
			y += unitY;
			GUIs.Add(character);
			
			// pre技
			for(int i=0; i<3; i++)
			{
				ComboBox skill = new ComboBox(type+"ps" + i.ToString() + order, skillStrs);
				skill.posX = ofsX;
				skill.posY = y;
				y += unitY;
				GUIs.Add(skill);
			}
			
			// pre戦法
			ComboBox preTactics = new ComboBox(type+"pt" + order, tacticsStrs);
			preTactics.posX = ofsX;
			preTactics.posY = y;
			y += unitY;
			GUIs.Add(preTactics);
			
			// rush技
			for(int i=0; i<3; i++)
			{
				ComboBox skill = new ComboBox(type+"rs" +i.ToString() + order, skillStrs);
				skill.posX = ofsX;
				skill.posY = y;
				y += unitY;
				GUIs.Add(skill);
			}
			
			// rush戦法
			ComboBox rushTactics = new ComboBox(type+"rt" + order, tacticsStrs);
			rushTactics.posX = ofsX;
			rushTactics.posY = y;
			y += unitY;
			GUIs.Add(rushTactics);
		}
	}
}
