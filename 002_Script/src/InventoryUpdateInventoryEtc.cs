/// <summary>
/// Assigns the window to win_ and leaves all other behaviour to InventoryUpdate.
/// </summary>
public class InventoryUpdateInventoryEtc : InventoryUpdate
{
    #region variable

    #endregion

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public InventoryUpdateInventoryEtc( InventoryWindow win ) : base()
    {
        win_ = win;
	}

    #region IF

    #endregion

    #region private

    #endregion
}
