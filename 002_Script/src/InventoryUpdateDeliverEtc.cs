/// <summary>
/// Stores the given window in win_ and adds no behaviour of its own to InventoryUpdate.
/// </summary>
public class InventoryUpdateDeliverEtc : InventoryUpdate
{
    #region variable

    #endregion

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public InventoryUpdateDeliverEtc( InventoryWindow win ) : base()
    {
        win_ = win;
	}

    #region IF

    #endregion

    #region private

    #endregion
}
