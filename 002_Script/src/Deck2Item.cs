/*
 * Lays out and shows an item-use screen: a character bust, a name plate, two mask buttons and an
 * item view. Start moves the three offset anchors 4096 units left so the screen begins hidden, and
 * registers a layout callback with useItem_ that positions the bust, the name and the result
 * effect once an item view is shown. Open moves the anchors back on screen and places the item
 * view at the right-centre anchor. Close moves the anchors off screen again and hides the sprites
 * and masks. Calls must alternate Open and Close after Start, or the anchors drift by 4096 each
 * time.
 */
using UnityEngine;

public class Deck2Item : MonoBehaviour
{
	/// <summary>
	/// Horizontal distance used to push anchors off screen and bring them back; Start and Close
	/// subtract it and Open adds it.
	/// </summary>
	private const float ScreenOut_ = 4096;

	public GameObject offsetCC_g;			// [センタ上*]の位置
	public GameObject offsetLB_g;			// [左下]の位置
	public GameObject offsetRC_g;			// [右中]の位置

	public GameObject characterBustPos_;	// キャラバストの位置
	public GameObject characterNamePos_;	// キャラ名の位置

	public SimpleSprite characterBustSprite_;	// キャラバスト
	public SimpleSprite characterNameSprite_;	// キャラ名

	public UIButton maskObj_;		// 表示前状態時のマスクボタン
	public UIButton maskObj2_;		// テキスト表示時のマスクボタン

	public DeckUseItem useItem_;	// 使用アイテム
	public DeckUseItem_ItemView itemView_;		// アイテムビュー

	// Use this for initialization
	void Start ()
	{
		transform.localPosition = Vector3.forward * -2.0f;

		// 各基本オフセットの設定
		Vector3 pos = offsetCC_g.transform.localPosition;
		// Start leaves the screen in its closed state, so the first call expected afterwards is
		// Open.
		pos.x -= ScreenOut_;
		offsetCC_g.transform.localPosition = pos;

		pos = offsetLB_g.transform.localPosition;
		pos.x -= ScreenOut_;
		offsetLB_g.transform.localPosition = pos;

		pos = offsetRC_g.transform.localPosition;
		pos.x -= ScreenOut_;
		offsetRC_g.transform.localPosition = pos;

		// キャラ画像配置
		characterBustSprite_.transform.parent = characterBustPos_.transform;
		characterBustSprite_.transform.localPosition = Vector3.zero;
		characterNameSprite_.transform.parent = characterNamePos_.transform;
		characterNameSprite_.transform.localPosition = Vector3.zero;

		// マスクの設定
		maskObj_.Setup(Screen.width * 2, Screen.height * 2);
		maskObj_.gameObject.active = false;
		maskObj2_.gameObject.active = false;

		// アイテムビューのコールバック設定
		useItem_.setCallback(delegate()
		{
			// 下絵のサイズ合わせ
			bool close_ = true;
			// A bust 1024 or more tall takes the second layout, where the name sits at the lower
			// left instead of under the bust.
			if (characterBustSprite_.height >= 1024)
			{
				close_ = false;
			}

			// Sc上のアイテム領域の計算
			Vector3 viewPos = itemView_.transform.position;
			// Midpoint between the screen's horizontal centre and a point 1.5 type widths left of
			// the item view; e.g. ScreenWidth 960, view x 200, Width 100 gives (480 + (200 - 150))
			// / 2 = 265.
			float area = (ServiceLocator<Configs>.Instance.ScreenWidth/2 + (viewPos.x - (itemView_.typeObj_ as DeckUseItem_typeSelect).Width*1.5f))/2;

			// ビューサイズ
			if (close_)
			{
				pos = characterBustPos_.transform.localPosition;
				pos.x = area;
				// Stacks the bust above the name with a 20-unit gap and centres on a 480-high
				// base; e.g. name 40, bust 512, ScreenHeight 640: 40 + 256 + 20 + 80 = 396.
				pos.y = characterNameSprite_.height + characterBustSprite_.height/2 + 20 + ((ServiceLocator<Configs>.Instance.ScreenHeight - 480.0f) / 2.0f);
				pos.z = -0.1f;
				characterBustPos_.transform.localPosition = pos;
			}
			else
			{
				pos = characterBustPos_.transform.localPosition;
				pos.x = area;

				// E.g. bust 1024, name 40: a 1200-high screen passes (1200 > 984) and gives 1200 +
				// 40 - 512 = 728, while a 640-high screen gives 640/2 + 100 = 420, kept because it
				// does not exceed 512.
				if (ServiceLocator<Configs>.Instance.ScreenHeight > characterBustSprite_.height - characterNameSprite_.height)
				{
					pos.y = ServiceLocator<Configs>.Instance.ScreenHeight + characterNameSprite_.height - characterBustSprite_.height/2;
				}
				else
				{
					pos.y = ServiceLocator<Configs>.Instance.ScreenHeight/2 + 100;
					if (pos.y > characterBustSprite_.height/2)
					{
						pos.y = characterBustSprite_.height/2;
					}
				}
				pos.z = -0.1f;
				characterBustPos_.transform.localPosition = pos;
			}

			// アイテムビューの効果座標をバストと合わせる
			Vector3 offset = characterBustPos_.transform.position - gameObject.transform.position;
			DeckUseItem_result resultView = itemView_.resultObj_.GetComponent<DeckUseItem_result>();
			pos = resultView.effectBase_.localPosition;
			pos.x = offset.x;
			resultView.effectBase_.localPosition = pos;

			// キャラ名の表示
			pos = characterNamePos_.transform.localPosition;
			if (close_)
			{
				pos.x = area;
				pos.y = characterNameSprite_.height/2 + ((ServiceLocator<Configs>.Instance.ScreenHeight - 480.0f) / 2.0f);
			}
			else
			{
				// Half the name width puts the name's left edge at x = 0.
				pos.x = characterNameSprite_.width/2;
				pos.y = 20;
			}
			// A smaller z than the bust's -0.1 keeps the name drawn in front of the bust.
			pos.z = -0.2f;
			characterNamePos_.transform.localPosition = pos;
		});
	}

	// Update is called once per frame
	void Update ()
	{
	}

	// 開く
	public void Open()
	{
		// 各基本オフセットの設定
		Vector3 pos = offsetCC_g.transform.localPosition;
		pos.x += ScreenOut_;
		offsetCC_g.transform.localPosition = pos;

		pos = offsetLB_g.transform.localPosition;
		pos.x += ScreenOut_;
		offsetLB_g.transform.localPosition = pos;

		pos = offsetRC_g.transform.localPosition;
		pos.x += ScreenOut_;
		offsetRC_g.transform.localPosition = pos;

		// タイプ情報(スプライトを除く)を画面端にかかるように補正を加える
		float w = (itemView_.typeObj_ as DeckUseItem_typeSelect).Width;
		float h = (itemView_.typeObj_ as DeckUseItem_typeSelect).Height;
		
		// The anchors must already be back on screen here, which is why the offset loop runs
		// first.
		itemView_.transform.position = offsetRC_g.transform.position;																		// 右中切りで縦中央に布置し、
		// E.g. type Width 100 and Height 60 move the view 250 left, 60 down and 0.2 back from the
		// right-centre anchor.
		itemView_.transform.localPosition += (Vector3.zero
											+ Vector3.down * h		// 縦中央合わせ
											+ Vector3.left * (w*1.5f+100)	// アイテム効果サイズ考慮
											+ Vector3.back * 0.2f	// 表示優先度
											);

		// テキストサイズ表示時のSprite位置の調整
		maskObj2_.gameObject.active = true;
		pos = maskObj2_.transform.position;
		pos.x = itemView_.transform.position.x;
		// Keeps the text mask 124 units above the item view wherever Open placed it.
		pos.y = itemView_.transform.position.y + 124;
		maskObj2_.transform.position = pos;
	}

	// 閉じる
	public void Close()
	{
		// 各基本オフセットの設定
		Vector3 pos = offsetCC_g.transform.localPosition;
		pos.x -= ScreenOut_;
		offsetCC_g.transform.localPosition = pos;

		pos = offsetLB_g.transform.localPosition;
		pos.x -= ScreenOut_;
		offsetLB_g.transform.localPosition = pos;

		pos = offsetRC_g.transform.localPosition;
		pos.x -= ScreenOut_;
		offsetRC_g.transform.localPosition = pos;

		// Undoes Open's placement so the next Open starts from the local origin.
		itemView_.transform.localPosition = Vector3.zero;
		itemView_.toPrevMode();

		// キャラバスト
		characterBustSprite_.gameObject.active = false;

		// キャラ名
		characterNameSprite_.gameObject.active = false;

		// マスク
		this.maskObj_.gameObject.active = false;
		this.maskObj2_.gameObject.active = false;
	}

	// マスク表示
	public void MaskOn()
	{
		this.maskObj_.gameObject.active = true;
		Vector3 pos = this.maskObj_.gameObject.transform.localPosition;
		// MaskOn and MaskOff only change depth; MaskOff leaves the mask object active.
		pos.z = -5;
		this.maskObj_.gameObject.transform.localPosition = pos;
	}

	// マスク表示OFF
	public void MaskOff()
	{
		Vector3 pos = this.maskObj_.gameObject.transform.localPosition;
		pos.z = 1;
		this.maskObj_.gameObject.transform.localPosition = pos;
	}
}
