/// <summary>
/// Stores the window in win_; all other behaviour is inherited from InventoryUpdate unchanged.
/// </summary>
public class InventoryUpdateSaleItem : InventoryUpdate
{
    // 変数群
    #region variable
    #endregion

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public InventoryUpdateSaleItem( InventoryWindow win ) : base()
    {
		win_ = win;
	}

    #region public
    #endregion

    #region private
    #endregion
}
