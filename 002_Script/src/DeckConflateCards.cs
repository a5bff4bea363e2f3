/*
 * Holds a player's owned cards of one BaseType and builds their on-screen card objects on demand
 * for a paged view. StatusList_ is the full sorted list, RefinedList_ is the filtered subset that
 * paging reads, statusDic_ indexes statuses by id, and cardDic_ caches the card object built for
 * each status. setUp must run before createStatus fills the lists. Card textures are not loaded
 * when a card is created: requests go into a queue that Update drains, with at most four loads
 * running at once. Subclasses supply the page layout, the sort orders, status parsing and the
 * texture-loading coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class DeckConflateCards : MonoBehaviour
{

    public delegate bool RefineFunc(CardStatus x);
    public delegate int SortFunc(CardStatus x, CardStatus y);
    public delegate void Callback(CharacterConflateFablic fablic);

    #region 真下で表現されるベースカードに使うZ座標
    /*
     
    ＜前提＞
    レイヤーの関係で、
    下の座標と同じ場合、一番下の段に隠れる
     
     */
    #endregion
    protected const float stockCharacterCardPosZ = 110.0f;

    #region 所持カード一覧
    /// <summary>
    /// Every status this object holds, kept in the current sort order.
    /// </summary>
    protected List<CardStatus> StatusList_;
    #endregion
    #region 実物のカードスキン一覧
    /// <summary>
    /// Lazily filled; a status with no entry has no card object yet.
    /// </summary>
    protected Dictionary<CardStatus, CharacterConflateBase> cardDic_;
    protected Dictionary<string, CardStatus> statusDic_;
    #endregion
    #region グループ化されたカード一覧
    /// <summary>
    /// Subset of StatusList_ that passes refineFunc_, in the same order; paging and counts read
    /// this list.
    /// </summary>
    protected List<CardStatus> RefinedList_;
    #endregion

    /// <summary>
    /// Load handles that stopLoad cancels.
    /// </summary>
    protected List<uint> loadhandles_;

    public Vector3 baseShalterPlace;
    private GameObject baseResource_;
    private GameObject fablicResource_;
    private BaseType baseType_;
    protected DeckScene deckScene_;
    protected LimitTimeBounusTableAccessor limitTimeTable_;
    protected Vector3[] cardPosition;
    /// <summary>
    /// Static, so it is shared by every instance.
    /// </summary>
    private static int idCounter_g = 0;

    public BaseType getBaseType()
    {
        return baseType_;
    }

    public float Angle
    {
        set
        {
            // Stored for cards built later, and also pushed to every card already built.
            angle_ = value;
            if (cardDic_ != null)
                foreach (var pair in cardDic_)
                    pair.Value.FablicAngle = value;
        }
    }
    #region １ページの行数
    protected abstract int getPageLineNum();
    #endregion
    #region １ページの列数
    protected abstract int getPageRowNum();
    #endregion
    #region 最大のページ数
    /// <summary>
    /// 最大のページ数
    /// （現在の一覧から取得するページ数）
    /// </summary>
    public int PageNum
    {
        get
        {
            int page = RefinedList_.Count;
            // Zero-based index of the last page. For example 30 cards at 30 per page gives 29/30 =
            // 0, and 31 cards gives 1. With no cards, -1/30 truncates to 0.
            return (--page / pageCardNum_g);
        }
    }
    #endregion
    #region 取得できるカードの最大枚数
    /// <summary>
    /// 取得できるカードの最大枚数
    /// </summary>
    public int ListNum
    {
        get
        {
            return RefinedList_.Count;
        }
    }
    #endregion
    #region 最大枚数（強欲な壺対策）
    public int ListMaxNum
    {
        get
        {
            return this.listHaveMax;
        }
        set
        {
            this.listHaveMax = value;
        }
    }
    /// <summary>
    /// Starts at -1.
    /// </summary>
    protected int listHaveMax = -1;
    #endregion

    /// <summary>
    /// Cleared by Update once the queue has stayed empty for over 0.25 seconds with nothing
    /// loading.
    /// </summary>
    private bool isStartup_ = true;
    #region １ページに表現できるカードの最大数
    private int pageCardNum_g
    {
        get
        {
            return getPageCardNum();
        }
    }
    #endregion
    #region １ページに表現できるカードの最大数
    protected abstract int getPageCardNum();
    #endregion
    #region セットアップ
    public void setUp(setUpEnd end)
    {
        // Creates all the collections and loads both prefabs before the subclass setup runs,
        // because createCard and createFablic use them.
        limitTimeTable_ = Singleton<LimitTimeBounusTableAccessor>.Instance;

        deckScene_ = Object.FindObjectOfType(typeof(DeckScene)) as DeckScene;

        StatusList_ = new List<CardStatus>();
        cardDic_ = new Dictionary<CardStatus, CharacterConflateBase>();
        statusDic_ = new Dictionary<string, CardStatus>();
        RefinedList_ = new List<CardStatus>();
        loadhandles_ = new List<uint>();
        textureLoadQueue_ = new Queue<loadData>();


        baseResource_ = SceneResources.load<GameObject>("characterSpriteBase2");
        fablicResource_ = SceneResources.load<GameObject>("fablicObj");

        this.setup(end);
    }
    public delegate void setUpEnd();
    protected abstract void setup(setUpEnd end);
    #endregion
    #region デフォルトのソートコード
    protected abstract int defaultSort(CardStatus x, CardStatus y);
    #endregion

    #region 初回ソートのコード
    protected abstract int firstSort(CardStatus x, CardStatus y);
    #endregion

    #region データからステータスを生成
    /// <summary>
    /// statusキーのデータからステータスを生成している
    /// </summary>
    /// <param name="datas"></param>
    public void createStatus(Hashtable datas, BaseType type)
    {
        baseType_ = type;
        foreach (DictionaryEntry node in datas)
        {
            // Statuses from this call are marked as not yet searched for an initial post.
            // Dictionary.Add throws if an id is already held.
            CardStatus status = createStatus(node.Key.ToString(), (Hashtable)node.Value);
            status.isInitPostSearch = false;
            statusDic_.Add(status.Id, status);
            StatusList_.Add(status);
        }

        StatusList_.Sort((x, y) =>
        {
            return firstSort(x, y);
        });
        // Sets firstSort as the primary order that later re-sorts in SortRefineList reuse.
        nowSortFunc = firstSort;

        RefineList();
    }
    protected abstract CardStatus createStatus(string key, Hashtable hash);
    #endregion

    private float angle_;

    #region カードの生成
    /// <summary>
    /// ステータスからカードを生成する
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    public CharacterConflateBase getCard(string id,bool stopLoad)
    {
        // Returns null for an unknown id.
        if (!statusDic_.ContainsKey(id))
            return null;
        return getCard(statusDic_[id],stopLoad);
    }
    #endregion

    #region カードの生成
    /// <summary>
    /// ステータスからカードを生成する
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    public CharacterConflateBase getCard(CardStatus status, bool canStopLoad)
    {
        // Returns the cached card for the status, or builds one and caches it.
        if (cardDic_.ContainsKey(status))
            return cardDic_[status];
        CharacterConflateBase card = createCard(status, canStopLoad);
        cardDic_.Add(status, card);
        return card;
    }
    #endregion

    #region ページ番号からのカードリスト取得
    /// <summary>
    /// ページ番号からのカードリストを取得する
    /// ５行６列なら31～60のカードを取得できる
    /// </summary>
    /// <param name="nowPage"></param>
    /// <returns></returns>
    public List<CharacterConflateBase> getCardList(int nowPage)
    {
        // With 30 cards per page, page 1 starts at index 30. If only 45 cards pass the filter,
        // maxCount becomes 15, so indexes 30–44 are returned.
        int startNum = nowPage * pageCardNum_g;
        int maxCount = pageCardNum_g;
        if (startNum + maxCount > RefinedList_.Count)
            maxCount = RefinedList_.Count - startNum;

        // Past the end, maxCount is zero or negative, and an empty list is returned.
        if (maxCount <= 0)
            return new List<CharacterConflateBase>();

        List<CharacterConflateBase> list = new List<CharacterConflateBase>();
        // Only a negative page number gives a negative start; it returns the empty list.
        if (startNum < 0)
            return list;
        List<CardStatus> cards = RefinedList_.GetRange(startNum, maxCount);
        foreach (CardStatus node in cards)
        {
            if (cardDic_.ContainsKey(node))
                list.Add(cardDic_[node]);
            else
            {
                // Cards built here can have their load dropped by deleteCards.
                CharacterConflateBase card = createCard(node, true);
                list.Add(card);
                cardDic_.Add(node, card);
            }
        }
        return list;
    }
    #endregion

    #region プレビュー中のカードを消しているか確認
    /// <summary>
    /// プレビュー中のカードを消しているか確認する
    /// </summary>
    /// <param name="bases"></param>
    public bool leavePreviewCard(List<CharacterConflateBase> bases)
    {
        // Acts only when no cards pass the current filter. Then the previewed card's base is
        // parked at baseShalterPlace if it is in the list, and true is returned.
        if (RefinedList_.Count != 0)
            return false;
        CharacterConflateBase fablic = deckScene_.nowPreviewFablic.ParentBase;
        if (bases.Contains(fablic))
        {
            fablic.movePosition(baseShalterPlace);
            return true;
        }
        return false;
    }
    #endregion

    #region 所持カードの削除
    /// <summary>
    /// 所持カードの削除を行うオブジェクト
    /// このカードを作成するリソースを削除するための事前準備
    /// </summary>
    /// <param name="bases"></param>
    public void deleteCards(List<CharacterConflateBase> bases, bool deleteCardStaus)
    {
        // Rebuilds the load queue, keeping only requests that cannot be stopped.
        if (textureLoadQueue_.Count > 0)
        {
            loadData[] arry = textureLoadQueue_.ToArray();
            textureLoadQueue_.Clear();
            foreach (loadData loadobj in arry)
            {
                if (!loadobj.canStopLoad_)
                    textureLoadQueue_.Enqueue(loadobj);
            }
        }
        if (deleteCardStaus)
            stopLoad();
        foreach (CharacterConflateBase node in bases)
        {
            if (!cardDic_.ContainsValue(node))
                continue;
            // Cards on a post and the avatar card are not destroyed; they are moved to the shelter
            // position.
            if (node.IsPost //ポストに装着している1体または2体のカード
                || (node.type == BaseType.Character && node.Status.Id == deckScene_.avatar_.AvatarId) //アバター
            )
            {
                node.movePosition(baseShalterPlace);
            }
            else if (node.Status is CharacterStatus && (((CharacterStatus)(node.Status)).AfterBonus > 0 || deckScene_.DeckBonus.ContainsKey(node.Status.Id)))
            {
                node.movePosition(baseShalterPlace);
            }
            else
            {
                // Other cards are destroyed and uncached. Their statuses leave every list only
                // when deleteCardStaus is true; otherwise they stay and can be rebuilt later.
                cardDic_.Remove(node.Status);
                if (deleteCardStaus)
                {
                    statusDic_.Remove(node.Status.Id);
                    RefinedList_.Remove(node.Status);
                    StatusList_.Remove(node.Status);
                }
                Destroy(node.gameObject);
            }
        }
    }
    #endregion
    #region 所持カードの追加
    /// <summary>
    /// 所持カードの追加
    /// </summary>
    /// <param name="bases"></param>
    public void addCardObject(List<CharacterConflateBase> bases)
    {
        foreach (CharacterConflateBase node in bases)
        {
            // Bases of another type, and bases whose object is already cached, are skipped. The
            // status is added but no card object is cached, and the list is re-sorted and
            // re-filtered after each addition.
            if (node.type != baseType_)
                continue;
            if (cardDic_.ContainsValue(node))
                continue;
            statusDic_.Add(node.Status.Id, node.Status);
            StatusList_.Add(node.Status);
            SortRefineList();
        }
    }
    #endregion
    #region 所持カードのソートとグループ化
    /// <summary>
    /// 所持カードのソートとグループ化
    /// </summary>
    private void SortRefineList()
    {
        StatusList_.Sort(delegate(CardStatus x, CardStatus y)
        {
            // nowSortFunc gives the primary order, and defaultSort breaks its ties.
            int ret = 0;
            if (nowSortFunc != null)
                ret = nowSortFunc(x, y);
            if (ret == 0)
                ret = defaultSort(x, y);
            return ret;
        });
        RefineList();
    }
    #endregion
    #region 所持カードのソート
    /// <summary>
    /// 所持カードのソート
    /// sortはソートの評価に使われる delegate
    /// </summary>
    /// <param name="func"></param>
    public void Sort(SortFunc func)
    {
        StatusList_.Sort(
            delegate(CardStatus x, CardStatus y)
            {
                // func is stored in nowSortFunc from inside the comparer, so it is recorded when
                // List.Sort calls the comparer.
                nowSortFunc = func;
                int ret = func(x, y);
                if (ret == 0)
                    ret = defaultSort(x, y);
                return ret;
            }
        );
        RefineList();
    }
    #endregion
    #region 所持カードのグループ分け
    /// <summary>
    /// 所持カードのグループ分け
    /// </summary>
    private void RefineList()
    {
        RefinedList_.Clear();
        // A null filter copies the whole list.
        if (refineFunc_ != null)
        {
            foreach (CardStatus node in StatusList_)
            {
                if (refineFunc_(node))
                    RefinedList_.Add(node);
            }
        }
        else
        {
            RefinedList_.AddRange(StatusList_);
        }
    }
    #endregion
    #region 所持カードのグループ生成
    /// <summary>
    /// 所持カードのグループ生成
    /// </summary>
    /// <param name="func"></param>
    public void Refine(RefineFunc func)
    {
        // Re-filters straight away; the sort order is unchanged.
        refineFunc_ = func;
        RefineList();
    }
    #endregion

    RefineFunc refineFunc_;

    #region 所持カード一覧の取得
    /// <summary>
    /// 所持カード一覧
    /// </summary>
    public List<CardStatus> StatusList
    {
        get
        {
            return StatusList_;
        }
    }
    #endregion




    #region 位置の取得
    /// <summary>
    /// カードの位置を返す
    /// </summary>
    /// <returns></returns>
    public Vector3[] getCardPosition()
    {
        return cardPosition;
    }
    #endregion

    #region 画面遷移時の後始末
    public void endScene()
    {
        // With the queue null, Update does nothing from then on.
        textureLoadQueue_ = null;
    }
    #endregion

    private int uniqueId_;
    #region カードオブジェクトの生成
    public CharacterConflateBase createCard(CardStatus status, bool canStopLoad)
    {
        // Creates the base object, gives it this list's type, status, scene and current angle, and
        // names it after the status id, then attaches a display whose texture is queued for
        // loading.
        CharacterConflateBase baseObj = ((GameObject)GameObject.Instantiate(baseResource_)).GetComponent<CharacterConflateBase>();
        baseObj.type = baseType_;
        baseObj.Status = status;
        baseObj.Deck = deckScene_;
        baseObj.FablicAngle = angle_;
        baseObj.name = status.Id;
        CharacterConflateFablic fablic = createFablic(status, canStopLoad, delegate(CharacterConflateFablic obj)
        {
            if (obj != null)
            {
                // isInitPostSearch is false after createStatus, so the first successful load of
                // each status asks DeckMake to set its initial post; later rebuilds skip this.
                if (!status.isInitPostSearch)
                {
                    status.isInitPostSearch = true;
                    deckScene_.mode_.deckMake_.GetComponent<DeckMake>().setInitPost(baseObj);
                }
            }
        });
        baseObj.setFablic(fablic, this);     // ベースクラスにファブリックを保持させる
        setupBaseObj(status, fablic, baseObj);

        return baseObj;
    }
    #endregion

    #region 読み込みストップ
    protected void stopLoad()
    {
        AsyncAssetLoader loader = ServiceLocator<AsyncAssetLoader>.Instance;
        foreach (uint handle in loadhandles_)
        {
            loader.cancel<Texture2D>(handle);
        }

        loadhandles_.Clear();
    }
    #endregion

    #region カードテクスチャのロード
    /// <summary>
    /// カードテクスチャをロードするメソッド
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    public CharacterConflateFablic createFablic(CardStatus status, bool canStopLoad, Callback callback)
    {
        // Adds afterCreateFunc to the caller's callback, so both run on a successful load; a null
        // result skips them.
        Callback eventFunc = delegate(CharacterConflateFablic obj)
        {
            if (obj != null)
                afterCreateFunc(status, obj);
        };
        // afterCreateFunc is chained onto the callback and runs once per successful load.
        callback += eventFunc;

        CharacterConflateFablic fablicObj = ((GameObject)GameObject.Instantiate(fablicResource_)).GetComponent<CharacterConflateFablic>();
        createExtendObject(fablicObj);

        // Returns the display at once, before any texture is loaded; Update starts the queued load
        // later.
        loadData Data = new loadData(fablicObj, status, canStopLoad, callback);
        textureLoadQueue_.Enqueue(Data);
        return fablicObj;
    }
    #endregion
    protected abstract void createExtendObject(CharacterConflateFablic fablic);
    protected abstract void afterCreateFunc(CardStatus cardstatus, CharacterConflateFablic fablic);
    protected abstract IEnumerator createFablicTexture(CardStatus status, CharacterConflateFablic fablic, Callback callback);
    protected abstract void setupBaseObj(CardStatus cardStatus, CharacterConflateFablic fablic, CharacterConflateBase baseObj);

    private Queue<loadData> textureLoadQueue_;
    private int loadingCount = 0;
    private SortFunc nowSortFunc;
    #region Loadデータ格納用感じ
    /// <summary>
    /// Loadデータ格納用感じ
    /// </summary>
    private class loadData
    {
        public loadData() { }
        public loadData(CharacterConflateFablic fablic,
            CardStatus status, bool canStopLoad, Callback callback)
        {
            this.fablic_ = fablic;
            this.status_ = status;
            this.callback_ = callback;
            this.canStopLoad_ = canStopLoad;
            this.baseObj_ = null;
        }
        public loadData(CharacterConflateBase baseObj,
            CardStatus status, bool canStopLoad, Callback callback)
        {
            this.fablic_ = null;
            this.status_ = status;
            this.callback_ = callback;
            this.canStopLoad_ = canStopLoad;
            this.baseObj_ = baseObj;
        }
        public CharacterConflateFablic fablic_;
        public Callback callback_;
        public CardStatus status_;
        public bool canStopLoad_;
        public CharacterConflateBase baseObj_;
    }
    #endregion

    #region updateで呼ばれているフレーム単位処理
    private float delay_;
    void Update()
    {
        if (this.textureLoadQueue_ == null)
        {
            return;
        }
        // While the queue is empty, character lists time the startup settle period: the delay
        // builds only while no loader is busy, and any busy frame resets it.
        if (this.textureLoadQueue_.Count == 0)
        {
            if (this.isStartup_ && this.baseType_ == BaseType.Character)
            {
                this.delay_ += Time.deltaTime;
                if (!Loader.IsSomethingLoading)
                {
                    if (this.delay_ > 0.25f)
                    {
                        this.isStartup_ = false;
                    }
                }
                else
                {
                    this.delay_ = 0.0f;
                }
            }
            return;
        }
        // Keeps at most four loads running. For example with 10 queued and none running, four
        // start this frame and the rest wait until callbacks free slots.
        while (loadingCount < 4 && textureLoadQueue_.Count > 0)
        {
            loadData data = textureLoadQueue_.Dequeue();
            load(data);
        }
    }
    #endregion



    #region ファブリックをロード
    /// <summary>
    /// ファブリックをロード
    /// </summary>
    /// <param name="data"></param>
    private void load(loadData data)
    {
        // The slot is taken here and freed in the completion delegate, before the caller's
        // callback runs.
        loadingCount++;
        if (data.fablic_ != null)
        {
            StartCoroutine(createFablicTexture(data.status_, data.fablic_, delegate(CharacterConflateFablic fablic)
            {
                loadingCount--;
                data.callback_(fablic);
            }));
        }
        else
        {
            StartCoroutine(createBaseTexture(data.status_, data.baseObj_, delegate(CharacterConflateFablic fablic)
            {
                loadingCount--;
                data.callback_(fablic);
            }));
        }
    }
    #endregion
    protected abstract IEnumerator createBaseTexture(CardStatus status, CharacterConflateBase baseObj, Callback callback);
    /// <summary>
    /// Queues a texture load for a base card; such requests can always be dropped by deleteCards.
    /// </summary>
    protected void createBaseLoad(CardStatus status, CharacterConflateBase baseObj, Callback callback)
    {
        loadData Data = new loadData(baseObj, status, true, callback);
        textureLoadQueue_.Enqueue(Data);
    }

    #region ステータスの置き換え
    public void replaceStatus(CardStatus prevStatus, CardStatus newStatus)
    {
        // Copies the protect flag to the new status; when the previous status is a
        // CharacterStatus, the new one must be too. prevStatus must be in StatusList_. Only the
        // two lists change; the caches keep the old status.
        if (prevStatus is CharacterStatus)
        {
            ((CharacterStatus)newStatus).Protect = ((CharacterStatus)prevStatus).Protect;
        }
        this.StatusList_[this.StatusList_.IndexOf(prevStatus)] = newStatus;
        if (this.RefinedList_.Contains(prevStatus))
        {
            this.RefinedList_[this.RefinedList_.IndexOf(prevStatus)] = newStatus;
        }
    }

    /// <summary>
    /// Replaces the status everywhere: the base object, both lists, the cardDic_ key and the
    /// statusDic_ entry. The protect flag is carried over for characters and equipment, so
    /// newStatus must be of the same kind as the old one.
    /// </summary>
    public void replaceStatus(CharacterConflateBase baseObj, CardStatus newStatus)
    {
        CardStatus prevStatus = baseObj.Status;
        if (prevStatus is CharacterStatus)
        {
            ((CharacterStatus)newStatus).Protect = ((CharacterStatus)prevStatus).Protect;
        }
        else if (prevStatus is EquipStatus)
        {
            ((EquipStatus)newStatus).Protect = ((EquipStatus)prevStatus).Protect;
        }
        baseObj.Status = newStatus;
        this.StatusList_[this.StatusList_.IndexOf(prevStatus)] = newStatus;
        if (this.RefinedList_.Contains(prevStatus))
        {
            this.RefinedList_[this.RefinedList_.IndexOf(prevStatus)] = newStatus;
        }
        if(cardDic_.ContainsKey(prevStatus))
        {
            cardDic_.Remove(prevStatus);
            cardDic_.Add(newStatus, baseObj);
        }
        statusDic_.Remove(prevStatus.Id);
        statusDic_.Add(newStatus.Id, newStatus);
        Debug.Log(baseObj.type);
    }

    public void replaceStatus(CharacterConflateBase baseObj, Hashtable newHashTable)
    {
        // The new status keeps the old id, so the statusDic_ entry is removed and re-added under
        // the same key.
        CardStatus newStatus = createStatus(baseObj.Status.Id, newHashTable);
        this.replaceStatus(baseObj, newStatus);
    }
    #endregion
    
    /// <summary>
    /// View toggles are empty here; subclasses override the ones they support.
    /// </summary>
    public virtual void setTropView(bool enable)
    {
    }

    public virtual void setAfterBonusView(bool enable)
    {
    }

    public virtual void setTimeBonusView(bool enable)
    {
    }

    public virtual void setSkillRarityView(bool enable)
    {
    }

    public void updateSkillRarityView(int page)
    {
        // Works through getCardList, so any card on the page that has not been built yet is
        // created first.
        foreach (CharacterConflateBase cardScript in this.getCardList(page))
        {
            cardScript.updateSkillRarityView();
        }
    }

    public void disableEquipDisabledView(int page)
    {
        foreach (CharacterConflateBase cardScript in this.getCardList(page))
        {
            cardScript.disableEquipDisabledView();
        }
    }
}
