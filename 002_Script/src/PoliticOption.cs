/*
 * Keeps the map grid's on/off choice in PlayerPrefs: Start toggles the grid once if a nonzero
 * state was saved, and GridOnOff plays a sound, flips the grid and saves.
 */
using UnityEngine;

public class PoliticOption : MonoBehaviour
{

	public const string isZoom = "isZoom";
	public const string isGrid = "isGrid";
	public PoliticMap map_;

	private PoliticMapCamera camera_ = null;
	private int gridState_ = 0;
	SoundPlayer soundPlayer_;
	//ページを開いたとき、グリッドの状態を保持していたとしたら表示を切り替える
	void Awake()
	{
		camera_ = map_.mapCamera_;
	}
	void Start()
	{
		bool isGrid = true;
		gridState_ = PlayerPrefs.GetInt(PoliticOption.isGrid, 0);
		if (gridState_ != 0)
			map_.Fields.IsActive ^= isGrid;
		soundPlayer_ = ServiceLocator<SoundPlayer>.Instance;
	}

    public void Zoom()
    {
    }

	public void GridOnOff()
	{
		bool isGrid = true;
		soundPlayer_.sePlay("se005");
		map_.Fields.IsActive ^= isGrid;
		// Kept as 0 or 1 so the saved value flips in step with IsActive.
		gridState_ ^= 1;
		PlayerPrefs.SetInt(PoliticOption.isGrid, gridState_);
		PlayerPrefs.Save();
	}
}
