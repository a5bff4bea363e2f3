/*
 * Shows a detail window for a shop item that bundles several items. setup reads the ShopItemObject
 * and an Exec flag from the window parameter hash and hides every frame. disp then fills one frame
 * per item id with a name, a description and an asynchronously loaded icon. Exec decides which of
 * the buy and credit buttons stays visible. The close paths set result_.id and then start the
 * close coroutine.
 */
using UnityEngine;
using System;
using System.Collections;

public class ShopItemSetSupportDetailWIndow : WindowBase {
	public const int itemMax_g = 999;
	public GameObject[] frame_g;
	public SpriteText[]	desc_g;
	public SpriteText[]	name_g;
	public AsyncLoadSprite[] itemIcon_g;
	public UIButton	buyButton_g;
	public UIButton	creditButton_g;

	public GameObject	resourcePrefab_;
	
	private Hashtable	argvHash_;
	private ShopItemObject	itemObj_;
	private bool isExec_;
	
	public override bool	setup(WindowController.WindowParameter winParam)
	{
		argvHash_ = winParam.hash;
		resourcePrefab_ = SceneResources.load<GameObject>("ShopItemResource");
		itemObj_ = (ShopItemObject)argvHash_["ItemObj"];
		// A missing "Exec" entry makes this bool cast throw.
		isExec_ = (bool)argvHash_["Exec"];
		SetupSp();

		// Frames are hidden first so disp re-enables only as many as there are item ids.
		for (int i = 0; i < frame_g.Length; i++) {
			frame_g[i].SetActiveRecursively(false);
		}

		disp();
		
		return true;
	}
	
	//////////////////////////////////////////////////////////////
	/// <summary>
	/// 下部のボタンなどの設定を行います。
	/// </summary>
	//////////////////////////////////////////////////////////////
	private void SetupSp()
	{
		GameObject backButton = GlobalButton.CreateBackButton(this.gameObject.transform, this, "onClose");
		
		UIButton button = GlobalButton.GetButton(backButton);
		Configs config = ServiceLocator<Configs>.Instance;
		// The back button's height depends on the layout: 172 for the Low layout, 197 otherwise.
		if (config.Layout == Configs.LayoutType.Low) {
			button.transform.localPosition = new Vector3(396f, 172f, -1f);
		}
		else {
			button.transform.localPosition = new Vector3(396f, 197f, -1f);
		}
	}

	private void disp()
	{
		ItemsTableAccessor itemsTable = Singleton<ItemsTableAccessor>.Instance;
		// j runs over the item ids, so frame_g, name_g, desc_g and itemIcon_g each need at least
		// ItemIds.Count entries.
		for (int i = itemObj_.ItemIds.Count, j = 0; j < i; j++) {
			frame_g[j].SetActiveRecursively(true);
			name_g[j].Text = itemsTable.getName(itemObj_.ItemIds[j].ToString());
			desc_g[j].Text = itemsTable.getDesc(itemObj_.ItemIds[j].ToString());
			loadIcon(j, itemObj_.ItemIds[j].ToString());
		}

		// Exactly one button is hidden: buy when Exec is false, credit when it is true.
		if (isExec_ == false) {
			buyButton_g.gameObject.SetActiveRecursively(false);

		} else {
			creditButton_g.gameObject.SetActiveRecursively(false);
		}
	}

	private void onClose()
	{
		result_.id = WindowController.WindowResultId.close;
		Close();
	}

	void	Close()
	{
		StartCoroutine("close", 0f);
	}
	
	//アイコン読み込み
	void loadIcon(int i, string itemId)
	{
		string iconName = Singleton<ItemsTableAccessor>.Instance.getIconName(itemId);
		if (iconName == null) {
			Debug.LogError("error: icon name not found " + itemId);
			return;
		}
		itemIcon_g[i].load(AssetPathConverter.convertUnity3dUrl(iconName));
	}

	private void onBuyButtonClicked()
	{
		result_.id = WindowController.WindowResultId.buy;
		Close();
	}

	private void onCreditButtonClicked()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		// Whatever the charge dialog returns, its callback closes this window with the close
		// result.
		ServiceLocator<WindowController>.Instance.create(CreditChargeDialog.prefabName_g, CreditChargeDialog.prefabName_g, null, true, false, false, delegate(WindowController.WindowResult result) {
			//クレジットチャージダイアログ終了
			//ダイアログ表示前の前回の状態に戻す
			onClose();
		});
	}

}
