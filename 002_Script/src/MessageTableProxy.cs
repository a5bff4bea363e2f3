/// <summary>
/// Forwards message lookups to a callback set with setMessageTableCallback; until one is set,
/// getMessage returns an empty string and logs the code.
/// </summary>
public class MessageTableProxy
{
	public interface IMessageTableCallback
	{
		string getMessage( string key );
	}

	private IMessageTableCallback		cbMessageTable_;

	public MessageTableProxy()
	{
	}

	public string getMessage( string code )
	{
		string		ans;

		if( cbMessageTable_ != null ) {
			ans		= cbMessageTable_.getMessage( code );
		} else {
			ans		= string.Empty;
			UnityEngine.Debug.Log( "message not initial:" + code );
		}

		return ans;
	}

	public void	setMessageTableCallback( IMessageTableCallback cbMessageTable )
	{
		cbMessageTable_			= cbMessageTable;
	}
}
