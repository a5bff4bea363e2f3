//! バージョン管理クラス.
/*!
	@brief	JalmeDexのバージョンを管理しています。
*/
public class RevisionSP {
	public const int rivision_g = 5579; ///< リビジョン(subversion)
	public const string date_g = "2014/01/10 19:46:57"; ///< 更新された日時(subversion)
	public const int major_no_g = 1; ///< メジャーバーション
	public const int minor_no_g = 0; ///< マイナーバーション
 	/// <summary>
 	/// Built at type initialization from the constants above, giving "1.0.5579" as
 	/// major.minor.revision.
 	/// </summary>
 	public static readonly string version_g = ""+ major_no_g + "." + minor_no_g + "." + rivision_g ;
}
