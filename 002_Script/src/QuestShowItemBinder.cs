/*
 * Fills numbered child slots with the icons of the items shown for the current quest area. setup
 * reads the item ids for the cached progress parameter and maps each id to its position, which is
 * also the name of its slot child. It then instantiates an icon in every slot and starts loading
 * each sprite, dimming items whose open flag is false. Opened items leave collections_ as they
 * load, so the remaining entries are the unopened items that open() can later remove.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestShowItemBinder : MonoBehaviour 
{
	/// <summary>
	/// Maps an item id to its slot index. After setup, only unopened items remain.
	/// </summary>
	private Dictionary<string, int> collections_ = new Dictionary<string, int>();
	private List<GameObject> itemObjects_ = new List<GameObject>();

	private static readonly string itemNodeNmae_g = "item";
	private static readonly string nameNodeNmae_g = "name";

	public void setup()
	{
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;

		QuestAreaTableAccessor accessor = Singleton<QuestAreaTableAccessor>.Instance;
		ArrayList items = accessor.getShowItems( (QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_, param.areaId_);

		bool[] flags = cache.getAreaItemOpenFlag();

		int index = 0;
		foreach (string id in items)
		{
			// Dictionary.Add throws if the same id appears twice in the list.
			collections_.Add(id, index++);
		}

		index = 0;
		
		for (; index < collections_.Count; ++index)
		{
			add((string)items[index]);
		}

		int itemCount = collections_.Count;

		// flags is read by item position, so it needs at least as many entries as there are items.
		for (index = 0; index < itemCount; ++index)
		{
			load((string)items[index], flags[index], () => { });
		}
	}
	
	public List<GameObject> ItemNodes
	{
		get { return itemObjects_; }			
	}

	/// <summary>
	/// アイテムをアドする
	/// </summary>
	/// <param name="id"></param>
	public void add(string id)
	{
		if (!collections_.ContainsKey(id))
		{
			return;
		}

		int index = collections_[id];
		
		// Slots are children named by their index, such as "0" or "1". If a slot is missing, that
		// item is skipped.
		Transform slot = base.transform.FindChild(index.ToString());
		
		if (null == slot)
		{
			return;
		}
		
		GameObject icon = Instantiate(SceneResources.load<GameObject>("itemIcon")) as GameObject;
		
		icon.transform.parent = slot;
		icon.transform.localPosition = Vector3.zero;

		SimpleSprite sprite = icon.gameObject.GetComponentInChildren<SimpleSprite>();
		// The icon renders with the same camera as this object's PackedSprite.
		sprite.RenderCamera = GetComponent<PackedSprite>().RenderCamera;

		SpriteText text = slot.gameObject.GetComponentInChildren<SpriteText>();
		text.Text = string.Empty;
	}
	
	static AsyncLoadSprite.Callback bfo;

	/// <summary>
	/// Returns null if the id is unknown or its slot is missing. Closed items are tinted dark grey
	/// at 0.35.
	/// </summary>
	public AsyncLoadSprite load(string id, bool isOpen, AsyncLoadSprite.Callback callback )
	{
		if (!collections_.ContainsKey(id))
		{
			return null;
		}
		
		int index = collections_[id];
		
		Transform slot = base.transform.FindChild(index.ToString());
		
		if (null == slot)
		{
			return null;
		}
		
		AsyncLoadSprite sprite = slot.gameObject.GetComponentInChildren<AsyncLoadSprite>();
		if (!isOpen)
		{
			sprite.MainColor = new Color(0.35f, 0.35f, 0.35f, 1.0f);
		}
		
		SpriteText text = slot.gameObject.GetComponentInChildren<SpriteText>();
		// loadImm starts the icon load, and its returned name is overwritten at once, so the label
		// ends empty.
		text.Text = loadImm( id, ref sprite, callback );
		text.Text = string.Empty;
		
		if (isOpen)
		{
			collections_.Remove(id);
		}
		// Every loaded sprite is collected, whether it is open or not.
		itemObjects_.Add(sprite.gameObject);

		return sprite;
	}

	/// <summary>
	/// Removes the id and reports breakLine as true only when this removal emptied collections_.
	/// For example, a count going from 1 to 0 gives true, and an unknown id gives (null, false).
	/// </summary>
	public KeyValuePair<AsyncLoadSprite, bool> open(string id)
	{
		if (!collections_.ContainsKey(id))
		{
			return new KeyValuePair<AsyncLoadSprite, bool>(null, false);
		}
		
		int index = collections_[id];
		
		Transform slot = base.transform.FindChild(index.ToString());
		
		if (null == slot)
		{
			return new KeyValuePair<AsyncLoadSprite, bool>(null, false);
		}
		
		AsyncLoadSprite sprite = slot.gameObject.GetComponentInChildren<AsyncLoadSprite>();

		int count = collections_.Count;
		collections_.Remove(id);
		
		bool breakLine = ((0 == collections_.Count) && (0 < count));
		
		return new KeyValuePair<AsyncLoadSprite, bool>(sprite, breakLine);
	}
	/// <summary>
	/// Resolves the icon name to a unity3d URL, starts the async sprite load with the asset name
	/// taken from that path, and returns the item's display name.
	/// </summary>
	public static string loadImm(string id, ref AsyncLoadSprite sprite, AsyncLoadSprite.Callback callback )
	{
		ItemsTableAccessor accessor = Singleton<ItemsTableAccessor>.Instance;
		string iconName = accessor.getIconName( id );
		string imagePath = AssetPathConverter.convertUnity3dUrl(iconName);

		sprite.load( imagePath, AsyncLoadSprite.getAssetName(imagePath,1), callback );

		return accessor.getName( id );
	}
}
