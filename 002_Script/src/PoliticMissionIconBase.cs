/*
 * Shows one mission entry as a clickable sprite icon in a list under the "MissionIconBase" object,
 * drawn by the "MissionCamera" camera. Awake calls SetupResolution, which writes the
 * layout-dependent window size, icon size and base position shared by every icon, plus this
 * instance's spacing. setupFile must run first: it adds the AsyncLoadSprite and places the icon,
 * and when loading completes it adds the collider that makes OnMouseDown reachable. resetFile then
 * swaps the image on that same sprite. setIndex or setIndexSp place the icon inside the visible
 * window, and CompareTo orders icons by the mission state held in bch.
 */
using System;
using UnityEngine;

/// <summary>
/// 国政ミッションアイコンベース.
/// </summary>
public class PoliticMissionIconBase : MonoBehaviour, IComparable
{
	/// <summary>
	/// 読み込み完了コールバック.
	/// </summary>
    public delegate void Callback();

	/// <summary>
	/// 展開ミッションアイコン数(最大数).
	/// </summary>
	protected const int DisplayMissionMaxLow_g = 2;
	/// <summary>
	/// The Low values apply when Configs reports LayoutType.Low, and the Mid values apply to every
	/// other layout, as chosen in SetupResolution.
	/// </summary>
	protected const int DisplayMissionMaxMid_g = 3;

	/// <summary>
	/// 展開ミッションアイコンサイズ.
	/// </summary>
	public const float IconSizeLow_g = 90.0f;
	public const float IconSizeMid_g = 102.0f;

	/// <summary>
	/// 展開ミッションアイコンオフセット.
	/// </summary>
	public const float IconOffsetLow_g = 92f;
	public const float IconOffsetMid_g = 105f;

	/// <summary>
	/// 展開ミッションアイコン数(最大数).
	/// </summary>
	public static int displayMissionMax_ = DisplayMissionMaxMid_g;

	/// <summary>
	/// 動的に入れ替えるオフセットの値.
	/// 0 or 1.
	/// </summary>
	public static int offsetIndex_ = 0;

    /// <summary>
    /// アイコン選択時の効果音.
    /// </summary>
    public static string seStartScript_ = "se005";

	/// <summary>
	/// 展開ミッションアイコンサイズ.
	/// </summary>
	protected static Vector2 IconSize_ = new Vector2 (64, 64);

	/// <summary>
	/// 展開ミッションアイコンオフセット.
	/// </summary>
	protected float IconOffset_;

	/// <summary>
	/// 展開ミッションアイコン基準座標.
	/// </summary>
	protected static Vector3 basePos_ = Vector3.zero;
	/// <summary>
	/// SetupResolution copies one of these fixed local start points into basePos_; the z of -1 is
	/// the same for both layouts.
	/// </summary>
	private static Vector3 BasePosLow_g = new Vector3 (53, -7, -1);
	private static Vector3 BasePosMid_g = new Vector3 (58, -13, -1);

    /// <summary>
    /// 操作可能フラグ.
    /// </summary>
    public static bool IsEnable = true;

    /// <summary>
    /// 国政操作クラス.
    /// </summary>
    protected PoliticMissionManager manager_;

    /// <summary>
    /// アイコンクラス.
    /// </summary>
    protected AsyncLoadSprite base_;

    /// <summary>
    /// アイコンオブジェクト受付圏画像.
    /// </summary>
    protected GameObject newIcon_;

	/// <summary>
	/// アイコンオブジェクト未受付画像.
	/// </summary>
	protected GameObject clearIcon_;

    /// <summary>
    /// 読み込み準備完了フラグ.
    /// </summary>
    protected bool isReady_;

    /// <summary>
    /// Progress state this icon stands for; CompareTo reads its SortIndex, ClearTime and
    /// AcceptTime, so it must be set before sorting.
    /// </summary>
    protected PoliticMissionProgressStatusBase bch;
    #region ソート

    /// <summary>
    /// Orders icons cleared first, then not yet accepted, then accepted, where a nonzero ClearTime
    /// or AcceptTime marks the state. Within one state, other.SortIndex - this.SortIndex puts the
    /// higher SortIndex first. Example: both accepted, this at 3 and other at 5 gives 2, so this
    /// sorts after other. obj must be a PoliticMissionIconBase, or the cast throws.
    /// </summary>
    public virtual int CompareTo(object obj)
    {
        PoliticMissionIconBase other = (PoliticMissionIconBase)obj;
        int Timenone = (other.bch.SortIndex - bch.SortIndex);

        // Other is cleared: this moves after it only when this is not cleared; two cleared icons
        // keep the SortIndex result.
        if (0 != other.bch.ClearTime)//他の時間が0超えてる(クリア状態)
        {
            //当時間が0である
            if (0 == bch.ClearTime)
                Timenone = 1;
        }
        else if (0 != other.bch.AcceptTime)//他の時間が0超えてる(受付状態)
        {
            
            // Other is accepted but not cleared: a cleared icon or a not-yet-accepted icon goes
            // before it; two accepted icons keep the SortIndex result.
            if (0 != bch.ClearTime)//当時間が0を超えてる(クリア状態)
                Timenone = -1;
            else if (0 == bch.AcceptTime)//当時間が0である（未受付状態）
                Timenone = -1;
        }
        //他が全部0(未受付状態)である
        else
        {
            // Other is neither cleared nor accepted: a cleared icon goes before it and an accepted
            // one goes after it.
            if (0 != bch.ClearTime)
                Timenone = -1;//自分がクリア状態
            else if (0 != bch.AcceptTime)//自分が受付状態
                Timenone = 1;
        }
        return Timenone;
    }


    #endregion

    #region シーケンス

    protected enum Phase
    {
        init = 0,
        main,
        end,
    }
    protected Phase phase_;

    /// <summary>
    /// Every icon's Awake rewrites the shared static layout values. They depend only on the layout
    /// setting, so each call writes the same values.
    /// </summary>
    private void Awake()
    {
        base_ = null;
        newIcon_ = null;
		clearIcon_ = null;
        isReady_ = false;

        SetupResolution();
    }

    /// <summary>
    /// base_ is a component that setupFile added to this same object, so its gameObject is this
    /// icon's own object.
    /// </summary>
    private void OnDestroy()
    {
        if (null != newIcon_)
        {
            Destroy(newIcon_);
            newIcon_ = null;
        }

		if (null != clearIcon_)
		{
			Destroy(clearIcon_);
			clearIcon_ = null;
		}

        if (null != base_)
        {
            Destroy(base_.gameObject);
            base_ = null;
        }
    }

    #endregion

    #region マウス処理

    /// <summary>
    /// Reachable only after setupFile's load has finished, since that is where the BoxCollider is
    /// added. The sound is skipped while IsEnable is false or PoliticOperator.IsOperated is set.
    /// </summary>
    protected virtual void OnMouseDown()
    {
        if (!IsEnable || PoliticOperator.IsOperated)
            return;

        ServiceLocator<SoundPlayer>.Instance.sePlay(seStartScript_);
    }
    #endregion

    #region 表示更新

    /// <summary>
    /// 初期化処理.
    /// </summary>
    /// <param name="fileName">ファイル名.</param>
    /// <param name="callback">初期化コールバック.</param>
    public virtual void setupFile(string fileName, Callback callback)
    {
        // isReady_ stays false until the load completion has run callback, so the flag reads true
        // only after the caller's own setup is done.
        isReady_ = false;
        base_ = gameObject.AddComponent<AsyncLoadSprite>();
        // IconSize_ must already hold the layout size, which SetupResolution in Awake ensures.
        base_.setSize(IconSize_.x, IconSize_.y);

        base_.load(AssetPathConverter.convertUnity3dUrl(fileName),
            fileName,
            () =>
            {
                // 当たり判定有効化
                gameObject.AddComponent<BoxCollider>();
                // Expects a MeshRenderer and a SimpleSprite on this object by the time loading
                // completes, and a scene object named "MissionCamera" with a camera.
                MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
                meshRenderer.castShadows = false;
                meshRenderer.receiveShadows = false;

                SimpleSprite t_sprite = gameObject.GetComponent<SimpleSprite>();
                t_sprite.RenderCamera = GameObject.Find("MissionCamera").camera;
                callback();
                isReady_ = true;
            });

        // Parenting and placement happen at once, without waiting for the load. Without a
        // "MissionIconBase" object the icon keeps its current parent.
        GameObject iconBase = GameObject.Find("MissionIconBase");
        if (null != iconBase)
        {
            transform.parent = iconBase.transform;
        }

        transform.localScale = Vector3.one;
        transform.localPosition = basePos_;
        transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// ファイルの再読み込み.
    /// </summary>
    /// <param name="callback">読み込みコールバック.</param>
    public virtual void resetFile(string fileName, Callback callback)
	{
        // Reuses the sprite made by setupFile, so setupFile must have run first; the collider and
        // camera setup are not repeated.
        isReady_ = false;
        base_.load(AssetPathConverter.convertUnity3dUrl(fileName),
            fileName,
            () =>
            {
                callback();
                isReady_ = true;
            });
	}

	/// <summary>
	/// 表示項目.
	/// </summary>
	/// <param name="index">Index.</param>
	public virtual void setIndex(int index, int startIndex, int max, bool status)
	{
		// The icon is visible only for startIndex <= index < startIndex + displayMissionMax_, and
		// then only when status is true. The y offset uses the absolute index, not index -
		// startIndex: in the Mid layout, index 2 sits at -13 - 105 * 2 = -223.
		int i = index;

        if (i < startIndex || i >= PoliticMissionIconBase.displayMissionMax_ + startIndex)
        {
            this.gameObject.SetActiveRecursively(false);
        }
        else
        {
            this.gameObject.SetActiveRecursively(status);
            this.transform.localPosition = new Vector3(basePos_.x, basePos_.y - IconOffset_ * (i), basePos_.z);
        }
	}

    public virtual void setIndexSp(int index, int startIndex, int max, bool status)
    {
        // Uses the same window test as setIndex, but lays icons out left to right, 51 units above
        // the base height. Example, Low layout index 1: x = 53 + 92 * 1 = 145, y = -7 + 51 = 44.
        int i = index;
        if (i < startIndex || i >= PoliticMissionIconBase.displayMissionMax_ + startIndex)
        {
            this.gameObject.SetActiveRecursively(false);
        }
        else
        {
            this.gameObject.SetActiveRecursively(status);
            this.transform.localPosition = new Vector3(basePos_.x + IconOffset_ * (i), basePos_.y + 51f, basePos_.z);
        }
    }


	/// <summary>
	/// Gets the index of the offset.
	/// </summary>
	/// <value>The index of the offset.</value>
	public static int OffsetIndex
	{
		get{ return offsetIndex_; }
	}

	/// <summary>
	/// Reads the layout from Configs on each call. IconOffset_ belongs to this instance, while the
	/// other three values are static and shared by all icons.
	/// </summary>
	public void SetupResolution()
	{
		if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
		{
			displayMissionMax_ = DisplayMissionMaxLow_g;
			IconSize_.x = IconSize_.y = IconSizeLow_g;
			IconOffset_ = IconOffsetLow_g;
			basePos_ = BasePosLow_g;
		}
		else
		{
			displayMissionMax_ = DisplayMissionMaxMid_g;
			IconSize_.x = IconSize_.y = IconSizeMid_g;
			IconOffset_ = IconOffsetMid_g;
			basePos_ = BasePosMid_g;
		}
	}
	#endregion
}
