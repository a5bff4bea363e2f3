//! バージョン管理クラス.
/*!
	@brief	JalmeDexのバージョンを管理しています。
*/
public class Revision {
	
	/// <summary>
	/// Compile-time constants, copied into any assembly that reads them.
	/// </summary>
	public const int number_g = 31295;
	public const int serverNumber_g = 31295;
	public const int clientNumber_g = 31239;
    public const int tableNumber_g = 31286;
}
