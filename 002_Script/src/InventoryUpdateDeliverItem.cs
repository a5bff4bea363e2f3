/// <summary>
/// Keeps only the window reference in win_; every other behaviour comes from InventoryUpdate
/// unchanged.
/// </summary>
public class InventoryUpdateDeliverItem : InventoryUpdate
{
    // 変数群
    #region variable
    #endregion

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public InventoryUpdateDeliverItem( InventoryWindow win ) : base()
    {
		win_ = win;
	}

    #region public
    #endregion

    #region private
    #endregion
}
