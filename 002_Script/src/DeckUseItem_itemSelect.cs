/*
 * Shows the item list for one item category and lets the player pick a potion from it. setUp
 * chooses the potion id list for the type, hides the five pooled click entries, then starts
 * createItemTexture. That coroutine renders each type's items once into a texture, reusing the
 * cached texture on later calls, and then calls setMouseHit. setMouseHit places the pooled entries
 * over the drawn items and binds their amounts and click handlers. Snapshots are kept in
 * snapshotData_ so OnDestroy can release them.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;



public class DeckUseItem_itemSelect : DeckUseItem_itemViewMode
{
	const float width = 146.0f;
	const float height = 116.0f;
	/// <summary>
	/// Size of the pool of clickable entries built in Awake; every list below has at most this many
	/// ids, because setMouseHit indexes the pool by list position.
	/// </summary>
	const int maxItemKind_g = 5;
	
	public float Width {
		get{
			return width;
		}
	}
	public float Height {
		get {
			return height;
		}
	}
	
	/// <summary>
	/// Order matters: the id at index i is drawn at slot i and bound to ConflateItemItem.ItemType i
	/// + 1 in setMouseHit.
	/// </summary>
	public static readonly string[] atkItems_g = new string[]{
		"potion0000401",
		"potion0000402",
		"potion0000403",
		"potion0000404",
		"potion0000405",
	};
	
	public static readonly string[] defItems_g = new string[]{
		"potion0000406",
		"potion0000407",
		"potion0000408",
		"potion0000409",
		"potion0000410",
	};
	
	public static readonly string[] intItems_g = new string[]{
		"potion0000411",
		"potion0000412",
		"potion0000413",
		"potion0000414",
		"potion0000415",
	};
	
	static readonly string[] allItems_g = new string[]{
		"potion0000416",
		"potion0000417",
		"potion0000418",
		"potion0000419",
		"potion0000420",
	};
	
	static readonly string[] skillItems_g = new string[]{
		"potion0000701",
	};
	
	DeckUseItem_ItemView itemView_;
	PotionTableAccessor potionTable_;
	List<ConflateItemItem> itemListObj_;
	GameObject frameObj_;
	
	/// <summary>
	/// textureData_ caches one rendered texture per category; snapshotData_ holds the snapshot that
	/// produced it, keyed by the category cast to int.
	/// </summary>
	Dictionary<ConflateItemType.ItemType, Texture> textureData_;
	Dictionary<int, RenderingSnapshot> snapshotData_;
	
	public SimpleSprite sprite_;
	
	/// <summary>
	/// Builds five hidden click entries under this object, all sharing the child "frame" object, so
	/// later category switches only move and re-enable them.
	/// </summary>
	void Awake(){
		itemView_ = transform.parent.GetComponent<DeckUseItem_ItemView>();
		potionTable_ = Singleton<PotionTableAccessor>.Instance;
		itemListObj_ = new List<ConflateItemItem>();
		textureData_ = new Dictionary<ConflateItemType.ItemType, Texture>();
		snapshotData_ = new Dictionary<int, RenderingSnapshot>();
		
		frameObj_ = transform.FindChild ("frame").gameObject;
		
		GameObject resource = SceneResources.load<GameObject>("conflateItemItem2");
		for(int i = 0; i < maxItemKind_g; i++){
			ConflateItemItem item = ((GameObject)Instantiate(resource)).GetComponent<ConflateItemItem>();
			item.transform.parent = transform;
			item.transform.localPosition = Vector3.zero;
			item.gameObject.SetActiveRecursively(false);
			
			item.frameObj_ = frameObj_;
			itemListObj_.Add(item);
		}
	}
	
	// item種類を設定
	public void setUp(ConflateItemType.ItemType itemType){
		// アイテムのIDリストを取得
		string[] potionId;
		// スキル統合可能かチェック
		bool bCanSkillEvolved = true;
		// Any type not listed here (default) returns before anything is hidden, leaving the
		// current display as it is.
		switch (itemType) {
		case ConflateItemType.ItemType.ATK:
			potionId = atkItems_g;
			break;
		case ConflateItemType.ItemType.DEF:
			potionId = defItems_g;
			break;
		case ConflateItemType.ItemType.INT:
			potionId = intItems_g;
			break;
		case ConflateItemType.ItemType.ALL:
			potionId = allItems_g;
			break;
		case ConflateItemType.ItemType.SKILL:
			potionId = skillItems_g;
			
			SkillTableAccessor skillTable = Singleton<SkillTableAccessor>.Instance;
			Skill[] skillData = itemView_.Status.Skill;
			// ボタン情報のbool値を設定
			bool[] isEnableButtons = new bool[]{
				false,
				false,
				false
			};
			
			// A skill slot's button is enabled only if the skill is in the table, has been learned
			// (learning_ not above the status Grade), and either has a change skill other than
			// "none" or is still below its change level.
			for(int i = 0; i < skillData.Length; i++){
				if(!skillTable.ContainsKey(skillData[i].id_)){
					isEnableButtons[i] = false;
				}else if(skillData[i].learning_ > itemView_.Status.Grade){
					isEnableButtons[i] = false;
				}else if(skillTable.getChangeSkill(skillData[i].id_) != "none"){
					bCanSkillEvolved = false;
					isEnableButtons[i] = true;
				}else if(skillData[i].level_ < skillTable.getChangeSkillLevel(skillData[i].id_)){
					bCanSkillEvolved = false;
					isEnableButtons[i] = true;
				}
			}
			
			// The flags are handed to the skill selector before it is made visible.
			itemView_.skillSelectingObj_.EnableButton = isEnableButtons;
			
			itemView_.skillVisible();
			break;
		default:
			return;
		}
		
		// itemの一次保存配列から渡されたtypeで使うitemの配置を行い、表示
		for(int i = 0; i < itemListObj_.Count; i++){
			// Hides every entry first, so entries from the previous category are not clickable
			// while the new texture is being built.
			itemListObj_[i].gameObject.SetActiveRecursively(false);
		}
		
		StartCoroutine(createItemTexture(itemType, potionId));
	}
	
	IEnumerator createItemTexture(ConflateItemType.ItemType type, string[] potionId){
		// Cache hit: show the stored texture and place the hit entries at once, without loading or
		// rendering.
		if(textureData_.ContainsKey(type)){
			sprite_.renderer.material.mainTexture = textureData_[type];
			setMouseHit(potionId);
			yield break;
		}
		
		// 一時的に非表示
		sprite_.renderer.enabled = false;
		
		float width_ = width;
		
		GameObject itemPrefab = SceneResources.load<GameObject>("conflateItemRenderedItem2");
		GameObject root = new GameObject();
		// The temporary root is parked far along z while the item prefabs load, and is moved to
		// the origin only right before the snapshot.
		root.transform.position = Vector3.forward * 10000.0f;
		int endCount_ = 0;
		// Five items use two rows: x = -146, 0, 146 at y = 58, then x = -73, 73 at y = -58. Any
		// other count goes in one centred row.
		if(potionId.Length == 5){
			for(int i = 0; i < potionId.Length; i++){
				GameObject item = (GameObject)Instantiate(itemPrefab);
				item.transform.parent = root.transform;
				Vector3 pos = Vector3.zero;
				switch(i % 5){
				case 0:
					pos.x = -(width_ * 1.0f);
					pos.y = 58.0f;
					break;
				case 1:
					pos.x = 0.0f;
					pos.y = 58.0f;
					break;
				case 2:
					pos.x = width_;
					pos.y = 58.0f;
					break;
				case 3:
					pos.x = -(width_ * 0.5f);
					pos.y = -58.0f;
					break;
				case 4:
					pos.x = width_ * 0.5f;
					pos.y = -58.0f;
					break;
				}
				
				item.transform.localPosition = pos;
				// Each item's load callback increments endCount_, which the wait loop below
				// compares with the number of ids.
				item.GetComponent<ConflateItem_Rendered>().setUp(potionTable_.getName(potionId[i]), potionTable_.getItemId(potionId[i]), new AsyncLoadSprite.Callback(()=>{++endCount_;}));
			}
		}else{
			// Centres the row: with 3 items tmp = 1 gives x = -146, 0, 146; with the single skill
			// item tmp = 0 gives x = 0.
			float tmp = (potionId.Length - 1) * 0.5f;
			for(int i = 0; i < potionId.Length; i++){
				GameObject item = (GameObject)Instantiate(itemPrefab);
				item.transform.parent = root.transform;
				item.transform.localPosition = (Vector3.right * width_) * (i - tmp);
				item.GetComponent<ConflateItem_Rendered>().setUp(potionTable_.getName(potionId[i]), potionTable_.getItemId(potionId[i]), new AsyncLoadSprite.Callback(()=>{++endCount_;}));
			}
		}
		
		// load
		while(endCount_ < potionId.Length){
			// Checks once per frame until every item has reported its load.
			yield return null;
		}
		
		// Local copy of the type used by the render callback.
		ConflateItemType.ItemType renderdType = type;
		
		// Rendering
		root.transform.position = Vector3.zero;
		RenderingSnapshot snapshot = new RenderingSnapshot();
		// Recorded before process runs, so OnDestroy can still release the snapshot if this object
		// goes away before the callback.
		snapshotData_.Add((int)renderdType, snapshot);
		snapshot.process(root, 1024, 256, RenderTextureFormat.ARGB32, delegate(Texture result){
			textureData_.Add(renderdType, result);
			
			// If the sprite has been destroyed, the texture and snapshot are released and removed
			// from both caches, so this type is rendered again next time.
			if(sprite_ == null){
				((RenderTexture)result).Release();
				snapshot.release();
				snapshotData_.Remove((int)renderdType);
				textureData_.Remove(renderdType);
				
				return;
			}
			
			sprite_.renderer.material.mainTexture = result;
			sprite_.renderer.enabled = true;
			sprite_.transform.localPosition = Vector3.zero;
			setMouseHit(potionId);
		}, 0.0f);
	}
	
	/// <summary>
	/// Uses the same layout and width as createItemTexture, so each click entry sits over the item
	/// drawn from the same list index.
	/// </summary>
	void setMouseHit(string[] potionId){
		// マウスに反応するレイヤーを配置を設定
		// 配置は初期化時のpotionIdと同じ並び順
		if(potionId.Length == 5){
			for(int i = 0; i < potionId.Length; i++){
				Vector3 vec = Vector3.zero;
				switch(i % 5){
				case 0:
					vec.x = -width * 1.0f;
					vec.y = 58.0f;
					break;
				case 1:
					vec.x = 0.0f;
					vec.y = 58.0f;
					break;
				case 2:
					vec.x = width;
					vec.y = 58.0f;
					break;
				case 3:
					vec.x = -width * 0.5f;
					vec.y = -58.0f;
					break;
				case 4:
					vec.x = width * 0.5f;
					vec.y = -58.0f;
					break;
				}
				
				itemListObj_[i].transform.localPosition = vec;
				itemListObj_[i].gameObject.SetActiveRecursively(true);
			}
		}else{
			float tmp = (potionId.Length - 1) * 0.5f;
			for(int i = 0; i < potionId.Length; i++){
				itemListObj_[i].transform.localPosition = (Vector3.right * width) * (i - tmp);
				itemListObj_[i].gameObject.SetActiveRecursively(true);
			}
		}
		
		for(int i = 0; i < potionId.Length; i++){
			int amount;
			// The owned amount is the "amount" field of the potion's entry in the item view's
			// PotionHash, or 0 if the hash is null or has no such entry.
			if(itemView_.PotionHash != null && itemView_.PotionHash.ContainsKey(potionId[i])){
				HashAccessor accessor = new HashAccessor((Hashtable)itemView_.PotionHash[potionId[i]]);
				amount = accessor.getInt("amount");
			}else{
				amount = 0;
			}
			
			// Entry i gets type i + 1, so the first potion maps to type 1; clicking plays "se005"
			// and passes that type to setNumSelect.
			itemListObj_[i].setUp((ConflateItemItem.ItemType)(i + 1), amount, delegate(ConflateItemItem.ItemType type){
				ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
				itemView_.setNumSelect(type);
			});
		}
	}
	
	// typeSelectに戻る
	public void returnSelectType(){
		// Goes back to category selection with a null argument and hides the skill selector.
		itemView_.setTypeSelect(null);
		itemView_.skillInvisible();
	}
	
	public override void toPrevMode(){
		returnSelectType();
	}
	
	/// <summary>
	/// Releases every snapshot created for a category, including ones whose callback never ran.
	/// </summary>
	void OnDestroy(){
		foreach(KeyValuePair<int, RenderingSnapshot> snapshot in snapshotData_){
			if(snapshot.Value != null){
				snapshot.Value.release();
			}
		}
	}
}
