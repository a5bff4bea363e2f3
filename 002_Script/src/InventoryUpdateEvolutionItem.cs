/// <summary>
/// Only assigns the window to win_; it adds no fields or overrides to InventoryUpdate.
/// </summary>
public class InventoryUpdateEvolutionItem : InventoryUpdate
{
    // 変数群
    #region variable
    #endregion

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public InventoryUpdateEvolutionItem( InventoryWindow win ) : base()
    {
		win_ = win;
	}

    #region public
    #endregion

    #region private
    #endregion
}
