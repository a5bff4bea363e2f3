/*
 * Fills one result cell with either an item prize or a character, switching the cell's sprite
 * animation, loading the picture asynchronously and setting the name text. Item cells hide the
 * skill and type-mark objects; character cells show them and fill in one label per skill. The
 * table accessors are cached on the first setPrize call.
 */
using UnityEngine;

public class OnikujiResultPrizeObj : MonoBehaviour {

	public GameObject iconObj_;
	public SpriteText name_;
	public GameObject skills_;
	public GameObject typeMark_;
	public Color rareColor_;

	ItemsTableAccessor itemTable_;
	MessageTableAccessor msgTable_;

	bool isInit_ = false;
	/// <summary>
	/// Called lazily from either setPrize overload, so the tables are fetched only once per cell.
	/// </summary>
	void init()
	{
		isInit_ = true;
		itemTable_ = Singleton<ItemsTableAccessor>.Instance;
		msgTable_ = Singleton<MessageTableAccessor>.Instance;
	}

	static readonly string itemPostPone_g = "_01";
	static readonly Vector3 itemIconPos = new Vector3(50f, -61f, -1f);		// アイコン
	static readonly Vector3 charIconPos = new Vector3(76f, -76f, -1f);		// プロフィール画像
	static readonly Rect defaultUvs = new Rect(0f, 0f, 1f, 1f);

	public void setPrize(onikujiWork.PrizeData prize)
	{
		if(!isInit_) init();
		{
			// アイテム
			PackedSprite sprite = GetComponent<PackedSprite>();
			sprite.PlayAnim("item");
			string itemId = prize.id;
			string iconName = itemTable_.getIconName(itemId);
			string texName = iconName + itemPostPone_g;

			// The texture loads asynchronously; the icon's position and full UVs are applied only
			// when the load completes.
			iconObj_.AddComponent<AsyncLoadSprite>().load(
				AssetPathConverter.convertUnity3dUrl(iconName),
				texName,  () => {
					iconObj_.transform.localPosition = itemIconPos;
					iconObj_.GetComponent<SimpleSprite>().SetUVs(defaultUvs);
				}
			);

			skills_.SetActiveRecursively(false);
			typeMark_.SetActiveRecursively(false);
			// Shows the item name, the cross mark text from the message table and the amount.
			name_.Text = itemTable_.getName(itemId) + msgTable_.getMessage("SYSTEM_MSG_CROSS") + prize.amount;
		}
	}
	public void setPrize(onikujiWork.CharaData character)
	{
		if(!isInit_) init();
		// ガチャキャラ
		{
			PackedSprite sprite = GetComponent<PackedSprite>();
			sprite.PlayAnim("char");

			CharacterTableAccessor charTable = Singleton<CharacterTableAccessor>.Instance;
			SkillTableAccessor skillTable = Singleton<SkillTableAccessor>.Instance;
			string assetName = charTable.getAssetName(character.baseId, 1);
			string profileTexName = charTable.getImageName(character.baseId, 1, "_1_01");

			// プロフィール所得
			iconObj_.AddComponent<AsyncLoadSprite>().load(assetName, profileTexName, () => {
				iconObj_.transform.localPosition = charIconPos;
				iconObj_.GetComponent<SimpleSprite>().SetUVs(defaultUvs);
			});

			name_.Text = charTable.getName(character.baseId);

			typeMark_.SetActiveRecursively(true);
			// Turning skills_ on recursively also brings back labels hidden by an earlier call, so
			// a reused cell starts with all labels visible.
			skills_.SetActiveRecursively(true);
			typeMark_.GetComponent<PackedSprite>().PlayAnim(charTable.getAttributeString(character.baseId));

			SpriteText[] skills = skills_.GetComponentsInChildren<SpriteText>();
			for (int i = 0; i< skills.Length; i++)
			{
				// Labels beyond skillcount_ are hidden; for example, 2 skills with 4 labels leaves
				// labels 2 and 3 hidden.
				if(i < character.skillcount_)
				{
					skills[i].Text = msgTable_.getMessage(skillTable.getName(character.skills[i]));
					// Skills with rarity above 1 use rareColor_, and the rest are set back to
					// white.
					if(skillTable.getRarity(character.skills[i]) > 1)
					{
						skills[i].Color = rareColor_;
					}
					else
					{
						skills[i].Color = Color.white;
					}
				}
				else
				{
					skills[i].gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
}
