/// <summary>
/// Holds the window in win_ and otherwise relies entirely on InventoryUpdate's own behaviour.
/// </summary>
public class InventoryUpdateEvolutionEtc : InventoryUpdate
{
    #region variable

    #endregion

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public InventoryUpdateEvolutionEtc( InventoryWindow win ) : base()
    {
        win_ = win;
	}

    #region IF

    #endregion

    #region private

    #endregion
}
