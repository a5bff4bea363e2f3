/// <summary>
/// ドラフトパラメータ
/// </summary>
public class DraftParameter
{
	/// <summary>
	/// UID
	/// </summary>
	private uint no_;
	/// <summary>
	/// ドラフトID
	/// </summary>
	private string draftId_;
	/// <summary>
	/// 割り当て人数
	/// </summary>
	private int amount_;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="no">コントロールのキー</param>
	/// <param name="draftId">ドラフトID</param>
	/// <param name="amount">割り当て人数</param>
	public DraftParameter (uint no, string draftId, int amount)
	{
		// no is expected to be the CRC32 of draftId as produced by DraftController.create; nothing
		// here checks it.
		no_ 		= no;
		draftId_ 	= draftId;
		amount_ 	= amount;
	}

#region プロパティ

	/// <summary>
	/// コントロール時のキー
	/// </summary>
	/// <value>The no.</value>
	public uint No
	{
		get { return no_; }
	}
	
	/// <summary>
	/// Gets the draft identifier.
	/// </summary>
	/// <value>The draft identifier.</value>
	public string DraftId
	{
		get { return draftId_; }
	}
	
	/// <summary>
	/// 労働者数
	/// </summary>
	public int Amount
	{
		get { return amount_; }
		// Setting Amount directly does not apply the removal-at-zero rule of
		// DraftController.updateAmount.
		set { amount_ = value; }
	}
		
#endregion プロパティ

}
