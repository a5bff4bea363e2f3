/*
 * Adds parameter-change icons to the battle card objects. The constructor builds a table keyed by
 * "category_index" that gives each icon its offset on the card and its sprite frame. setup must
 * run before attachIcon: it loads the shared icon prefab into every table entry and fills two
 * lists of five card roots found by name. attachIcon creates the icon under its card, adds an
 * effect that is destroyed after 4 seconds, and uses curOpenIconCategory to keep at most one icon
 * per card and category.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BattleCardIconManager : MonoBehaviour {

    List<GameObject>  a_cards;
    List<GameObject>  d_cards;
    List<List<GameObject>> cardsList;

    GameObject paramIconPrefab;
    GameObject effectPrefab;

    static int cardW   = 90;
    static int cardH   = 120;
    static float iconOfs = 15.0f;

    class IconInfo {
        public GameObject prefab;
        public Vector3 pos;
        public int frame;

public IconInfo(int x, int y, int frame) {
            // The card is split into thirds across its width and quarters down its height,
            // measured from the card centre and shifted by iconOfs. With y = 0, x = 0, 1 and 2
            // give x offsets of -30, 0 and 30, and z is -45.
            pos = new Vector3( x * cardW / (float)3 - cardW / (float) 2 + iconOfs, 0, y * cardH / (float)4 - cardH / (float)2 + iconOfs);
            this.frame = frame;
        }
    }

    Dictionary<string, IconInfo> iconDict;

    // case 76987 remove the category of set to suit card and change it the troop class using.
    //each card icon position check panel image "Param_Status_03_01.png" 
    public BattleCardIconManager()
    {
        a_cards   = new List<GameObject>();
        d_cards   = new List<GameObject>();
        cardsList = new List<List<GameObject>>();

        Dictionary<string,IconInfo> iD = new Dictionary<string, IconInfo>();
        //属性
        iD.Add("attribute_human",        new IconInfo( 2,  0, 0));
        iD.Add("attribute_oni",          new IconInfo( 2,  0, 1));
        iD.Add("attribute_evil",         new IconInfo( 2,  0, 2));
        //性別
        iD.Add("sex_male",               new IconInfo( 0,  0, 3));
        iD.Add("sex_female",             new IconInfo( 0,  0, 4));
        iD.Add("sex_none",               new IconInfo( 0,  0, 5));
        //部隊
        iD.Add("troopClass_spear",       new IconInfo( 1,  0, 6));
        iD.Add("troopClass_troop",       new IconInfo( 1,  0, 7));
        iD.Add("troopClass_bow",         new IconInfo( 1,  0, 8));
        iD.Add("troopClass_gun",         new IconInfo( 1,  0, 9));
        iD.Add("troopClass_blade",       new IconInfo( 1,  0,10));
        iD.Add("troopClass_navy",        new IconInfo( 1,  0,11));
        iD.Add("troopClass_others",      new IconInfo( 1,  0,12));

        //暫定
        iD.Add("dominusId_none",         new IconInfo( 0,  0,0)); //地無し
        iD.Add("dominusId_none2",        new IconInfo( 0,  0,0)); //地無し

        iconDict = iD;
        curOpenIconCategory = new Hashtable();
    }

    public void attachIcon(int target, int order, string category, string index)
    {
        // Unknown category/index pairs are skipped silently. target must be 0 or 1 and order 0 to
        // 4; before setup the lists are empty, and indexing them throws.
        string name = createId(category,index);

        if(!iconDict.ContainsKey(name)){
            return;
        }
        // A null entry means GameObject.Find found no card root during setup.
        if(cardsList[target][order] == null){
            return;
        }

        //アイコンの生成と描画
        GameObject icon = (GameObject)Instantiate(iconDict[name].prefab);
        PackedSprite sprite = icon.GetComponent<PackedSprite>();
        sprite.PlayAnim(0, iconDict[name].frame);
        sprite.PauseAnim();

        icon.transform.parent        = cardsList[target][order].transform;
        // The icon is lowered 10 units on y from its table position.
        icon.transform.localPosition = iconDict[name].pos + new Vector3(0.0f,-10.0f,0.0f);
        icon.transform.localScale    = new Vector3(1.0f,1.0f,1.0f);

        //エフェクト描画（4秒後に破棄）
        if(effectPrefab != null){
            GameObject effect = (GameObject)Instantiate(effectPrefab);
            effect.transform.parent = icon.transform;
            effect.transform.localPosition = new Vector3(0.0f,-1.0f,0.0f);
            Destroy(effect,4.0f);
        }

        //トレーサブルにしておく
        string id = createOpenCategoryName(target, order, category);
        //同じカテゴリで表示中のアイコンは破棄する
        if(curOpenIconCategory.Contains(id))
        {
            GameObject openObject = (GameObject)curOpenIconCategory[id];
            Destroy(openObject);
        }

        // The key has the form "target_order_category". A second troopClass icon on target 1,
        // order 3 therefore destroys the first one, while icons of other categories on the same
        // card stay.
        curOpenIconCategory[id] = icon;

    }

    private string createId(string category, string index)
    {
        //部隊
        if(category == "troopClass"){
            // Only troopClass indexes are normalised. For example, "cavalry" becomes
            // "troopClass_others", but an unknown index in any other category gives an id that is
            // not in the table.
            HashSet<string> classSet = new HashSet<string>(){"spear","troop","bow","gun","blade","navy"};
            if(!classSet.Contains(index))    // 既知の部隊でないときはその他
            {
                return category + "_" + "others";
            }
        }
        return category + "_" + index;
    }

    //対象、並び順、カテゴリの組み合わせを文字列にするメソッド
    private string createOpenCategoryName(int target, int order, string category)
    {
        return target + "_" + order + "_" + category;
    }

    // Use this for initialization
    public void setup(){

        // all items create in code
        paramIconPrefab     = SceneResources.load<GameObject>("ParamChangeIcons");

        cardsList.Add(a_cards);
        cardsList.Add(d_cards);

        //////////////////
        //set iconprefab//
        //////////////////
        foreach(IconInfo i in iconDict.Values){
            // Every entry shares the one prefab loaded here; until setup runs, the prefab field is
            // null.
            i.prefab = paramIconPrefab;
        }

        // case 76987 both L and R position are exchanged.
        //set card gameobjects//
        //for sort
        for(int i=0; i < 5; ++i)
        {
            // The roots are added from _005 down to _001, so list index 0 is _005. Left-side roots
            // go into a_cards, which becomes cardsList[0], and right-side roots go into d_cards,
            // which becomes cardsList[1].
            GameObject d_obj = GameObject.Find("Card_L_Root_00" + (5-i)); // left  side hero
            GameObject a_obj = GameObject.Find("Card_R_Root_00" + (5-i)); // right side enemy

            a_cards.Add(d_obj);
            d_cards.Add(a_obj);
        }

        //set effect
        effectPrefab        = SceneResources.load<GameObject>("Param_Change_Icon_01");
     }

    Hashtable curOpenIconCategory;

    void Start () {

    }

    void Update () {

    }
}
