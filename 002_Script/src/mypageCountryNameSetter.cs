/*
 * An observer that fills a name drum with country names and runs tasks that cross-fade a country's
 * base textures into active overlays. Start loads 47 names into the drum. Update advances every
 * task in activeTaskMap, then terminates and removes those that report they have ended.
 * requestActive creates or resumes a country's task, requestNonActive starts its fade-out, and
 * handler dispatches messages through the swappable curHandler delegate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class mypageCountryNameSetter : LoginObserver {

	public string activeCountryId = "none";

	private Handler curHandler;
	private LoginColorMapAccessor accessor;
	private LoginEnvironment env;
	private Dictionary<string, CountryInfo> countryInfos = new Dictionary<string, CountryInfo>();
	private Dictionary<string, Task> activeTaskMap = new Dictionary<string, Task>();
	private MessageTableAccessor	messageTable_;

	// Use this for initialization
	void Start () {
		// activeハンドラの設定
		curHandler = new Handler(this.handler_selecting);
		accessor = new LoginColorMapAccessor();

		// 国名表示
		messageTable_	= Singleton<MessageTableAccessor>.Instance;
		DrumPicker drum = transform.FindChild("CountryNamesDrum").GetComponent<DrumPicker>();
		// The drum and all its children are deactivated before its entries are filled.
		drum.gameObject.SetActiveRecursively(false);

		// Message keys use a two-digit number: i 0 gives DOUBLECOUNTRY_MSG_01_NAME and i 46 gives
		// DOUBLECOUNTRY_MSG_47_NAME. drum.menuList_ must hold at least 47 entries.
		for( int i=0; i<47; i++ ) {
			string messageKey;
			int	clip; 
			string countryName;

			clip = i + 1;
			if(clip < 10) {
				messageKey = "DOUBLECOUNTRY_MSG_0" +clip + "_NAME";
			}
			else {
				messageKey = "DOUBLECOUNTRY_MSG_" +clip + "_NAME";
			}
			countryName = messageTable_.getMessage(messageKey);
			SpriteText name = drum.menuList_[i].transform.FindChild("name").GetComponent<SpriteText>();
			drum.menuList_[i].transform.FindChild("name").GetComponent<SpriteText>().Text = countryName;
		}
	}

	// Update is called once per frame
	void Update () {
		// Ended tasks are collected first and removed after the loop, because a Dictionary cannot
		// be changed while it is being enumerated.
		List<string> deadTask = new List<string>();
		foreach( KeyValuePair<string, Task> p in activeTaskMap ) {
			if( p.Value.update() ) {
				deadTask.Add(p.Key);
			}
		}

		foreach( string key in deadTask ) {
			activeTaskMap[key].terminate();
			activeTaskMap.Remove(key);
		}
	}

	private void requestActive(string countryId) {
		if( activeTaskMap.ContainsKey(countryId) ) {
			// タスクがある場合はtaskを動かす
			Task task = activeTaskMap[countryId];
			task.active();
		}
		else {
			// タスクがない場合は作る
			Task task = new Task(countryInfos[countryId], env);
			activeTaskMap[countryId] = task;
		}
	}

	private void requestNonActive(string countryId) {
		if( !activeTaskMap.ContainsKey(countryId) ) {
			// そもそもアクティブになっていない場合
			return;
		}

		// 無効化
		activeTaskMap[countryId].nonActive();
	}

	public override void handler(string msg, int v0, int v1, int v2, Hashtable hash )
	{
		// curHandler decides how messages are handled. Start points it at handler_selecting, so a
		// message that arrives before Start meets a null delegate.
		curHandler(msg, v0, v1, v2, hash);
	}

	public void handler_selecting(string msg, int v0, int v1, int v2, Hashtable hash )
	{
	}

	// 記述簡単化のためにProcのみ定義
	private delegate void Handler(string msg, int v0, int v1, int v2, Hashtable hash);

	public class CountryInfo {
		public class Info {
			public GameObject obj;
			public Texture activeTex;
			public Texture nonActiveTex;
		}

		public int countryIndex;
		public List<Info> infos = new List<Info>();
	}

	// 国上に乗せているテクスチャのスケール遷移用タスク
	// 非アクティブ状態とアクティブ状態だけ取る
	// なおテクスチャはパックされているため、入れ替えるのではなく
	// 元をみえなくしてアクティブ状態のものを瞬間表示
	private class Task {
		private delegate void State();
		private State state;

		private LoginEnvironment env;
		private CountryInfo info;
		/// <summary>
		/// One overlay object per entry of info.infos, at the same index; update and terminate rely
		/// on that pairing.
		/// </summary>
		private List<GameObject> activeObjs = new List<GameObject>();
		private GameObject countryLargeName;
		/// <summary>
		/// Alpha units per second: a full fade takes about 1/6 s, for example ten frames at a
		/// deltaTime of 1/60.
		/// </summary>
		private float fadeSpeed = 6.0f;
		private float t;
		private bool bEnd = false;

		public Task(CountryInfo info, LoginEnvironment env) {
			this.env = env;
			this.info = info;
			// The first update call runs init, which creates the overlays and switches to the
			// fade-in without changing t in that frame.
			state = this.init;
		}

		public void	init()
		{
			GameObject prefab = SceneResources.load<GameObject>("LoginActiveCountryPrefab");

			foreach ( CountryInfo.Info info in this.info.infos ) {
				GameObject go = (GameObject)GameObject.Instantiate(prefab);
				go.transform.parent = info.obj.transform;
				go.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				go.renderer.material.mainTexture = info.activeTex;

				activeObjs.Add(go);
			}

			state = this.transActive;
		}

		public void	terminate()
		{
			for( int i=0; i<info.infos.Count; i++) {
				// Restores the base textures to full opacity before destroying the overlays, so
				// the country is left showing only its plain textures.
				info.infos[i].obj.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				GameObject.Destroy(activeObjs[i]);
			}
		}

		public void	active() {
			state = this.transActive;
		}

		public void	nonActive() {
			state = this.transNonActive;
		}

		// 更新。終了フラグを返す
		public bool update() {
			state();

			// Base and overlay alphas always sum to 1: at t 0.3 the base shows at 0.7 and the
			// overlay at 0.3.
			for( int i=0; i<info.infos.Count; i++ ) {
				// 一番下に表示されているテクスチャ
				info.infos[i].obj.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f-(t));
				// 上にかぶせて表示するテクスチャ
				activeObjs[i].renderer.material.color = new Color(1.0f, 1.0f, 1.0f, t);
			}

			return bEnd;
		}

		private void wait() {}

		private void transActive() {
			t += Time.deltaTime * fadeSpeed;
			if( t >= 1.0f ) {
				t = 1.0f;
				state = this.wait;
			}
		}

		private void transNonActive() {
			t -= Time.deltaTime * fadeSpeed;
			if( t <= 0.0f ) {
				t = 0.0f;
				state = this.wait;
				// Only a finished fade-out marks the task as ended, which lets Update terminate
				// and remove it.
				bEnd = true;
			}
		}
	}
}
