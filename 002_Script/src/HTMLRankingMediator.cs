/*
 * Connects an HTML ranking page to the game. The page calls the public methods with
 * comma-separated strings, and every reply goes back as JSON through
 * AppWrapper.ExternalCall("reseiveMessage"). On its first frame, Update asks the page to start.
 * After that, the page calls requestRanking, and the subclass builds a dictionary of Functor
 * objects keyed by region, order, span and turn, then hands it to requestRankingCore.
 * requestRankingCore queues the work on RpcQueue, parses the request, and either runs the matching
 * Functor or replies with no data. The API response passes through send and commonOutput to become
 * numbered rows. region and span come from register, while order and curTurn are overwritten by
 * each request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public abstract class HTMLRankingMediator : HTMLCore
{

	/// <summary>
	/// Text shown in the scrollable debug area drawn by OnGUI; debugShowRanking rebuilds it from
	/// scratch each time.
	/// </summary>
	protected string debugRankingStr = string.Empty;
	/// <summary>
	/// Scroll position kept between OnGUI frames so the debug view does not jump back to the top.
	/// </summary>
	private Vector2 scroll = new Vector2(0, 0);
	protected bool bShowDebugBtn = false;
	/// <summary>
	/// When true, commonOutput and sendNoData pop alert windows, setTimeStamp uses a fixed
	/// timestamp, and commonOutput keeps going even when the record table is empty.
	/// </summary>
	protected bool bDebug = false;
	/// <summary>
	/// Set by setError and handed to the callback in closeFrame.
	/// </summary>
	protected bool bError = false;
	/// <summary>
	/// When true, send marks every row whose username differs from the local user with
	/// friendSelection 1.
	/// </summary>
	protected bool bUseFriend = true;

	protected string categoryName = string.Empty;
	/// <summary>
	/// Page function called once from Update, with callHTMLName as its argument.
	/// </summary>
	protected string callFuncNameInHTML = "startRanking";
	protected string imageNameHeader = string.Empty;
	protected string callHTMLName = string.Empty;
	/// <summary>
	/// Copied into every output as "rankingFunc".
	/// </summary>
	protected string callRankingFuncNameInHTML = "getRank_Score";
	protected string unitName = string.Empty;
	protected string countryId = string.Empty;
	protected string myRankRootName = "brief";
	/// <summary>
	/// Raw term string from the last request, echoed as "_turn" and reused by the debug Around
	/// button.
	/// </summary>
	protected string curTurn = "latest";
	private float elapsed = 0.0f;

	/// <summary>
	/// region and span are set only by register, but order is replaced by requestRankingCore on
	/// each request.
	/// </summary>
	protected HTMLRanking.Region region;
	protected HTMLRanking.Order order;
	protected HTMLRanking.Span span;
	protected HTMLRanking.Callback callback;

	/// <summary>
	/// Makes the first requestRanking run silently; later calls play a sound effect first.
	/// </summary>
	private bool bFirst = true;

	
	protected HTMLRankingMediator() : base()
	{
	}

	/// <summary>
	/// Should run before any request, because requestRankingCore builds its lookup key from region
	/// and span. The country code is read from the local user status.
	/// </summary>
	public void register( HTMLRanking.Region region, HTMLRanking.Order order, HTMLRanking.Span span, HTMLRanking.Callback callback)
	{
		countryId = Singleton<UserStatus>.Instance.Entry.country_;
		categoryName = categoryName;
		this.region = region;
		this.order = order;
		this.span = span;
		this.callback = callback;

	}
	
	/// <summary>
	/// The debug buttons build the same five-field string the page sends: callback name, term, top
	/// rank, rank count and order. For example, "Dummy,latest,0,50,showTop" asks for 50 rows of the
	/// latest turn starting at index 0.
	/// </summary>
	private void OnGUI()
	{
		if ( bShowDebugBtn == true )
		{
			string orderStr = HTMLRanking.Order.Top == order ? "showTop" : "showAround";

			if ( GUI.Button(new Rect(30, 250, 150, 32), "Close") == true )
			{
				closeFrame (string.Empty);
			}

			if ( GUI.Button(new Rect(30, 300, 150, 32), "Latest") == true )
			{
				requestRanking("Dummy" + ",latest," + "0,50,showTop");
			}
			if ( GUI.Button(new Rect(230, 300, 150, 32), "Pre") == true )
			{
				requestRanking("Dummy" + ",pre," + "0,50,showTop");
			}
			if ( GUI.Button(new Rect(230, 360, 150, 32), "Around") == true )
			{
				requestRanking("Dummy" + ","+curTurn+"," + "0,50,showAround");
			}

			// The text area is 1000 high inside a 450-high scroll view, so long dumps scroll
			// instead of being clipped.
			GUILayout.BeginArea(new Rect(400,30, 450,450));
			scroll = GUILayout.BeginScrollView(scroll, GUILayout.Width(450), GUILayout.Height(450));
			GUILayout.TextArea(debugRankingStr, GUILayout.Width(400), GUILayout.Height(1000));
			GUILayout.EndScrollView();
			GUILayout.EndArea();
		}
		return;
	}
	
	private bool bFirstUpdate = true;
	/// <summary>
	/// Runs the page call only once, on the first frame; every later step is driven by calls coming
	/// back from the page.
	/// </summary>
	void Update()
	{
		if ( bFirstUpdate == true )
		{
			AppWrapper.ExternalCall(callFuncNameInHTML, new string[]{callHTMLName});
			bFirstUpdate = false;
		}
	}

	/// <summary>
	/// Public entry point that the page calls by name.
	/// </summary>
	public void requestRanking( string strFromHTML )
	{
		if ( bFirst == false )
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		}
		bFirst = false;
		requestRankingInChild(strFromHTML);
	}

	public void getFriendProfile( string strFromHTML )
	{
		// Expects "callbackName,playerId"; a string with fewer than two fields throws
		// IndexOutOfRangeException.
		string[] param = strFromHTML.Split(',');
		string callbackFuncName = param[0];
		string friendPlayerId = param[1];

		Hashtable inHash = new Hashtable()
		{
			{"callbackFuncName", param[0]},
			{"friendPlayerId", param[1]}
		};

		// The profile result is encoded as JSON and sent back through reseiveMessage.
		HTMLUtil.getFriendProfile(inHash, (Hashtable outHash) =>
		{
			string strJson = MiniJSON.JsonEncode(outHash);
			AppWrapper.ExternalCall("reseiveMessage", strJson);
		});
	}

	public void setDebug( bool isDebug )
	{
		bDebug = isDebug;
		return;
	}

	public void setShowDebugBtn( bool isShow )
	{
		bShowDebugBtn = isShow;		
		return;
	}

	delegate string FriendProfile(int id);
	public delegate void Func(WebApiClient client, Hashtable hash);

	/// <summary>
	/// Binds one argument Hashtable to one API function. run merges per-request values into that
	/// same Hashtable, so the table is changed in place and reused on later runs.
	/// </summary>
	public class Functor
	{
		Func func;
		Hashtable argHash;

		public Functor(Hashtable argHash, Func func)
		{
			this.func = func;
			this.argHash = argHash;
		}

		public void run(WebApiClient client, Hashtable additional)
		{
			// Entries in additional overwrite existing keys with the same name.
			foreach ( DictionaryEntry pair in additional )
			{
				argHash[pair.Key] = pair.Value;
			}
			func(client, argHash);
		}
	}


	/// <summary>
	/// Expects the shape that commonOutput and send produce: the "_region", "_order", "_span" and
	/// "_turn" strings, an optional "myrank" table and rows keyed "0", "1", and so on. If any of
	/// the four underscore keys is missing, the indexer returns null and ToString throws.
	/// </summary>
	protected virtual void debugShowRanking( Hashtable hash )
	{
		debugRankingStr = string.Empty;
		debugRankingStr += string.Format("Region:{0}  Order:{1}  Span:{2}  Turn:{3}\n\n",
		                                 hash["_region"].ToString(),
		                                 hash["_order"].ToString(),
		                                 hash["_span"].ToString(),
		                                 hash["_turn"].ToString());

		debugRankingStr += "Caption: " + getCaptionImageName() + "\n";
		int size;
		size = HashAccessFuncs.getInt(hash, "size");
		this.debugRankingStr += "Rank Size = " + size.ToString() + "\n\n";
		HashAccessFuncs.hashDump(hash);
		
		if ( hash.ContainsKey("myrank") == true )
		{
			Hashtable myrank = HashAccessFuncs.getHash(hash, "myrank");
			int invaride;
			// A nonzero value means createMyRankHash found the player's own ranked record.
			invaride = HashAccessFuncs.getInt(myrank, "invaride");
			if ( invaride != 0 )
			{
				int myRankValue;
				myRankValue = HashAccessFuncs.getInt(myrank, "rank");
				long myScore;
				myScore = HashAccessFuncs.getLong(myrank, "score");
				string myUsername;
				myUsername = HashAccessFuncs.getStr(myrank, "username");
				string myPlayerId;
				myPlayerId = HashAccessFuncs.getStr(myrank, "playerId");
				int myMyrankFlag;
				myMyrankFlag = HashAccessFuncs.getInt(myrank, "myrank");
				int myFriendSelection;
				myFriendSelection = HashAccessFuncs.getInt(myrank, "friendSelection");
				
				
				this.debugRankingStr += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\n",
				                                      myRankValue,
				                                      myScore,
				                                      myUsername,
				                                      myPlayerId,
				                                      myMyrankFlag,
				                                      myFriendSelection);
				this.debugRankingStr += "------------------------------------\n";
			}
		}
		
		
		// Rows are looked up by index text from 0 to size-1, and any missing index is skipped.
		for ( int i = 0; i < size; ++i )
		{
			if ( hash.ContainsKey(i.ToString()) == false )
			{
				continue;
			}
			
			Hashtable data = HashAccessFuncs.getHash(hash, i.ToString());
			int rank = HashAccessFuncs.getInt(data, "rank");
			long score = HashAccessFuncs.getLong(data, "score");
			string username = HashAccessFuncs.getStr(data, "username");
			string playerId = HashAccessFuncs.getStr(data, "playerId");
			int myrankFlag = HashAccessFuncs.getInt(data, "myrank");
			int friendSelection = HashAccessFuncs.getInt(data, "friendSelection");
			
			this.debugRankingStr += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\n",
			                                      rank,
			                                      score,
			                                      username,
			                                      playerId,
			                                      myrankFlag,
			                                      friendSelection);

		}
	}

	/// <summary>
	/// Replies with an empty ranking when no Functor matches the requested combination, still
	/// including the caption and time fields.
	/// </summary>
	protected void sendNoData( string callbackFuncName, string captionFileName)
	{
		if ( bDebug == true )
		{
			AppWrapper.ExternalCall("alertWindow", "Unity(ND): " + categoryName
			                        + ", " + region.ToString()
			                        + ", " + order.ToString()
			                        + ", " + span.ToString() );
		}
		
		Hashtable dataHash = new Hashtable();
		dataHash["func"] = callbackFuncName;
		dataHash["captionFileName"] = captionFileName;
		dataHash["size"] = 0;
		dataHash["topRank"] = 0;
		
		// The empty table has no "timestamp" key, so outside debug mode curTime comes from the
		// current UTC time and no nextswitch is added.
		setTimeStamp( new Hashtable(), ref dataHash );
		
		string returnStr = MiniJSON.JsonEncode(dataHash);
		AppWrapper.ExternalCall("reseiveMessage", returnStr);
	}

	/// <summary>
	/// Returns true only when the caller should go on to build rows. A result that is not a
	/// Hashtable calls setError, which closes the frame. Outside debug mode, an empty or missing
	/// table under rootName makes this method send a size-0 reply itself and return false.
	/// </summary>
	protected bool commonOutput( object result, ref Hashtable outHash, string rootName, Hashtable inHash )
	{
		if ( bDebug == true )
		{
			AppWrapper.ExternalCall("alertWindow", "Unity: Battle, " + region.ToString()
			                        + ", " + order.ToString()
			                        + ", " + span.ToString() );
		}
		
		Hashtable hash = result as Hashtable;
		if ( hash == null )
		{
			setError();
			return false;
		}
		
		outHash["func"] = HashAccessFuncs.getStr( inHash, "callbackFuncName");
		outHash["rankingFunc"] = this.callRankingFuncNameInHTML;
		// Defaults are 0 entries and a top rank of 1 when those keys are absent.
		outHash["entry"] = HashAccessFuncs.getInt( hash, "entries", 0 );		
		outHash["topRank"] = HashAccessFuncs.getInt( inHash, "topRank", 1 );
		outHash["rankNum"] = HashAccessFuncs.getInt( inHash, "rankNum" );
		outHash["unit"] = this.unitName;
		outHash["captionFileName"] = HashAccessFuncs.getStr( inHash, "captionImageName");
		outHash["myrank"] = createMyRankHash(hash);
		
		outHash["_region"] = region.ToString();
		outHash["_order"]  = this.order.ToString();
		outHash["_span"]   = span.ToString();
		outHash["_turn"]   = this.curTurn;
		
		setTimeStamp( hash, ref outHash );
		
		Hashtable recordData = HashAccessFuncs.getHash( hash, rootName );
		if ( bDebug == false )
		{
			if ( recordData == null || recordData.Count == 0 )
			{
				outHash["size"] = 0;

				// Lets subclasses add their own markers to the empty reply before it is sent.
				addNoRankFlags(ref outHash);

				AppWrapper.ExternalCall("reseiveMessage", MiniJSON.JsonEncode(outHash) );
				return false;
			}		
		}
		
		return true;
	}

	/// <summary>
	/// Hook that runs before commonOutput fills outHash, so any common key it writes overwrites a
	/// subclass key of the same name.
	/// </summary>
	protected virtual void localOutput( ref Hashtable hash )
	{
	}

	protected virtual void addNoRankFlags( ref Hashtable outHash )
	{

	}

	/// <summary>
	/// Reads "myRecord" from the response, where rank -1 means the player is unranked. The score
	/// arrives as a double and the cast to long drops any fraction. Username and country come from
	/// the local user status, not from the response.
	/// </summary>
	protected virtual Hashtable createMyRankHash( Hashtable hash )
	{
		Hashtable myRankHash = new Hashtable();
		
		Hashtable myRecordHash = HashAccessFuncs.getHash(hash, "myRecord");
		if ( myRecordHash.Count != 0 && HashAccessFuncs.getInt(myRecordHash, "rank") != -1 )
		{
			myRankHash["invaride"] = 1;
			myRankHash["myrank"] = 1;
			myRankHash["rank"] = HashAccessFuncs.getInt( myRecordHash, "rank");
			myRankHash["score"] = (long)HashAccessFuncs.getDouble( myRecordHash, "score");
			myRankHash["username"] = Singleton<UserStatus>.Instance.Entry.userName_;
			CountrySettingAccessor countryAccessor = Singleton<CountrySettingAccessor>.Instance;
			
			string countryCode = Singleton<UserStatus>.Instance.Entry.country_;
			myRankHash["country"] = countryAccessor.getShortCountryNameMessage( countryCode );
		}
		else
		{
			myRankHash["invaride"] = 0;
			myRankHash["myrank"] = 0;
		}
		return myRankHash;
	}

	protected virtual void send( object result, Hashtable inHash )
	{
		string kakuninStr = MiniJSON.JsonEncode(result as Hashtable);
		// Logs the raw response before any processing.
		Debug.Log( kakuninStr );

		Hashtable outHash = new Hashtable();

		localOutput(ref outHash);

		if ( commonOutput( result, ref outHash, "rankers", inHash ) == false )
		{
			return;
		}

		Hashtable hash = result as Hashtable;
		Hashtable rankerHash = HashAccessFuncs.getHash( hash, "rankers" );
		string countryCode = string.Empty;
		string myUsername = Singleton<UserStatus>.Instance.Entry.userName_;
		int createCnt = 0;

		// Only the keys "0" to "99" are scanned. Row keys keep their original index while size
		// counts the rows found, so "0", "1" and "5" give three rows and size 3.
		for ( int i = 0, size = 100; i < size; ++i )
		{
			Hashtable recordHash = HashAccessFuncs.getHash( rankerHash, i.ToString());
			if ( recordHash == null || recordHash.Count == 0 )
			{
				continue;
			}
			
			Hashtable createHash = new Hashtable();
			createHash["rank"] = HashAccessFuncs.getInt(recordHash, "rank");
			createHash["score"] = (long)HashAccessFuncs.getDouble(recordHash, "score");
			createHash["username"] = HashAccessFuncs.getStr(recordHash, "username");
			createHash["playerId"] = HashAccessFuncs.getStr( recordHash, "playerId" );

			// A row counts as the player's own when its username equals the local user name.
			createHash["myrank"] = createHash["username"].ToString() == myUsername ? 1 : 0;
			createHash["friendSelection"] = bUseFriend == true && createHash["username"].ToString() != myUsername ? 1 : 0;

			countryCode = HashAccessFuncs.getStr( recordHash, "country" );
			// An empty country code stays empty and skips the name lookup.
			createHash["country"] = countryCode == string.Empty ? string.Empty : Singleton<CountrySettingAccessor>.Instance.getShortCountryNameMessage( countryCode );

			outHash[i.ToString()] = createHash;

			createCnt += 1;
		}

		outHash["size"] = createCnt;

		string outStr = MiniJSON.JsonEncode( outHash );
		AppWrapper.ExternalCall("reseiveMessage", outStr );

	}
	

	/// <summary>
	/// In debug mode, a fixed timestamp's date fields go straight into outHash, and "time" and
	/// "nextswitch" hold the raw string. Otherwise, curTime is built from the response's
	/// "timestamp" when that key is present and non-empty. When the key is absent, curTime is built
	/// from the current UTC time instead. When the key is present but empty, no curTime is added.
	/// </summary>
	protected void setTimeStamp( Hashtable dataHash, ref Hashtable outHash )
	{
		if ( bDebug == true )
		{
			string utcTimeStamp = "1999-01-01T11:11:11"+ "+0000";
			getDate(utcTimeStamp, ref outHash);
			outHash["time"] = utcTimeStamp;
			outHash["nextswitch"] = utcTimeStamp;
			outHash["isValidateTime"] = 1;
			
			return;
		}
		
		if ( dataHash.ContainsKey( "timestamp" ) == true )
		{
			string timestamp = HashAccessFuncs.getStr( dataHash, "timestamp" );
			
			if ( timestamp != string.Empty )
			{
				Hashtable timestampHash = new Hashtable();
				getDate( timestamp, ref timestampHash );
				outHash["curTime"] = timestampHash;
				outHash["isValidateTime"] = 1;
			}
		}
		else
		{
			DateTime dt = DateTime.UtcNow;
			// Produces exactly the pattern getDate parses: a four-digit year, two-digit fields and
			// a literal "+0000".
			const string format = "{0:0000}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}" + "+0000";
			string utcTimeStamp = string.Format(format,dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
			Hashtable timestampHash = new Hashtable();
			getDate(utcTimeStamp, ref timestampHash);
			// On this path isValidateTime goes inside curTime, not at the top level of outHash.
			timestampHash["isValidateTime"] = 1;
			outHash["curTime"] = timestampHash;
		}
		
		if ( dataHash.ContainsKey( "nextswitch" ) == true )
		{
			string nextswitch = HashAccessFuncs.getStr( dataHash, "nextswitch" );
			
			if ( nextswitch != string.Empty )
			{
				Hashtable nextswitchHash = new Hashtable();
				getDate( nextswitch, ref nextswitchHash );
				outHash["nextswitch"] = nextswitchHash;
				outHash["isValidateTime"] = 1;
			}
		}
	}

	/// <summary>
	/// The input must match "yyyy-MM-ddTHH:mm:ss+0000" exactly or ParseExact throws
	/// FormatException. The parsed value has Unspecified kind, so ToLocalTime treats it as UTC and
	/// converts it to device time. Fields are stored without padding, so March becomes "3".
	/// </summary>
	protected static void getDate(string UTC8601, ref Hashtable hash)
	{
		System.DateTime d = System.DateTime.ParseExact( UTC8601, "yyyy-MM-ddTHH:mm:ss+0000", null);
		d = d.ToLocalTime();
		hash["year"] = d.Year.ToString();
		hash["month"] = d.Month.ToString();
		hash["day"] = d.Day.ToString();
		hash["hour"] = d.Hour.ToString();
		hash["minute"] = d.Minute.ToString();
		hash["sec"] = d.Second.ToString();
	}
	
	/// <summary>
	/// Joins the four enum names with no separator; the keys written by subclasses and the one
	/// looked up in requestRankingCore must both come from this method.
	/// </summary>
	protected string toStr(HTMLRanking.Region region, HTMLRanking.Order order, HTMLRanking.Span span, HTMLRanking.Turn turn)
	{
		return region.ToString() + order.ToString() + span.ToString() + turn.ToString();
	}

	protected virtual void requestRankingCore( string strFromHTML, Hashtable argHash, Dictionary<string, Functor> functionDict )
	{
		// Runs when RpcQueue calls back, and the sender is cast to WebApiClient for the Functor.
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(System.Object sender){

			string[] param = strFromHTML.Split(',');
			if ( param.Length < 5 )
			{
				AppWrapper.ExternalCall("alertWindow", "lack of request arguments...");
				return;
			}			
			string callbackFuncName = param[0];
			string term = param[1];
			// int.Parse throws on a non-numeric top rank or rank count.
			int topRank = int.Parse(param[2].ToString());
			int rankNum = int.Parse(param[3].ToString());
			// Any value other than "showAround" selects Top. This step must run before the caption
			// and key are computed, because both read order.
			if ( param[4].ToString() != string.Empty && param[4].ToString() == "showAround" )
			{
				order = HTMLRanking.Order.Around;
			}
			else
			{
				order = HTMLRanking.Order.Top;
			}
			
			string captionImageName = getCaptionImageName();
			
			// "pre" selects Pre and any other term selects Latest, while curTurn keeps the raw
			// text.
			HTMLRanking.Turn turn = term == "pre" ? HTMLRanking.Turn.Pre : HTMLRanking.Turn.Latest;
			curTurn = term;
			
			string key = toStr(region, order, span, turn);
			if ( functionDict.ContainsKey( key ) == false )
			{
				sendNoData(callbackFuncName, captionImageName);
				return;
			}
			
			Hashtable hash = new Hashtable()
			{
				{"callbackFuncName", callbackFuncName},
				{"captionImageName", captionImageName},
				{"topRank", topRank},
				{"rankNum", rankNum},
				{"turn", turn}
			};
			
			// These values are merged into the Functor's stored Hashtable before its function
			// runs.
			functionDict[key].run((WebApiClient)sender, hash);
		});
	}


	/// <summary>
	/// Builds the file name from imageNameHeader, region, order and span. For example,
	/// "img/kokudaka_" with Prefecture, Around and noSpan gives "img/kokudaka_pref_top_nospan.png",
	/// because both orders map to "top". A value missing from a table returns null and adds nothing
	/// to the name.
	/// </summary>
	protected virtual string getCaptionImageName()
	{
		Hashtable regionStr = new Hashtable(){
			{HTMLRanking.Region.All, "country"},
			{HTMLRanking.Region.Prefecture, "pref"},
		};

		Hashtable orderStr = new Hashtable(){
			{HTMLRanking.Order.Top, "top"},
			{HTMLRanking.Order.Around, "top"},
		};

		Hashtable spanStr = new Hashtable(){
			{HTMLRanking.Span.noSpan, "nospan"},
			{HTMLRanking.Span.daily, "daily"},
			{HTMLRanking.Span.monthly, "monthly"},
		};
		
		return imageNameHeader + regionStr[region] + "_" + orderStr[order] + "_" + spanStr[span] + ".png";
	}

	public void closeFrame( string strFromHTML )
	{
		// The callback runs before Destroy, which Unity defers to the end of the frame, so the
		// rest of this method still executes.
		if ( callback != null )
		{
			callback(bError);
		}

		GameObject.Destroy(this.gameObject);

		var param = strFromHTML.Split(',');
		// "requestFriendMap,<id>" stores the friend id and switches to the "politic" scene;
		// setError's "error" has only one field and never switches scenes.
		if ( 2 <= param.Length )
		{
			if ( param[0] == "requestFriendMap" )
			{
				GlobalCamera.setDefaultCameraDepth();
				Politic.RankingFriendId = param[1];
				ServiceLocator<StreamingSceneChanger>.Instance.process("politic", 0.5f, null);
			}
		}

		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
	}

	protected void setError( )
	{
		bError = true;
		closeFrame ("error");
	}


	/// <summary>
	/// Maps a turn to the API's terms: Pre becomes "last", and Latest or anything else becomes
	/// "current".
	/// </summary>
	protected string convToTurnStr( HTMLRanking.Turn turn )
	{
		switch ( turn )
		{
		case HTMLRanking.Turn.Pre: 
			return "last"; 
		case HTMLRanking.Turn.Latest:
		default:
			return "current";
		}
	}

	protected string convToTurnStr( string htmlTurnStr )
	{
		switch ( htmlTurnStr )
		{
		case "pre": 
			return "last"; 
		case "latest":
		default:
			return "current";
		}
	}



	protected delegate void WebApiFunc(string term, int startIndex, int endIndex, WebApiClient.Responder responder);
	protected delegate void RankCallback(int myRank);


	/// <summary>
	/// Computes an inclusive range of zero-based indexes, with the rank count defaulting to 50.
	/// With aroundRank 100 and 50 rows, the center is 99 and the range is 74 to 123. With
	/// aroundRank 15, the start would be 14-25 and is clamped to 0, giving 0 to 49. Without
	/// aroundRank, the range starts at the requested topRank.
	/// </summary>
	protected void calcRankRange( ref int topRank, ref int endRank, Hashtable args )
	{
		topRank = HashAccessFuncs.getInt(args, "topRank");
		int rankNum = HashAccessFuncs.getInt(args, "rankNum", 50);
		
		if ( args.ContainsKey("aroundRank") == true )
		{
			int myRank = HashAccessFuncs.getInt(args, "aroundRank") - 1;
			topRank = myRank - rankNum / 2 < 0 ? 0 : myRank - rankNum / 2;
		}
		endRank = topRank + rankNum - 1;
	}


	protected abstract void requestRankingInChild( string strFromHTML );
	protected abstract void getCurRank(WebApiClient client, HTMLRanking.Turn turn, RankCallback callback);
	protected abstract void getDistributeMsgCore( Hashtable hash );

	public void getDistibuteMsg( string inJson )
	{
		// The cast throws InvalidCastException if the JSON is not an object.
		Hashtable inHash = (Hashtable)MiniJSON.JsonDecode(inJson);
		getDistributeMsgCore( inHash );
	}

	protected string getMessageJson( Hashtable hash, string key )
	{
		// Writes "msg" into the caller's Hashtable, then returns the whole table as JSON.
		hash["msg"] = Singleton<RankingHTMLTableAccessor>.Instance.getMessage( key );
		if ( hash["msg"] == (object)string.Empty )
		{
			hash["msg"] = "---";
		}
		return  MiniJSON.JsonEncode(hash);
	}

}
