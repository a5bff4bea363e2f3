/*
 * Builds the category selection screen. Awake creates six clickable type entries under sprite_ and
 * six drawn counterparts under a temporary root at the same positions. It then snapshots the root
 * into a 1024x256 texture shown on sprite_. Clicking an entry plays a sound and opens item
 * selection for that type, and back switches the deck scene to Make mode.
 */
using UnityEngine;



public class DeckUseItem_typeSelect : DeckUseItem_itemViewMode
{
	const float width = 146.0f;
	const float height = 116.0f;
	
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
	
	public SimpleSprite sprite_;
	
	DeckUseItem_ItemView itemView_;
	Texture texture_;
	GameObject frameObj_;
	
	RenderingSnapshot renderSnapshot_;

	void Awake ()
	{
		sprite_.renderer.enabled = false;
		itemView_ = transform.parent.GetComponent<DeckUseItem_ItemView>();
		frameObj_ = transform.FindChild ("frame").gameObject;

		GameObject typeResource = SceneResources.load<GameObject> ("conflateItemType2");
		GameObject renderTypeResource = SceneResources.load<GameObject> ("conflateItemRenderType2");

		renderSnapshot_ = null;

		// Rendering一時配置用ROOT
		GameObject root = new GameObject ();

		// Types 1 to 6 go in a 3 x 2 grid: now = i - 1, x = (-1 + now % 3) * 146, y = (0.5 - now /
		// 3) * 116 using integer division; for example, i = 5 gives now 4, x = 0, y = -58.
		for (int i = 1, max = 7; i < max; i++) {
			ConflateItemType item = ((GameObject)Instantiate (typeResource)).GetComponent<ConflateItemType> ();
			item.setUp ((ConflateItemType.ItemType)i, delegate (ConflateItemType.ItemType type) {
				ServiceLocator<SoundPlayer>.Instance.sePlay ("se005");
				itemView_.setItemSelect (type);
			});

			item.transform.parent = sprite_.transform;
			Vector3 pos = Vector3.zero;
			int now = i - 1;
			pos.x = (-1 + now % 3) * width;
			pos.y = (0.5f - now / 3) * height;
			item.transform.localPosition = pos;

			// Every entry shares the child "frame" object, which OnEnable hides.
			item.frameObj_ = frameObj_;

			ConflateItemType_Rendered renderItem = ((GameObject)Instantiate (renderTypeResource)).GetComponent<ConflateItemType_Rendered> ();
			renderItem.setUp ((ConflateItemType.ItemType)i);
			renderItem.transform.parent = root.transform;
			renderItem.transform.localPosition = pos;
		}

		root.transform.position = Vector3.zero;

		// Rendering
		RenderingSnapshot snapshot = new RenderingSnapshot ();

		if (renderSnapshot_ != null) {
			renderSnapshot_.release ();
		}

		renderSnapshot_ = snapshot;

		// If the sprite has been destroyed before the render finishes, the texture and snapshot
		// are released instead of being shown.
		snapshot.process (root, 1024, 256, RenderTextureFormat.ARGB32, delegate (Texture result) {
			if (sprite_ == null) {
				((RenderTexture)result).Release ();
				snapshot.release ();

				return;
			}

			texture_ = result;
			sprite_.renderer.material.mainTexture = result;
			
			
			sprite_.renderer.enabled = true;
			sprite_.transform.localPosition = Vector3.zero;
		}, 0.0f);
	}
	
	/// <summary>
	/// Hides the shared frame whenever this screen becomes active.
	/// </summary>
	void OnEnable () {
		frameObj_.SetActiveRecursively (false);
	}
	
	// 釦押下
	// 基底クラスDeckUseItem_itemViewMode定義
	public override void toPrevMode(){
		DeckScene scene = FindObjectOfType(typeof(DeckScene)) as DeckScene;
		scene.mode_.changeMode(DeckMode.Mode.Make);
	}
	
	void OnDestroy()
	{
		// Releases the snapshot that made the grid texture.
		if (renderSnapshot_ != null) {
			renderSnapshot_.release ();
		}
	}
}
