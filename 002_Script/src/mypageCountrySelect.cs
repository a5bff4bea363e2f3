/*
 * Lets the player choose a starting country either from a colour message or from a drum picker,
 * and reports the choice through CountrySelectCallback. Incoming messages go through handler to
 * the current Handler delegate. That delegate starts as decideHandler and is swapped for the empty
 * afterDecideHandler after a "decidecolor" decision, so later messages are ignored. Both paths
 * turn a colour triple into a table key, then look up the country id, number and attribute; the
 * drum path builds the triple from the drum index. Start fetches the table accessors and creates
 * the decide button, so it must run before any decision.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class mypageCountrySelect : LoginObserver
{
	private LoginColorMapAccessor colorAccessor;        // 色関連のテーブルアクセサ
    private CountrySettingAccessor countrySelectAccessor;
    private BeginningEquipmentAccessor beginningEquipmentAccessor;
    private NavigatorTableAccessor navigatorTableAccessor;

    /// <summary>
    /// Matches handler's signature so incoming messages can be forwarded unchanged to whichever
    /// stage is current.
    /// </summary>
    private delegate void Handler(string msg, int v0, int v1, int v2, Hashtable hash);
    private Handler curHandler;

    // Referenced Obj
	public DrumPicker nameDrum_ = null;
    public GameObject countryMap_ = null;

    public GameObject bg_ = null;
    /// <summary>
    /// Created in Start, so it is null until then; init checks for that.
    /// </summary>
    private UIButton decideButton_;

	/// <summary>
	/// Holds one selectable navigator id with its colour image names, in lookup order starting from
	/// index 1.
	/// </summary>
	private class Navigator{
		public Navigator()
		{
		}
		public string navigatorId = string.Empty;
		public List<string> colorImageList = new List<string>();
	}
    /// <summary>
    /// Keyed by the navigator's position in the chosen country's selectable list. A later decision
    /// overwrites the same positions but leaves higher ones from a longer earlier list.
    /// </summary>
    private Dictionary<int, Navigator> pageboyImageMap = new Dictionary<int, Navigator>();
    /// <summary>
    /// Set by registerCountryId on every decision and passed to CountrySelectCallback.
    /// </summary>
    public string countryId = string.Empty;

    /// <summary>
    /// Invoked with the country id and number without a null check, so it has to be assigned before
    /// a decision is made.
    /// </summary>
    public Action<string, int> CountrySelectCallback
    {
        private get;
        set;
    }

	/// <summary>
	/// Resets the view: the drum is hidden, the "countrySelect" child is shown and the decide
	/// button is disabled if Start has already created it. The handler is reset to decideHandler so
	/// a new "decidecolor" message is accepted again.
	/// </summary>
	public void init ()
    {
        curHandler = new Handler(decideHandler);

		nameDrum_.gameObject.SetActiveRecursively (false);
        transform.FindChild("countrySelect").gameObject.SetActiveRecursively(true);
        if (decideButton_)
        {
            decideButton_.controlIsEnabled = false;
        }
	}

	// Use this for initialization
	void Start ()
    {
        curHandler = new Handler(decideHandler);
        colorAccessor = Singleton<LoginColorMapAccessor>.Instance;
        countrySelectAccessor = Singleton<CountrySettingAccessor>.Instance;
        beginningEquipmentAccessor = Singleton<BeginningEquipmentAccessor>.Instance;
        navigatorTableAccessor = Singleton<NavigatorTableAccessor>.Instance;
        
        // The method to run is passed by name as a string, so it has to match onCountryDecide.
        decideButton_ = GlobalButton.CreateNonLayoutDecideButton(transform, this, "onCountryDecide").GetComponent<UIButton>();
        decideButton_.transform.parent = transform.FindChild("decideButtonLayout");

        // Low layout uses smaller offsets; other layouts also resize the map sprite to 756 x 465.
        if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
        {
            decideButton_.transform.localPosition = new Vector3(-136, 27, -1);
        }
        else
        {
            decideButton_.transform.localPosition = new Vector3(-218, 44, -1);
            countryMap_.GetComponent<PackedSprite>().SetSize(756, 465);
        }
        decideButton_.controlIsEnabled = false;

        // The collider is 1.5 times the screen in each direction, so it covers the whole screen
        // whatever the map's size.
        countryMap_.GetComponent<BoxCollider>().size = new Vector3((Screen.width * 1.5f), (Screen.height * 1.5f), 0);
    }

    // Update is called once per frame
    void Update ()
    {
	}

    public override void handler(string msg, int v0, int v1, int v2, System.Collections.Hashtable hash)
    {
        // Forwards to the current stage; after a colour-message decision this is
        // afterDecideHandler, which drops every message.
        curHandler(msg, v0, v1, v2, hash);
    }

    public void decideHandler(string msg,
                                    int v0,
                                    int v1,
                                    int v2,
                                    System.Collections.Hashtable hash)
    {
        // Only "decidecolor" acts; v0 to v2 are the colour components that form the table key.
        if (msg == "decidecolor")
        {
            string key = colorAccessor.createKey(v0, v1, v2);
            string countryId_p = colorAccessor.getKey(key);
            string countryAttr = countrySelectAccessor.getAttribute(countryId_p);
            UnityEngine.Debug.Log("Decide Country key[" + key + "] -> " + countryId_p + ", " + colorAccessor.getName(key) + ", " + countryAttr);
            registerCountryId(countryId_p);

            // One entry per navigator the chosen country can start with, in the order the accessor
            // returns them.
            List<string> navigatorlist = beginningEquipmentAccessor.getSelectableNavigators(countryId_p);

            int i = 0;
            foreach (string navitr in navigatorlist)
            {
                UnityEngine.Debug.Log("Selectable pageboy : " + navitr);
                List<string> colorImageTemp = new List<string>();

                int colorIdx = 1;
                string colorImage;
                // Reads colour images from index 1 upward and stops at the first null, empty or
                // "none" result. For example, images at 1 and 2 with "none" at 3 give a list of
                // two. If index 1 is already empty, the navigator is stored with an empty list.
                while (!string.IsNullOrEmpty(colorImage = navigatorTableAccessor.getImage(navitr, colorIdx)) && (colorImage != "none"))
                {
                    colorImageTemp.Add(colorImage);
                    ++colorIdx;
                }

                registerNavigatorColorImageNames(navitr, i, colorImageTemp);
                ++i;
            }

            // Swapped before the callback, so messages arriving during or after it no longer
            // re-run the decision.
            curHandler = new Handler(afterDecideHandler);

            // countryId was set by registerCountryId above, so the callback gets the id for this
            // key.
            int countryNo = colorAccessor.getNumber(key);
            CountrySelectCallback(countryId, countryNo);
        }
    }

    public void afterDecideHandler(string msg,
                                    int v0,
                                    int v1,
                                    int v2,
                                    Hashtable hash)
    {
    }

    private void registerCountryId(string countryId)
    {
        this.countryId = countryId;
    }

    /// <summary>
    /// Replaces any navigator already stored under the same select id.
    /// </summary>
    private void registerNavigatorColorImageNames(string navigatorId, int selectId, List<string> imageNameList)
    {
        Navigator navigator = new Navigator();
        navigator.navigatorId = navigatorId;
        navigator.colorImageList = imageNameList;

        pageboyImageMap[selectId] = navigator;
    }

    /// <summary>
    /// Hides the "countrySelect" child and opens the drum picker at index 0.
    /// </summary>
    private void onCountrySelect()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

        transform.FindChild("countrySelect").gameObject.SetActiveRecursively(false);
        InitCountrySelect(0);
    }

    /// <summary>
    /// Shows the drum, decide button, map and background, starts the drum at the given index and
    /// enables the decide button. decideButton_ must already exist from Start.
    /// </summary>
    public void InitCountrySelect(int no)
    {
        nameDrum_.gameObject.SetActiveRecursively(true);
        decideButton_.gameObject.SetActiveRecursively(true);
        countryMap_.SetActiveRecursively(true);
        bg_.SetActiveRecursively(true);
        nameDrum_.Init(no);
        decideButton_.controlIsEnabled = true;
    }
    /// <summary>
    /// Drum index splits into a brightness step (Number / 6) and a colour pattern (Number % 6).
    /// Example: Number 8 gives step 1, pattern 2, so brightness = 255 - 15 = 240 and the key colour is (0,
    /// 0, 240).
    /// </summary>
    private void onCountryDecide()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se079");
        int brightnessStep = nameDrum_.Number / 6;
        int colorPattern = nameDrum_.Number % 6;
        // Each step lowers brightness by 15. For example, Number 17 gives step 2 and pattern 5, so
        // brightness 225 and colour (0, 225, 225); Number 0 gives (255, 0, 0).
        int brightness = 255 - 15 * brightnessStep;
        switch (colorPattern)
        {
            case 0:
                onCountry(brightness, 0, 0);
                return;
            case 1:
                onCountry(0, brightness, 0);
                return;
            case 2:
                onCountry(0, 0, brightness);
                return;
            case 3:
                onCountry(brightness, brightness, 0);
                return;
            case 4:
                onCountry(brightness, 0, brightness);
                return;
            case 5:
                onCountry(0, brightness, brightness);
                return;
            // Non-negative Numbers never reach this case, since their remainder is 0 to 5. A
            // negative Number gives a negative remainder and lands here, so nothing is decided.
            default:
                return;
        }
    }

    /// <summary>
    /// Performs the same lookup as the "decidecolor" path, but neither fills the navigator map nor
    /// swaps the handler, so the drum can decide again.
    /// </summary>
    private void onCountry(int v0, int v1, int v2)
    {
        string key = colorAccessor.createKey(v0, v1, v2);
        string countryId_p = colorAccessor.getKey(key);
        string countryAttr = countrySelectAccessor.getAttribute(countryId_p);
        UnityEngine.Debug.Log("Decide Country key[" + key + "] -> " + countryId_p + ", " + colorAccessor.getName(key) + ", " + countryAttr);
        registerCountryId(countryId_p);

        int countryNo = colorAccessor.getNumber(key);
        CountrySelectCallback(countryId, countryNo);
    }

}
