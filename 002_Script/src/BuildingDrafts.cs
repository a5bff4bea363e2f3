/*
 * Keeps one record per building id holding its amount and build count, loaded from a Hashtable and
 * changed later by id. Awake creates the list and a shared sentinel record with id "none". init
 * rebuilds the list and counts, per BuildingFilter, the records loaded with a positive amount.
 * Every lookup goes through getDraft, which returns the sentinel for an unknown id. The add,
 * update and use methods compare the id against "none" to tell a missing record from a real one.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class BuildingDrafts : MonoBehaviour {
    // 複数カテゴリを集計するように
    private const int BuildingFilterMax_ = 7;
    
    public class BuildingDraft {
        public string id;
        public int amount;
        public int buildCount;  // 建設した回数。１つの施設を何個も建てた場合の判断に使う。まだ一つも所持してない施設は所持数が０になるので置き場所がない。
    };
    
    private List<BuildingDraft> list_;
    /// <summary>
    /// Shared record returned for unknown ids; callers recognise it only by id "none", so no real
    /// record can use that id.
    /// </summary>
    private BuildingDraft errorDraft;
    
    private DraftTableAccessor draftTable_;
    private PoliticMap map_;
    
    /// <summary>
    /// Per-filter count of records loaded with amount &gt; 0. Only init fills it, so later
    /// addAmount, updateAmount, useDraft and addDraft calls leave getFilterCount unchanged.
    /// </summary>
    private int[] buildingFilterCountTable_ = new int[BuildingFilterMax_];
    
    private void Awake() {
        list_ = new List<BuildingDraft>();
        errorDraft = new BuildingDraft();
        errorDraft.id = "none";
        errorDraft.amount = 0;
        errorDraft.buildCount = 0;
        
        draftTable_ = Singleton<DraftTableAccessor>.Instance;
        map_ = PoliticMap.Instance;
    }
    
    /// <summary>
    /// Rebuilds the list and the filter counts from scratch; a null table leaves both empty.
    /// Depends on Awake having created list_.
    /// </summary>
    public void init(Hashtable drafts) {
        list_.Clear();
        
        for (int i=0; i < BuildingFilterMax_; i++) {
            buildingFilterCountTable_[i] = 0;
        }
        
        if (drafts == null) return;
        
        foreach (DictionaryEntry entry in drafts) {
            string itemId = (string)entry.Key;
            Hashtable hash = entry.Value as Hashtable;
            createBuildingDraft(itemId, hash);
        }
     }
    
    private void createBuildingDraft(string draftId, Hashtable hash) {
        BuildingDraft draft = new BuildingDraft();
        
        if ( hash == null ) {
            Debug.Log("error!");
        }
        
        HashAccessor accessor = new HashAccessor(hash);
        draft.id = draftId;
        draft.amount = accessor.getInt("amount");
        draft.buildCount = accessor.getInt("buildCount");
        
        if (draft.amount > 0) {
            BuildingFilter filterType = draftTable_.getFilterType(draftId);
        
            // カウントは所持数のあるものだけ
            buildingFilterCountTable_[(int)filterType]++;
        }
        
        list_.Add(draft);
    }
    
    /// <summary>
    /// Linear search returning the first matching id, so when ids repeat, later entries are never
    /// returned.
    /// </summary>
    public BuildingDraft getDraft(string draftId) {
        for (int i=0; i<list_.Count; i++) {
            BuildingDraft draft = list_[i];
            if (draft.id == draftId)
                return draft;
        }
        
        return errorDraft;
    }
    
    /// <summary>
    /// Returns the new total for a known id. For an unknown id it returns the sentinel's amount, 0,
    /// and changes nothing.
    /// </summary>
    public int addAmount(string draftId, int amount) {
        BuildingDraft draft = getDraft(draftId);
        if (draft.id != "none") {
            draft.amount += amount;
        }
        return draft.amount;
    }
    
    /// <summary>
    /// Returns -1 for an unknown id, otherwise the amount just stored.
    /// </summary>
    public int updateAmount(string draftId, int amount) {
        BuildingDraft draft = getDraft(draftId);
        if (draft.id == "none") 
            return -1;
        
        draft.amount = amount;
        
        return draft.amount;
    }
    
    /// <summary>
    /// Returns the amount left after taking one, e.g. 2 → 1. Returns -1 for an unknown id or an
    /// amount already at 0, which stays unchanged.
    /// </summary>
    public int useDraft(string draftId) {
        int amount = -1;
        BuildingDraft draft = getDraft(draftId);
        if (draft.id != "none" && draft.amount > 0) {
            draft.amount -= 1;
            amount = draft.amount;
        }
        return amount;
    }
    
    /// <summary>
    /// Appends a zero-amount record keyed by the item's parameter id, without checking whether that
    /// id is already listed.
    /// </summary>
    public BuildingDraft addDraft(string itemId) {
        ItemsTableAccessor itemAccessor = Singleton<ItemsTableAccessor>.Instance;
        
        string buildingId = itemAccessor.getParameterId(itemId);
        
        BuildingDraft draft = new BuildingDraft();
        draft.id = buildingId;
        draft.amount = 0;
        draft.buildCount = 0;
        
        list_.Add(draft);
        
        return draft;
    }
    
    public int getFilterCount(BuildingFilter filter) {
        return buildingFilterCountTable_[(int)filter];
    }
}
