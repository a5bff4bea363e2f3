/*
 * Fills a localized tweet format with a friend code, escapes its newlines, and passes the text as
 * JSON to the host app's "tweet" call.
 */
using System.Collections;

public class FriendCodeTweetDialog
{
	static public void open(string code)
	{
		MessageTableAccessor msgtable = Singleton<MessageTableAccessor>.Instance;
		string tweetMessageFormat = msgtable.getMessage("SYSTEM_MSG_FRIEND_CODE_TWEET");
		string tweetMessage = string.Format(tweetMessageFormat,code);
		tweetMessage = tweetMessage.Replace ("\n", "\\\\n");
        Hashtable param = new Hashtable(){
            {"text", tweetMessage},
        };

        AppWrapper.ExternalCall("tweet", MiniJSON.JsonEncode(param));
	}
}
