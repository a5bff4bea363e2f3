/// <summary>
/// Holds one public static string field whose value is "BushoTrans".
/// </summary>
public class LoginTransFlag {
	public static string bushoTrans = "BushoTrans";
}
