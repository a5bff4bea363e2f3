/*
 * Reads entries of the strategy_command table by key and returns single fields from them. The name
 * and description fields hold message keys, which are resolved through MessageTableAccessor, so
 * both tables must be loaded before these getters are used. A key with no entry gives null, an
 * empty string or zero, depending on the getter.
 */
using System.Collections;

public class StrategyCommandTableAccessor : TableAccessorCore
{
	const string tableFilename_g = "strategy_command.json";
	//--------------------------------
	// constructor
	//--------------------------------
	public StrategyCommandTableAccessor()
	{
		setup();
	}
	
	public void setup()
	{
		reset( tableFilename_g, "strategy_command" );
	}
	
	public ArrayList getEffect( string key )
	{
		Hashtable commands = get( key );
	    if( commands == null )
	    {
	        return null ;
	    }
	    return (ArrayList)commands["effect"] ;
	}

    public string getName( string key )
    {
        Hashtable commands = get( key );
        if (commands == null)
        {
            return string.Empty;
        }
        MessageTableAccessor msgAccessor = Singleton<MessageTableAccessor>.Instance;
        return msgAccessor.getMessage((string)commands["name"]) ;
    }

    public string getDesc( string key )
    {
        Hashtable commands = get( key );
        if (commands == null)
        {
            return string.Empty;
        }
        MessageTableAccessor msgAccessor = Singleton<MessageTableAccessor>.Instance;
        return msgAccessor.getMessage((string)commands["desc"]) ;
    }

    public int getProficiency( string key )
    {
        Hashtable commands = get( key );
        if (commands == null)
        {
            return 0;
        }
        MessageTableAccessor msgAccessor = Singleton<MessageTableAccessor>.Instance;
        // Numbers come back from the table as boxed doubles, so the value is unboxed as double
        // before it is cut to int; unboxing straight to int would throw.
        return (int)(double)commands["proficiency"] ;
    }
}
