/*
 * Holds one player's profile for the political map. It can be built from the local UserStatus,
 * from a FriendData, or from an id plus hashtable. The local constructor reuses the user's own
 * entries and marks the player as not others. The friend constructors build new entries from
 * friend fields, derive the ethnic type from the country, and set IsFriend when the status is
 * "ok". Every constructor that finishes sets IsFirst true.
 */
using System;
using System.Collections;

public class PoliticUserInfo
{
	private UserStatus.PlayerEntry playerEntry_;
	private UserStatus.ExperienceEntry expEntry_;
	private UserStatus.Navigators navi_;

	public UserStatus.PlayerEntry Entry { get { return playerEntry_; } }
	public UserStatus.ExperienceEntry Exp { get { return expEntry_; } }
	public UserStatus.Navigators Navi { get { return navi_; } }

	private string playerId_;
	private string teamId_;
	private int kokudaka_;
	private bool isFriend_;
	private bool isOthers_;

	/// <summary>
	/// Only the parameterless constructor assigns these explicitly; the others leave them at zero.
	/// </summary>
	public int produceCnt_;
	public int accelerateCnt_;

	public PoliticUserInfo()
	{
		playerEntry_		= null;
		expEntry_			= null;
		navi_				= null;
		
		playerId_			= null;
		teamId_				= "none";
		kokudaka_			= 0;
		isFriend_			= false;
		isOthers_			= true;

		produceCnt_			= 0;
		accelerateCnt_		= 0;

		IsFirst				= true;
	}
	
	public PoliticUserInfo(UserStatus user)
	{
		if(user == null)
		{
			// Returning here leaves C# defaults: teamId_ null, isOthers_ false and IsFirst false,
			// unlike the other constructors.
			return;
		}

		playerEntry_		= user.Entry;
		expEntry_			= user.Exp;
		navi_				= user.Navi;
		
		// The local player gets no PlayerId; only the friend constructors fill it.
		playerId_			= null;
		teamId_				= "none";
		kokudaka_			= user.Kokudaka;
		isFriend_			= false;
		isOthers_			= false;

		IsFirst				= true;
	}
	
	public PoliticUserInfo(FriendData friend)
	{
		CountrySettingAccessor countrySettingAccessor = Singleton<CountrySettingAccessor>.Instance;
		
		playerEntry_		= new UserStatus.PlayerEntry();
		playerEntry_.userName_	= friend.name_;
		playerEntry_.country_	= friend.country_;
		playerEntry_.ethnic_	= countrySettingAccessor.getEthnicType(friend.country_);

		expEntry_			= new UserStatus.ExperienceEntry();
		expEntry_.level_	= friend.level_;

		navi_				= new UserStatus.Navigators();

		playerId_			= friend.id_;
		kokudaka_			= friend.kokudaka_;
		isFriend_			= friend.status_ == "ok" ? true : false;
		isOthers_			= true;

		IsFirst				= true;
	}

	public PoliticUserInfo(string id, Hashtable hash)
	{
		// Wraps the hashtable in a FriendData, then fills fields exactly as the FriendData
		// constructor does.
		FriendData friend = new FriendData(id, hash, true);
		
		CountrySettingAccessor countrySettingAccessor = Singleton<CountrySettingAccessor>.Instance;
		
		playerEntry_		= new UserStatus.PlayerEntry();
		playerEntry_.userName_	= friend.name_;
		playerEntry_.country_	= friend.country_;
		playerEntry_.ethnic_	= countrySettingAccessor.getEthnicType(friend.country_);

		expEntry_			= new UserStatus.ExperienceEntry();
		expEntry_.level_	= friend.level_;

		navi_				= new UserStatus.Navigators();

		playerId_			= friend.id_;
		kokudaka_			= friend.kokudaka_;
		isFriend_			= friend.status_ == "ok" ? true : false;
		isOthers_			= true;

		IsFirst				= true;
	}
	
	public String PlayerId	{ get { return playerId_; } }
	public String TeamId { get { return teamId_; } set { teamId_ = value; } }
	
	public int Kokudaka { get { return kokudaka_; } set { kokudaka_ = value; } }
	public bool IsFriend { get { return isFriend_; } }
	public bool IsOthers { get { return isOthers_; } }
	public bool IsFirst { get; set; }
}
