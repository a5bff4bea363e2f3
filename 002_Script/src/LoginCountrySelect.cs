/*
 * Runs the login step where the player picks a country from a drum picker. Awake replaces the
 * scene's map children with a picker prefab and adds a decide button that calls onCountryDecide.
 * Start gathers the table accessors and the LoginEnvironment, then re-parents the header and
 * marquee under screen-anchored layouts. onCountryDecide turns the picker index into an RGB
 * triple, and decideHandler maps it through the color map to a country key. That country and the
 * image names of its selectable navigators are registered with the environment, after which
 * isDecided reports true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoginCountrySelect : LoginObserver
{
	public static readonly byte[,] countryRGB = {
		{255, 0, 0} ,{0, 255, 0} ,{0, 0, 255} ,{255, 255, 0} ,{255, 0, 255} ,{0, 255, 255}
		,{240, 0, 0} ,{0, 240, 0} ,{0, 0, 240} ,{240, 240, 0} ,{240, 0, 240} ,{0, 240, 240}
		,{225, 0, 0} ,{0, 225, 0} ,{0, 0, 225} ,{225, 225, 0} ,{225, 0, 225} ,{0, 225, 225}
		,{210, 0, 0} ,{0, 210, 0} ,{0, 0, 210} ,{210, 210, 0} ,{210, 0, 210} ,{0, 210, 210}
		,{195, 0, 0} ,{0, 195, 0} ,{0, 0, 195} ,{195, 195, 0} ,{195, 0, 195} ,{0, 195, 195}
		,{180, 0, 0} ,{0, 180, 0} ,{0, 0, 180} ,{180, 180, 0} ,{180, 0, 180} ,{0, 180, 180}
		,{165, 0, 0} ,{0, 165, 0} ,{0, 0, 165} ,{165, 165, 0} ,{165, 0, 165} ,{0, 165, 165}
		,{150, 0, 0} ,{0, 150, 0} ,{0, 0, 150} ,{150, 150, 0} ,{150, 0, 150}
	};

	private LoginColorMapAccessor  colorAccessor         = null;
	private CountrySettingAccessor countrySelectAccessor = null;
	private BeginningEquipmentAccessor beginningEquipmentAccessor = null;
	private NavigatorTableAccessor     navigatorTableAccessor     = null;

	/// <summary>
	/// Results of the last decision: the color key, the country key it maps to, and that country's
	/// attribute.
	/// </summary>
	string          key          = string.Empty;
	string          countryKey   = string.Empty;
	string          attrib       = string.Empty;

	private delegate void Handler(string msg, int v0, int v1, int v2, Hashtable hash);
	/// <summary>
	/// Current message handler; it starts as decideHandler and becomes afterDecideHandler once a
	/// country is chosen.
	/// </summary>
	private Handler curHandler = null;
	private LoginEnvironment env = null;

	GameObject      DrumMenu_            = null;

	void Awake()
	{
		// The scene's own country names and map are replaced by the picker prefab below.
		Object.Destroy(transform.FindChild("CountryNames").gameObject);
		Object.Destroy(transform.FindChild("JapanMap").gameObject);

		var CountryNamesSp = SceneResources.load<GameObject>("CountryNamesSp");
		var clone = (GameObject)Object.Instantiate(CountryNamesSp);
		clone.transform.parent = transform;
		clone.transform.localPosition = new Vector3(-71.0f, -36.0f, 0.0f);
		DrumMenu_ = clone;

		var decideButton = GlobalButton.CreateNonLayoutDecideButton(
			transform, this, "onCountryDecide"
		);

		// The button position depends on the layout type, sitting lower on screen for every layout
		// other than Low.
		decideButton.transform.localPosition = (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) ?
			new Vector3(290.0f, -152.0f, 0.0f) : new Vector3(290.0f, -170.0f, 0.0f);

	}

	// Use this for initialization
	void Start()
	{
		curHandler         = decideHandler;
		colorAccessor      = new LoginColorMapAccessor();
		countrySelectAccessor = Singleton<CountrySettingAccessor>.Instance;
		beginningEquipmentAccessor = Singleton<BeginningEquipmentAccessor>.Instance;
		navigatorTableAccessor     = Singleton<NavigatorTableAccessor>.Instance;

		// env must be set before buildHierarchy, which clears a transition flag through it.
		var go = GameObject.Find("/root/LoginEnvironment");
		env = go.GetComponent<LoginEnvironment>();
		env.setGlobalBGBandActivity(false);

		buildHierarchy();
	}

	/// <summary>
	/// Moves the Header and Marquee children under new wrapper objects whose EZScreenPlacement pins
	/// them to the screen top (the header to the top-left corner), rendered through
	/// LoginSceneCamera, then clears the busho transition flag.
	/// </summary>
	private void buildHierarchy()
	{
		GameObject go = null;
		Transform trans = null;
		PackedSprite sprite = null;
		EZScreenPlacement placement = null;

		go = new GameObject("HeaderLayout");
		go.transform.parent = transform;
		trans = transform.FindChild("Header");
		trans.parent = go.transform;
		trans.localPosition = Vector3.zero;
		sprite = trans.GetComponent<PackedSprite>();
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT);
		sprite.Setup(225.0f, 75.0f);
		placement = go.AddComponent<EZScreenPlacement>();
		placement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT;
		placement.relativeTo.vertical   = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
		placement.ignoreZ = true;
		placement.renderCamera = transform.Find("/LoginSceneCamera").GetComponent<Camera>();

		go = new GameObject("MarqueeLayout");
		go.transform.parent = transform;
		trans = transform.FindChild("Marquee");
		trans.parent = go.transform;
		trans.localPosition = Vector3.zero;
		sprite = trans.GetComponent<PackedSprite>();
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_CENTER);
		sprite.Setup(400.0f, 40.0f);
		placement = go.AddComponent<EZScreenPlacement>();
		placement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.NONE;
		placement.relativeTo.vertical   = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
		placement.ignoreZ = true;
		placement.renderCamera = transform.Find("/LoginSceneCamera").GetComponent<Camera>();

		env.resetFlag(LoginTransFlag.bushoTrans);
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Routes observer messages to curHandler, which is assigned in Start.
	/// </summary>
	public override void handler(string msg, int v0, int v1, int v2, Hashtable hash)
	{
		curHandler.Invoke(msg, v0, v1, v2, hash);
	}

	/// <summary>
	/// Acts only on "decidecolor": the triple becomes a color-map key, then a country key and
	/// attribute, and the country is registered with the environment.
	/// </summary>
	public void decideHandler(string msg, int v0, int v1, int v2, Hashtable hash)
	{
		if(msg == "decidecolor")
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay(LoginDefine.se_decide);
			//決定
			key        = colorAccessor.createKey(v0, v1, v2);
			countryKey = colorAccessor.getKey(key);
			attrib     = countrySelectAccessor.getAttribute(countryKey);

			LoginDebug.Log("Decide Country key["+key+"] -> "+countryKey+", "+colorAccessor.getName(key)+", "+attrib);
			env.registerCountryId(countryKey);
			List<string> pageboys = beginningEquipmentAccessor.getSelectableNavigators(countryKey);
			int idx = 0;
			foreach(string pageboy in pageboys)
			{
				LoginDebug.Log("Selectable pageboy : " + pageboy);
				List<string> images = new List<string>();
				// Image indices start at 1 and are read until a null, empty or "none" entry; for
				// example, images at 1 and 2 with "none" at 3 register two names.
				int i = 1;
				while(true)
				{
					string image = navigatorTableAccessor.getImage(pageboy, i);
					if(image == null || image == string.Empty || image == "none")
					{
						break;
					}
					images.Add(image);
					++i;
				}

				env.registerNavigatorColorImageNames(pageboy, idx, images);
				++idx;
			}
			// Messages passed through handler are ignored from now on.
			curHandler = this.afterDecideHandler;
			
			DrumMenu_.SetActiveRecursively(false);
			bDecided = true;
		}
	}


	public void afterDecideHandler(string msg, int v0, int v1, int v2, Hashtable hash)
	{
	}

	private void onCountry(int v0, int v1, int v2)
	{
		decideHandler("decidecolor", v0, v1, v2, null);
	}

	bool bDecided = false;
	public bool isDecided()
	{
		return bDecided;
	}

	/// <summary>
	/// Splits the picker index into a brightness step and a channel pattern: index 8 gives divided
	/// 1 and level 2, so v is 240 and onCountry receives (0, 0, 240).
	/// </summary>
	private void onCountryDecide()
	{
		DrumPicker picker  = DrumMenu_.transform.FindChild("CountryNamesDrum").GetComponent<DrumPicker>();
		int        divided = picker.Number / 6;
		int        level   = picker.Number % 6;

		int v = 255 - 15*divided;
		switch(level)
		{
		case 0: onCountry(v, 0, 0); break;
		case 1: onCountry(0, v, 0); break;
		case 2: onCountry(0, 0, v); break;
		case 3: onCountry(v, v, 0); break;
		case 4: onCountry(v, 0, v); break;
		case 5: onCountry(0, v, v); break;
		}
	}
}
