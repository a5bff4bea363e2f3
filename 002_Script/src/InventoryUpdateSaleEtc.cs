/// <summary>
/// Keeps the given window in win_ and adds nothing further to InventoryUpdate.
/// </summary>
public class InventoryUpdateSaleEtc : InventoryUpdate
{
    #region variable

    #endregion

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public InventoryUpdateSaleEtc( InventoryWindow win ) : base()
    {
        win_ = win;
	}

    #region IF

    #endregion

    #region private

    #endregion
}
