// Stand-in for the InMobi analytics SDK's Android binding: it only remembers the app id and
// whether a session is open; nothing is sent anywhere.
using System.Collections.Generic;

public static class InMobiAndroid
{
	public static string AppId { get; private set; }
	public static bool InSession { get; private set; }

	public static void initialize (string appId) { AppId = appId; }
	public static void startSessionManually (Dictionary<string, string> parameters) { InSession = true; }
	public static void endSessionManually (Dictionary<string, string> parameters) { InSession = false; }
}
