/*
 * Holds the game client's runtime configuration as a Unity MonoBehaviour: server hosts,
 * per-container web page URLs, saved user preferences and screen layout. Awake runs setup, which
 * reads the host name from AppWrapper and makes the matching settings_ entry the active
 * settingTable_; the server, asset, IRC, password, cache and debug-mode properties all read that
 * one entry. setup(string) and the IsPublicReleaseVersion setter can later swap the active entry.
 * setContainer picks a ContainerType, which the URL properties use as the key into their tables;
 * IsDebugMode chooses between development and live variants where both exist. Preference setters
 * write through to PlayerPrefs at once, and loadPerfs reads them back.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using EventCodeCrypt;

/// <summary>
/// Configs
/// </summary>
public class Configs :
	MonoBehaviour
{
	/// <summary>
	/// Returned unchanged by RecoverIntervalTime; the name gives the unit as seconds, so 120 means
	/// two minutes between recoveries.
	/// </summary>
	private const int actionPointRecoverIntervalSec_g = 120;

	/// <summary>
	/// PlayerPrefsのキー
	/// </summary>
	private static readonly string hostSettingTypeKeyName_g = "HostName";
	/// <summary>
	/// PlayerPrefs key strings. loadPerfs reads these keys and the matching setters write them, so
	/// renaming one orphans the value already saved on a device and it falls back to the loadPerfs
	/// default.
	/// </summary>
	private static readonly string performanceTypeKeyName_g = "PerformanceTypeSetting";
	private static readonly string bgmSettingKeyName_g      = "BgmTypeSettting";
	private static readonly string voiceSettingKeyName_g    = "VoiceTypeSettting";
	private static readonly string clearCacheKeyName_g      = "ClearCacheFlag";
	private static readonly string guestIdKeyName_g         = "GuestId";

	/// <summary>
	/// Each group of three constants fills one settings_ entry (web, asset, IRC host). For this
	/// group the web host constant is also that entry's outer key.
	/// </summary>
	public static readonly string localWebServerHost_g    = "203.0.113.1";
	private static readonly string localAssetServerHost_g = "192.168.1.203/reno_n01";
	private static readonly string localIrcServerHost_g   = "192.168.8.20";

	public static readonly string local2WebServerHost_g   = "192.168.1.205";
	private static readonly string local2AssetServerHost_g = "192.168.1.205";
	private static readonly string local2IrcServerHost_g   = "192.168.1.205";

	public static readonly string devYmbgaWebServerHost_g   = "203.0.113.2";
	public static readonly string devYmbgaAssetServerHost_g = "203.0.113.3";
	public static readonly string devYmbgaIrcServerHost_g   = "203.0.113.4";

	public static readonly string devCyletixWebServerHost_g   = "203.0.113.5";
	public static readonly string devCyletixAssetServerHost_g = "203.0.113.5";
	public static readonly string devCyletixIrcServerHost_g   = "203.0.113.4";

	public static readonly string devFennefenInternalWebServerHost_g   = "172.18.200.212";
	public static readonly string devFennefenInternalAssetServerHost_g = "172.18.200.213";
	public static readonly string devFennefenInternalIrcServerHost_g   = "172.18.200.212";
	public static readonly string devFennefenInternalWebServerHost2_g  = "172.18.200.218:10480";
	public static readonly string devFennefenInternalWebServerHost3_g  = "172.18.200.219:10480";
	public static readonly string devFennefenInternalWebServerHost4_g  = "172.18.200.220:10480";
	public static readonly string devFennefenInternalWebServerHost5_g  = "172.18.200.221";
	public static readonly string devFennefenInternalWebServerHost6_g  = "172.18.200.225";

	public static readonly string devFennefenNTTWebServerHost_g        = "203.0.113.6";

	public static readonly string devMixiWebServerHost_g        = "203.0.113.7";
	public static readonly string devMixiAssetServerHost_g		= "203.0.113.7";
	public static readonly string devMixiIrcServerHost_g		= "203.0.113.7";

	public static readonly string devWebServerHost_g     = "203.0.113.8";
	private static readonly string devAssetServerHost_g = "203.0.113.8";
	private static readonly string devIrcServerHost_g    = "203.0.113.4";

	public static readonly string devWeb2ServerHost_g     = "203.0.113.9";
	private static readonly string devWeb2AssetServerHost_g = "203.0.113.9";
	private static readonly string devWeb2IrcServerHost_g    = "203.0.113.9";

	public static readonly string devWeb3ServerHost_g     = "203.0.113.10";
	private static readonly string devWeb3AssetServerHost_g = "203.0.113.10";
	private static readonly string devWeb3IrcServerHost_g    = "203.0.113.10";

	public static readonly string devKVM1WebServerHost_g     = "203.0.113.11";
	private static readonly string devKVM1AssetServerHost_g  = "203.0.113.11";
	private static readonly string devKVM1IrcServerHost_g    = "203.0.113.11";

	public static readonly string devKVM3WebServerHost_g     = "203.0.113.12";
	private static readonly string devKVM3AssetServerHost_g  = "203.0.113.12";
	private static readonly string devKVM3IrcServerHost_g    = "203.0.113.12";

	/// <summary>
	/// The stage groups have no IRC constant of their own; all three stage entries in settings_
	/// share stageIrcServerHost_g.
	/// </summary>
	public static readonly string stageWebServerHost_g   = "stage-game-sp.game-dev.example";
	private static readonly string stageAssetServerHost_g = "stage-client-sp.game-dev.example";

	public static readonly string stagePCWebServerHost_g   = "stage-game.game-dev.example";
	private static readonly string stagePCAssetServerHost_g = "stage-client.game-dev.example";

	public static readonly string stage2PCWebServerHost_g   = "stage2-game.game-dev.example";
	private static readonly string stage2PCAssetServerHost_g = "stage2-client.game-dev.example";

	private static readonly string stageIrcServerHost_g   = "203.0.113.13";

	private static readonly string pubWebServerHost_g   = "game-title2-sp.publisher.example";
	private static readonly string pubAssetServerHost_g = "client-title2.publisher.example";
	private static readonly string pubIrcServerHost_g   = "chat-title2.publisher.example";
	public	static readonly string pubLoginMobileUrl    = "https://www.publisher.example/openid/openid_redi/mobile_openid/oni";
	public	static readonly string pubLoginUrl          = "https://www.publisher.example/member/login/oni";

	private static readonly string pubMixiWebServerHost_g   = "exam001-game.game-dev.example";
	private static readonly string pubMixiAssetServerHost_g = "exam001-client.game-dev.example";
	private static readonly string pubMixiIrcServerHost_g   = "exam001-chat.game-dev.example";

	/// <summary>
	/// Holds the same string as pubMixiAssetServerHost_g, so this public value equals one of the
	/// settings_ outer keys and can be passed to setup(string) directly.
	/// </summary>
	public	static readonly string stage2WebServerHost_g    = pubMixiAssetServerHost_g;

	/// <summary>
	/// pubYmbgaAssetServerHost_g is the host that setup(string) substitutes for an unknown host
	/// name when Container is ContainerType.ymbga.
	/// </summary>
	private static readonly string pubYmbgaWebServerHost_g   = "mbga-game.game-live.example";
	private static readonly string pubYmbgaAssetServerHost_g = "mbga-client.game-live.example";
	private static readonly string pubYmbgaIrcServerHost_g   = "mbga-chat.game-live.example";

	/// <summary>
	/// 請求先情報
	/// </summary>
	private static readonly string webHostKeyName_g   = "web";
	/// <summary>
	/// Inner key names for every settings_ entry. bootModeKeyName_g is also the value that
	/// IsDebugMode compares against, so an entry whose boot mode is "dev" counts as debug.
	/// </summary>
	private static readonly string assetHostKeyName_g = "asset";
	private static readonly string ircHostKeyName_g   = "irc";
	private static readonly string ircPasswordKeyName_g = "ircPass";
	private static readonly string bootModeKeyName_g  = "dev";
	private static readonly string cacheModeKeyName_g = "cache";

	public static readonly string invalidCharaCode_g = @"[\u0000-\u007F\u203E\uFF61-\uFF9F\uFFE5\uFF03-\uFF06\uFF0A\uFF20\u00A7¥\u00A5\u00AF\u3000\u2002-\u200B\u202F\uD800-\uDBFF\uDC00-\uDCFF\u263A\u261D\u270A-\u270C\u2728\u2754\u2755\u2764]";

	/// <summary>
	/// IrcPorts returns this same array reference, so a caller that writes into the returned array
	/// changes the ports for everyone. Because the field is public and serialized, a value set in
	/// the Inspector replaces this initializer.
	/// </summary>
	public	int[] ircPorts_ = { 6667, 6668 };
	/// <summary>
	/// Copied into every settings_ entry under ircPasswordKeyName_g. IrcPassword reads the copy in
	/// the active entry, not this constant.
	/// </summary>
	public  static readonly string ircPassword_g = "IRC_PASSWORD_PLACEHOLDER";
	/// <summary>
	/// Public serialized fields, so values set in the Unity Inspector replace these initializers at
	/// load time.
	/// </summary>
	public  float webRequestTimeOut_ = 30.0f;
	public  float downloadTimeOut_   = 30.0f;
	public  bool isForceDisconnect_  = false;

	/// <summary>
	/// ネカフェ用
	/// </summary>
	private static readonly string netcafeGameId_g        = "NETCAFE_GAME_ID_PLACEHOLDER";
	/// <summary>
	/// Read only through NetCafeGameId and NetCafePassPhraseKey. Which tool URL is returned depends
	/// on IsDebugMode, as handled by NetCafeToolURL.
	/// </summary>
	private static readonly string netcafePassPhraseKey_g = "NETCAFE_PASSPHRASE_KEY_PLACEHOLDER";
	public  static readonly string netcafeToolURL_g       = "https://www.paynetcafe.com/contents/timetool/";
	public  static readonly string netcafeDevToolURL_g    = "http://test.paynetcafe.com/contents/timetool/";

	/// <summary>
	/// Public and serialized, so the Inspector can replace this default. Language reads and writes
	/// it directly.
	/// </summary>
	public string language_ = "jp";
	/// <summary>
	/// none is the default value. setup resets Container to it, and setContainer falls back to it
	/// for any name it does not recognise.
	/// </summary>
	public enum ContainerType
	{
		none,
		dev,
		cog,
		nhn,
		msn,
		nico,
		mixi,
		ymbga,
		cyletix,
		yahoo,
	}

	/// <summary>
	/// Used only by setContainer. It has no entry for "none" or "dev", so those strings, like any
	/// unlisted string, resolve to ContainerType.none.
	/// </summary>
	private static readonly Dictionary<string, ContainerType> containerTypeTable_g = new Dictionary<string, ContainerType>
	{
		{ "cog",   ContainerType.cog   },
		{ "nhn",   ContainerType.nhn   },
		{ "msn",   ContainerType.msn   },
		{ "nico",  ContainerType.nico  },
		{ "mixi",  ContainerType.mixi  },
		{"ymbga",  ContainerType.ymbga  },
		{ "cyletix", ContainerType.cyletix },
		{ "yahoo", ContainerType.yahoo },
	};

	/// <summary>
	/// Has one entry for every ContainerType member, so ContainerName always finds a value. none is
	/// shown as "guest".
	/// </summary>
	public static readonly Dictionary<ContainerType, string> containerTypeNameTable_g = new Dictionary<ContainerType, string>
	{
		{ ContainerType.none,  "guest" },
		{ ContainerType.dev,   "dev"   },
		{ ContainerType.cog,   "cog"   },
		{ ContainerType.nhn,   "nhn"   },
		{ ContainerType.msn,   "msn"   },
		{ ContainerType.nico,  "nico"  },
		{ ContainerType.mixi,  "mixi"  },
		{ ContainerType.ymbga, "ymbga" },
		{ ContainerType.cyletix, "cyletix" },
		{ ContainerType.yahoo, "yahoo" },
	};

	/// <summary>
	/// Values beginning with "http" are absolute URLs, and the rest are bare words such as "shop".
	/// IsNonPopupContainer tells the two kinds apart with StartsWith("http"), so a new value's form
	/// decides that flag.
	/// </summary>
	private static readonly Dictionary<ContainerType, string> containerCreditChargeURLTable_g = new Dictionary<ContainerType, string>
	{
		{ ContainerType.none,  "http://www.publisher.example/platform/gamelogin_chk" },
		{ ContainerType.dev,   "http://www.publisher.example/platform/gamelogin_chk" },
		{ ContainerType.cog,   "http://www.publisher.example/platform/gamelogin_chk" },
		{ ContainerType.nhn,   "http://www.publisher.example/platform/gamelogin_chk" },
		{ ContainerType.msn,   "http://www.publisher.example/platform/gamelogin_chk" },
		{ ContainerType.nico,  "http://www.publisher.example/platform/gamelogin_chk" },
		{ ContainerType.mixi,  "shop"                                             },
		{ ContainerType.ymbga, "shop"                                             },
		{ ContainerType.cyletix, "http://title.portal.example/sp/gadget/shop/index.html" },
		{ ContainerType.yahoo, "http://ygame-members.game-live.example/sp/shop/index.html" },
	};

	/// <summary>
	/// Chosen by CreditChargeURL instead of the live table when IsDebugMode is true. It matches the
	/// live table in every entry except one.
	/// </summary>
	private static readonly Dictionary<ContainerType, string> containerCreditChargeDevURLTable_g = new Dictionary<ContainerType, string>
	{
		{ ContainerType.none,  "http://www.publisher.example/platform/gamelogin_chk" },
		{ ContainerType.dev,   "http://www.publisher.example/platform/gamelogin_chk" },
		{ ContainerType.cog,   "http://www.publisher.example/platform/gamelogin_chk" },
		{ ContainerType.nhn,   "http://www.publisher.example/platform/gamelogin_chk" },
		{ ContainerType.msn,   "http://www.publisher.example/platform/gamelogin_chk" },
		{ ContainerType.nico,  "http://www.publisher.example/platform/gamelogin_chk" },
		{ ContainerType.mixi,  "shop"                                             },
		{ ContainerType.ymbga, "shop"                                             },
		{ ContainerType.cyletix, "http://title.portal.example/sp/gadget/shop/index.html"      },
		{ ContainerType.yahoo, "http://debug-ygame-members.game-dev.example/sp/shop/index.html" },
	};

	/// <summary>
	/// Looked up by MemberSiteURL with Container as the key. As in the credit table, some values
	/// are bare words rather than URLs.
	/// </summary>
	private static readonly Dictionary<ContainerType, string> containerMemberSiteURLTable_g = new Dictionary<ContainerType, string>
	{
		{ ContainerType.none,  "http://title.publisher.example/" },
		{ ContainerType.dev,   "http://title.publisher.example/" },
		{ ContainerType.cog,   "http://title.publisher.example/" },
		{ ContainerType.nhn,   "http://title.publisher.example/" },
		{ ContainerType.msn,   "http://title.publisher.example/" },
		{ ContainerType.nico,  "http://title.publisher.example/" },
		{ ContainerType.mixi,  "members"                   },
		{ ContainerType.ymbga, "members"                   },
		{ ContainerType.cyletix, "http://title.portal.example/sp/gadget/top/index.html" },
		{ ContainerType.yahoo, "http://ygame-members.game-live.example/" },
	};

	/// <summary>
	/// Read by HelpSiteURL with Container as the key. Values are either full URLs or the bare word
	/// "help".
	/// </summary>
	private static readonly Dictionary<ContainerType, string> containerHelpSiteURLTable_g = new Dictionary<ContainerType, string>
	{
		{ ContainerType.none,  "http://title.publisher.example/manuals/index.html" },
		{ ContainerType.dev,   "http://title.publisher.example/manuals/index.html" },
		{ ContainerType.cog,   "http://title.publisher.example/manuals/index.html" },
		{ ContainerType.nhn,   "http://title.publisher.example/manuals/index.html" },
		{ ContainerType.msn,   "http://title.publisher.example/manuals/index.html" },
		{ ContainerType.nico,  "http://title.publisher.example/manuals/index.html" },
		{ ContainerType.mixi,  "help"                                         },
		{ ContainerType.ymbga, "help"                                         },
		{ ContainerType.cyletix, "http://title.portal.example/sp/manual/index.html" },
		{ ContainerType.yahoo, "http://ygame-members.game-live.example/sp/manual/index.html" },
	};

	// 投稿サーバ用
	private static readonly string imageUploderDebugURL_g = "http://debug-members.game-dev.example/prg/ssbbs_api/ssapi.php";
	/// <summary>
	/// Live endpoint, returned by ImageUploaderURL when IsDebugMode is false; the debug variant
	/// above is used otherwise.
	/// </summary>
	private static readonly string imageUploderURL_g      = "http://members.game-live.example/prg/ssbbs_api/ssapi.php";
	/// <summary>
	/// These preview URLs end in "id=", so the caller must append the post id to produce a usable
	/// address.
	/// </summary>
	private static readonly string imageUploderPreviewDebugURL_g = "http://debug-members.game-dev.example/prg/ssbbs/detail.php?id=";
	private static readonly string imageUploderPreviewURL_g      = "http://members.game-live.example/prg/ssbbs/detail.php?id=";

	/// <summary>
	/// Read by InvitationCodeInputPreviewURL. Its contents are identical to
	/// containerInvitationRewardPreviewURLTable_g, but the two can be changed independently.
	/// </summary>
	private static readonly Dictionary<ContainerType, string> containerInvitationCodeInputPreviewURLTable_g = new Dictionary<ContainerType, string>
	{
		{ ContainerType.none,  "https://event.publisher.example/oni/onitomo/" },
		{ ContainerType.dev,   "https://event.publisher.example/oni/onitomo/" },
		{ ContainerType.cog,   "https://event.publisher.example/oni/onitomo/" },
		{ ContainerType.nhn,   "https://event.publisher.example/oni/onitomo/" },
		{ ContainerType.msn,   "https://event.publisher.example/oni/onitomo/" },
		{ ContainerType.nico,  "https://event.publisher.example/oni/onitomo/" },
		{ ContainerType.mixi,  "onitomo" },
		{ ContainerType.ymbga, "onitomo" },
		{ ContainerType.cyletix, "onitomo" },
		{ ContainerType.yahoo, "onitomo" },
	};

	private static readonly Dictionary<ContainerType, string> containerInvitationRewardPreviewURLTable_g = new Dictionary<ContainerType, string>
	{
		{ ContainerType.none,  "https://event.publisher.example/oni/onitomo/" },
		{ ContainerType.dev,   "https://event.publisher.example/oni/onitomo/" },
		{ ContainerType.cog,   "https://event.publisher.example/oni/onitomo/" },
		{ ContainerType.nhn,   "https://event.publisher.example/oni/onitomo/" },
		{ ContainerType.msn,   "https://event.publisher.example/oni/onitomo/" },
		{ ContainerType.nico,  "https://event.publisher.example/oni/onitomo/" },
		{ ContainerType.mixi,  "onitomo" },
		{ ContainerType.ymbga, "onitomo" },
		{ ContainerType.cyletix, "onitomo" },
		{ ContainerType.yahoo, "onitomo" },
	};

	/// <summary>
	/// Read by QAURL with Container as the key. One container points to a different host; every
	/// other entry shares the same URL.
	/// </summary>
	private static readonly Dictionary<ContainerType, string> containerQAURLTable_g = new Dictionary<ContainerType, string>
	{
		{ ContainerType.none,  "http://cog-members.game-live.example/sp/support/qa/index.html" },
		{ ContainerType.dev,   "http://cog-members.game-live.example/sp/support/qa/index.html" },
		{ ContainerType.cog,   "http://cog-members.game-live.example/sp/support/qa/index.html" },
		{ ContainerType.nhn,   "http://hangame-members.game-live.example/sp/manual/index.html" },
		{ ContainerType.msn,   "http://cog-members.game-live.example/sp/support/qa/index.html" },
		{ ContainerType.nico,  "http://cog-members.game-live.example/sp/support/qa/index.html" },
		{ ContainerType.mixi,  "http://cog-members.game-live.example/sp/support/qa/index.html" },
		{ ContainerType.ymbga, "http://cog-members.game-live.example/sp/support/qa/index.html" },
		{ ContainerType.cyletix, "http://cog-members.game-live.example/sp/support/qa/index.html" },
	};

	private static readonly Dictionary<ContainerType, string> containerPrivacyURLTable_g = new Dictionary<ContainerType, string>
	{
		{ ContainerType.none,  "http://cog-members.game-live.example/sp/support/privacy.html" },
		{ ContainerType.dev,   "http://cog-members.game-live.example/sp/support/privacy.html" },
		{ ContainerType.cog,   "http://cog-members.game-live.example/sp/support/privacy.html" },
		{ ContainerType.nhn,   "http://hangame-members.game-live.example/sp/support/privacy.html" },
		{ ContainerType.msn,   "http://cog-members.game-live.example/sp/support/privacy.html" },
		{ ContainerType.nico,  "http://cog-members.game-live.example/sp/support/privacy.html" },
		{ ContainerType.mixi,  "http://cog-members.game-live.example/sp/support/privacy.html" },
		{ ContainerType.ymbga, "http://cog-members.game-live.example/sp/support/privacy.html" },
		{ ContainerType.cyletix, "http://cog-members.game-live.example/sp/support/privacy.html" },
	};

	private static readonly Dictionary<ContainerType, string> containerRuleURLTable_g = new Dictionary<ContainerType, string>
	{
		{ ContainerType.none,  "http://cog-members.game-live.example/sp/support/rule.html" },
		{ ContainerType.dev,   "http://cog-members.game-live.example/sp/support/rule.html" },
		{ ContainerType.cog,   "http://cog-members.game-live.example/sp/support/rule.html" },
		{ ContainerType.nhn,   "http://hangame-members.game-live.example/sp/support/rule.html" },
		{ ContainerType.msn,   "http://cog-members.game-live.example/sp/support/rule.html" },
		{ ContainerType.nico,  "http://cog-members.game-live.example/sp/support/rule.html" },
		{ ContainerType.mixi,  "http://cog-members.game-live.example/sp/support/rule.html" },
		{ ContainerType.ymbga, "http://cog-members.game-live.example/sp/support/rule.html" },
		{ ContainerType.cyletix, "http://cog-members.game-live.example/sp/support/rule.html" },
	};

	private static readonly Dictionary<ContainerType, string> containerLicenseURLTable_g = new Dictionary<ContainerType, string>
	{
		{ ContainerType.none,  "http://cog-members.game-live.example/sp/support/license.html" },
		{ ContainerType.dev,   "http://cog-members.game-live.example/sp/support/license.html" },
		{ ContainerType.cog,   "http://cog-members.game-live.example/sp/support/license.html" },
		{ ContainerType.nhn,   "http://hangame-members.game-live.example/sp/support/license.html" },
		{ ContainerType.msn,   "http://cog-members.game-live.example/sp/support/license.html" },
		{ ContainerType.nico,  "http://cog-members.game-live.example/sp/support/license.html" },
		{ ContainerType.mixi,  "http://cog-members.game-live.example/sp/support/license.html" },
		{ ContainerType.ymbga, "http://cog-members.game-live.example/sp/support/license.html" },
		{ ContainerType.cyletix, "http://cog-members.game-live.example/sp/support/license.html" },
	};

	private static readonly Dictionary<ContainerType, string> containerEventPageURLTable_g = new Dictionary<ContainerType, string>
	{
		{ ContainerType.none,  "http://cog-members.game-live.example/sp/information_sindex/index.php?in_game_flg=1&campaign_flg=1" },
		{ ContainerType.dev,   "http://cog-members.game-live.example/sp/information_sindex/index.php?in_game_flg=1&campaign_flg=1" },
		{ ContainerType.cog,   "http://cog-members.game-live.example/sp/information_sindex/index.php?in_game_flg=1&campaign_flg=1" },
		{ ContainerType.nhn,   "http://hangame-members.game-live.example/sp/information_sindex/index.php?in_game_flg=1&campaign_flg=1" },
		{ ContainerType.msn,   "http://cog-members.game-live.example/sp/information_sindex/index.php?in_game_flg=1&campaign_flg=1" },
		{ ContainerType.nico,  "http://cog-members.game-live.example/sp/information_sindex/index.php?in_game_flg=1&campaign_flg=1" },
		{ ContainerType.mixi,  "http://cog-members.game-live.example/sp/information_sindex/index.php?in_game_flg=1&campaign_flg=1" },
		{ ContainerType.ymbga, "http://cog-members.game-live.example/sp/information_sindex/index.php?in_game_flg=1&campaign_flg=1" },
		{ ContainerType.cyletix, "http://cog-members.game-live.example/sp/information_sindex/index.php?in_game_flg=1&campaign_flg=1" },
	};

	/// <summary>
	/// A relative path with no scheme or host. Nothing in this class prefixes it with a host.
	/// </summary>
	public static readonly string InquiryUrl = "server/inquiry.php";
	/// <summary>
	/// Upper-case container labels returned by ContainerName_Inquiry for the current Container.
	/// </summary>
	private static readonly Dictionary<ContainerType, string> containerTypeNameInquiryTable_g =
		new Dictionary<ContainerType, string>
		{
		{ ContainerType.none,  "NA" },
		{ ContainerType.dev,   "DEV" },
		{ ContainerType.cog,   "COG" },
		{ ContainerType.nhn,   "NHN" },
		{ ContainerType.msn,   "MSN" },
		{ ContainerType.nico,  "NICO" },
		{ ContainerType.mixi,  "MIXI" },
		{ ContainerType.ymbga,  "YMBGA" },
		{ ContainerType.cyletix, "CYLETIX" },
		};

	public static readonly string MaintenanceUrl_g = "http://cog-members.game-live.example/sp/information_sindex/maintenance.html";
	/// <summary>
	/// Returned by the static Platform property. No code in this class changes it at runtime.
	/// </summary>
	private static readonly string platform_g = "android";

	/// <summary>
	/// Readonly fields set once in the constructor, so ScreenSize reports the screen size at
	/// construction time, not the current size.
	/// </summary>
	public readonly int screenWidth_;
	public readonly int screenHeight_;
	/// <summary>
	/// Default account id until AccountId is assigned. storeCookie sends the AccountId of the
	/// ServiceLocator instance, which may not be this default.
	/// </summary>
	public string accountId_ = "AlmetixDev1";
	/// <summary>
	/// Holds the public asset host until setup replaces it with the value from AppWrapper.getHost.
	/// </summary>
	public string hostName_ = pubAssetServerHost_g;
	public string guestId_;

	/// <summary>
	/// Points at one inner dictionary of settings_, not a copy, so SetDebugMode edits that host's
	/// entry in place. It stays null until setup runs, and every host-based property fails before
	/// then.
	/// </summary>
	private Dictionary<string, object> settingTable_;
	private PerformanceType performanceType_;
	/// <summary>
	/// The On initializer does not survive: loadPerfs, called from setup, overwrites it and
	/// defaults to Off when nothing has been saved.
	/// </summary>
	private SwitchType bgmSetting_ = SwitchType.On;
	private ContainerType containerType_;
	private string playerId_ = "hoge";
	private bool isLocalDevelopMode_;
	private LayoutType layoutType_ = LayoutType.Low;
	private SwitchType voiceSetting_;
	private bool bPublicReleaseVersion_;
	private bool debugGetQuestCompleteFlags_;

	/// <summary>
	/// Outer key is a host name, and each inner dictionary holds that host's web, asset, IRC,
	/// password, boot-mode ("dev" or "pub") and cache settings. Most entries are keyed by their web
	/// host constant, but some are keyed by their asset host constant, so lookups must use
	/// whichever constant is the key. Each entry builds its own CacheAuthorizer, so cache state is
	/// separate for each host.
	/// </summary>
	private readonly Dictionary<string, Dictionary<string, object>> settings_ =
		new Dictionary<string, Dictionary<string, object>>
		{
			{
				localWebServerHost_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   localWebServerHost_g   },
					{ assetHostKeyName_g, localAssetServerHost_g },
					{ ircHostKeyName_g,   localIrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "dev"                  },
					{ cacheModeKeyName_g, new CacheAuthorizer()  },
				}
			},
			{
				local2WebServerHost_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   local2WebServerHost_g  },
					{ assetHostKeyName_g, local2AssetServerHost_g},
					{ ircHostKeyName_g,   local2IrcServerHost_g  },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "dev"                  },
					{ cacheModeKeyName_g, new CacheAuthorizer()  },
				}
},
			{
				devYmbgaWebServerHost_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   devYmbgaWebServerHost_g   },
					{ assetHostKeyName_g, devYmbgaAssetServerHost_g },
					{ ircHostKeyName_g,   devYmbgaIrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "dev"                     },
					{ cacheModeKeyName_g, new CacheAuthorizer()     },
				}
			},
			{
				devCyletixWebServerHost_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   devCyletixWebServerHost_g   },
					{ assetHostKeyName_g, devCyletixAssetServerHost_g },
					{ ircHostKeyName_g,   devCyletixIrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "dev"                     },
					{ cacheModeKeyName_g, new CacheAuthorizer()     },
				}
			},
			{
				devFennefenInternalAssetServerHost_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   devFennefenInternalWebServerHost_g   },
					{ assetHostKeyName_g, devFennefenInternalAssetServerHost_g },
					{ ircHostKeyName_g,   devFennefenInternalIrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "dev"                              },
					{ cacheModeKeyName_g, new CacheAuthorizer()              },
				}
			},
			{
				devFennefenInternalWebServerHost2_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   devFennefenInternalWebServerHost2_g  },
					{ assetHostKeyName_g, devFennefenInternalWebServerHost6_g  },
					{ ircHostKeyName_g,   devFennefenInternalIrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "dev"                              },
					{ cacheModeKeyName_g, new CacheAuthorizer()              },
				}
			},
			{
				devFennefenInternalWebServerHost3_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   devFennefenInternalWebServerHost3_g  },
					{ assetHostKeyName_g, devFennefenInternalWebServerHost6_g  },
					{ ircHostKeyName_g,   devFennefenInternalIrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "dev"                              },
					{ cacheModeKeyName_g, new CacheAuthorizer()              },
				}
			},
			{
				devFennefenInternalWebServerHost4_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   devFennefenInternalWebServerHost4_g  },
					{ assetHostKeyName_g, devFennefenInternalWebServerHost6_g  },
					{ ircHostKeyName_g,   devFennefenInternalIrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "dev"                              },
					{ cacheModeKeyName_g, new CacheAuthorizer()              },
				}
			},
			{
				devFennefenInternalWebServerHost5_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   devFennefenInternalWebServerHost5_g  },
					{ assetHostKeyName_g, devFennefenInternalWebServerHost5_g  },
					{ ircHostKeyName_g,   devFennefenInternalIrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "dev"                              },
					{ cacheModeKeyName_g, new CacheAuthorizer()              },
				}
			},
			{
				devFennefenInternalWebServerHost6_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   devFennefenInternalWebServerHost6_g  },
					{ assetHostKeyName_g, devFennefenInternalWebServerHost6_g  },
					{ ircHostKeyName_g,   devFennefenInternalIrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "dev"                              },
					{ cacheModeKeyName_g, new CacheAuthorizer()              },
				}
			},
{
				devFennefenNTTWebServerHost_g,
					new Dictionary<string, object>
					{
						{ webHostKeyName_g,   devFennefenNTTWebServerHost_g   },
						{ assetHostKeyName_g, devFennefenNTTWebServerHost_g },
						{ ircHostKeyName_g,   devFennefenNTTWebServerHost_g   },
						{ ircPasswordKeyName_g,   ircPassword_g},
						{ bootModeKeyName_g,  "dev"                              },
						{ cacheModeKeyName_g, new CacheAuthorizer()              },
					}
			},

			{
				devWebServerHost_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   devWebServerHost_g   },
					{ assetHostKeyName_g, devAssetServerHost_g },
					{ ircHostKeyName_g,   devIrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "dev"                },
					{ cacheModeKeyName_g, new CacheAuthorizer()},
				}
			},
			{
				devMixiAssetServerHost_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   devMixiWebServerHost_g   },
					{ assetHostKeyName_g, devMixiAssetServerHost_g	},
					{ ircHostKeyName_g,   devMixiIrcServerHost_g	},
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "dev"                },
					{ cacheModeKeyName_g, new CacheAuthorizer()},
				}
			},
			{
				devWeb2ServerHost_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   devWeb2ServerHost_g   },
					{ assetHostKeyName_g, devWeb2AssetServerHost_g },
					{ ircHostKeyName_g,   devWeb2IrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "dev"                },
					{ cacheModeKeyName_g, new CacheAuthorizer()},
				}
			},
			{
				devWeb3ServerHost_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   devWeb3ServerHost_g   },
					{ assetHostKeyName_g, devWeb3AssetServerHost_g },
					{ ircHostKeyName_g,   devWeb3IrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "dev"                },
					{ cacheModeKeyName_g, new CacheAuthorizer()},
				}
			},
			{
				devKVM1WebServerHost_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   devKVM1WebServerHost_g   },
					{ assetHostKeyName_g, devKVM1AssetServerHost_g },
					{ ircHostKeyName_g,   devKVM1IrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "dev"                }, 
					{ cacheModeKeyName_g, new CacheAuthorizer()},
				}
			},
			{
				devKVM3WebServerHost_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   devKVM3WebServerHost_g   },
					{ assetHostKeyName_g, devKVM3AssetServerHost_g },
					{ ircHostKeyName_g,   devKVM3IrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "dev"                }, 
					{ cacheModeKeyName_g, new CacheAuthorizer()},
				}
			},
			{
				stageWebServerHost_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   stageWebServerHost_g },
					{ assetHostKeyName_g, stageAssetServerHost_g },
					{ ircHostKeyName_g,   stageIrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "pub"                },
					{ cacheModeKeyName_g, new CacheAuthorizer()},
				}
			},
			{
				stagePCWebServerHost_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   stagePCWebServerHost_g   },
					{ assetHostKeyName_g, stagePCAssetServerHost_g },
					{ ircHostKeyName_g,   stageIrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "pub"                },
					{ cacheModeKeyName_g, new CacheAuthorizer()},
				}
			},
			{
				stage2PCWebServerHost_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   stage2PCWebServerHost_g   },
					{ assetHostKeyName_g, stage2PCAssetServerHost_g },
					{ ircHostKeyName_g,   stageIrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "pub"                },
					{ cacheModeKeyName_g, new CacheAuthorizer()},
				}
			},

			{
				pubAssetServerHost_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   pubWebServerHost_g   },
					{ assetHostKeyName_g, pubAssetServerHost_g },
					{ ircHostKeyName_g,   pubIrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "pub"                },
					{ cacheModeKeyName_g, new CacheAuthorizer()},
				}
			},

			{
				pubMixiAssetServerHost_g,
				new Dictionary<string, object>
				{
					{ webHostKeyName_g,   pubMixiWebServerHost_g   },
					{ assetHostKeyName_g, pubMixiAssetServerHost_g },
					{ ircHostKeyName_g,   pubMixiIrcServerHost_g   },
					{ ircPasswordKeyName_g,   ircPassword_g},
					{ bootModeKeyName_g,  "pub"                    },
					{ cacheModeKeyName_g, new CacheAuthorizer()    },
				}
			},
		};

	public static readonly string jsonFilePath_g =
		"file://" + Application.dataPath + "/../../../table/json/";
	public static readonly string msgpackFilePath_g = 
		"file://" + Application.dataPath + "/../../../table/msgpack/";


	/// <summary>
	/// constructor
	/// </summary>
	public Configs()
	{
		// Snapshot only. ScreenWidth and ScreenHeight read Screen again on every call, and can
		// differ from ScreenSize if the resolution changes.
		screenWidth_  = Screen.width;
		screenHeight_ = Screen.height;
	}
	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
		// Because Awake runs setup, every property that reads settingTable_ works only after this
		// component has awoken.
		setup();
	}
	/// <summary>
	/// PlayerPrefabsから設定情報をロードする
	/// </summary>
	public void loadPerfs()
	{
		// Assigns the fields directly instead of using the property setters, so
		// QualitySettings.vSyncCount is not applied here and nothing is written back. Missing keys
		// default to Low, Off, Off and an empty guest id.
		performanceType_ = (PerformanceType)PlayerPrefs.GetInt(performanceTypeKeyName_g, (int)PerformanceType.Low);
		bgmSetting_      = (SwitchType)PlayerPrefs.GetInt(bgmSettingKeyName_g, (int)SwitchType.Off);
		voiceSetting_    = (SwitchType)PlayerPrefs.GetInt(voiceSettingKeyName_g, (int)SwitchType.Off);
		guestId_         = PlayerPrefs.GetString(guestIdKeyName_g, string.Empty);
	}
	/// <summary>
	/// setup
	/// </summary>
	private void setup()
	{
		// Order matters. IsPublicReleaseVersion is set to false before the host is read, so its
		// setter does not replace hostName_, and the value from AppWrapper.getHost decides the
		// active entry.
		RevisionNo = 31295;
		ServerRevisionNo = 31295;
		ClientRevisionNo = 31239;
		TableRevisionNo = 31286;
		IsPublicReleaseVersion = false;
		hostName_ = AppWrapper.getHost();
		// AppWrapper.getHost must return one of the settings_ outer keys, because the Dictionary
		// indexer throws KeyNotFoundException for a missing key.
		settingTable_ = settings_[hostName_];
		loadPerfs();
		// Every startup begins with no container. setContainer or the Container setter must run
		// before URL lookups that depend on a specific container.
		containerType_ = ContainerType.none;

		// Layout is chosen once from the screen height. A height of 600 gives Low, exactly 640
		// gives Mid, and 1080 gives Hi, which switches ScreenWidth, ScreenHeight and ScreenBias to
		// their scaled formulas.
		if (Screen.height < 640)
		{
			Layout = LayoutType.Low;
		} else if (Screen.height == 640)
		{
			Layout = LayoutType.Mid;
		}
		else
		{
			Layout = LayoutType.Hi;
		}
	}
	private void printLog(string logString, string stackTrace, LogType type)
	{

	}
	/// <summary>
	/// APIサーバのセットアップ
	/// </summary>
	/// <param name="hostName"></param>
	public void setup(string hostName)
	{
		// An unrecognised host name is replaced with one of the two public asset host constants,
		// chosen by the current Container. The code then indexes settings_ with the result.
		if (!settings_.ContainsKey(hostName))
		{
			if (Container == ContainerType.ymbga)
			{
				hostName = pubYmbgaAssetServerHost_g;
			}
			else
			{
				hostName = pubAssetServerHost_g;
			}
		}
		hostName_ = hostName;
		settingTable_ = settings_[hostName_];
		// Runs setup on the CacheAuthorizer owned by the newly active entry, not on the previous
		// host's authorizer.
		Cache.setup();
	}
	/// <summary>
	/// APIサーバのURL
	/// </summary>
	public string ServerBase
	{
		get
		{
			// Casts the object stored under "web" in the active entry; every settings_ entry
			// stores a string there.
			return (string)settingTable_[webHostKeyName_g];
		}
	}
	/// <summary>
	/// アセットサーバのURL
	/// </summary>
	public string DownloadsBase
	{
		get
		{
			return (string)settingTable_[assetHostKeyName_g];
		}
	}
	/// <summary>
	/// IRCサーバのURL
	/// </summary>
	public string IrcBase
	{
		get
		{
			return (string)settingTable_[ircHostKeyName_g];
		}
	}
	/// <summary>
	/// IRCサーバのポート番号
	/// </summary>
	public int[] IrcPorts
	{
		get
		{
			return ircPorts_;
		}
	}
	/// <summary>
	/// IRC password  getter
	/// </summary>
	public string IrcPassword
	{
		get
		{
			// Reads the per-entry copy, so changing ircPassword_g alone does not change what is
			// returned for an entry that already exists.
			return (string)settingTable_[ircPasswordKeyName_g];
		}
	}
	/// <summary>
	/// アセットのキャッシュ情報
	/// </summary>
	public CacheAuthorizer Cache
	{
		get
		{
			// Each host has its own instance, so switching host through setup(string) or
			// IsPublicReleaseVersion also switches which cache object is returned.
			return (CacheAuthorizer)settingTable_[cacheModeKeyName_g];
		}
	}
	/// <summary>
	/// デバッグモードかどうか
	/// </summary>
	public bool IsDebugMode
	{
		get
		{
			// Compares the entry's boot-mode value with the literal "dev" (the same string as the
			// key name). The value "pub" and any other string therefore mean not debug.
			return (string)settingTable_[bootModeKeyName_g] == bootModeKeyName_g;
		}
	}
	/// <summary>
	/// デバッグモードを設定する
	/// </summary>
	/// <param name="str"></param>
	public void SetDebugMode(string str)
	{
		// Writes into the shared inner dictionary of the active host. The change stays with that
		// host's entry for the life of this object, even if another host is selected and then this
		// one again.
		settingTable_[bootModeKeyName_g] = str;
	}
	/// <summary>
	/// 接続先
	/// </summary>
	public string HostName
	{
		get
		{
			return hostName_;
		}
	}
	/// <summary>
	/// 設定されている言語
	/// </summary>
	public string Language
	{
		get
		{
			return language_;
		}
		set
		{
			language_ = value;
		}
	}
	/// <summary>
	/// プラットフォーム名
	/// </summary>
	public static string Platform
	{
		get
		{
			return platform_g;
		}
	}
	/// <summary>
	/// accountId
	/// </summary>
	public string AccountId
	{
		get
		{
			return accountId_;
		}
		set
		{
			accountId_ = value;
		}
	}
	/// <summary>
	/// playerId
	/// </summary>
	public string PlayerId
	{
		get
		{
			return playerId_;
		}
		set
		{
			playerId_ = value;
		}
	}
	/// <summary>
	/// 縦横それぞれのスクリーンサイズを返す
	/// </summary>
	public Vector2 ScreenSize
	{
		get
		{
			// Built from the constructor snapshot, unlike ScreenWidth and ScreenHeight, which read
			// Screen live.
			return new Vector2(screenWidth_, screenHeight_);
		}
	}
	/// <summary>
	/// APの回復時間を返す
	/// </summary>
	public int RecoverIntervalTime
	{
		get
		{
			return actionPointRecoverIntervalSec_g;
		}
	}

	/// <summary>
	/// RevisionNo
	/// </summary>
	public int RevisionNo { get; set; }

	public int RevisionSpNo
	{
	    get
		{ return 5579; }
	}

	public string RevisionSpDate
	{
		get
		{ return "2014/01/10 19:46:57"; }
	}

	/// <summary>
	/// Reads the static version_g from RevisionSP each time the property is called.
	/// </summary>
	public string RevisionSpVersion
	{
		get
		{ return RevisionSP.version_g; }
	}

	/// <summary>
	/// TableRevisionNo
	/// </summary>
	public int TableRevisionNo { get; set; }

	/// <summary>
	/// ClientRevision
	/// </summary>
	public int ClientRevisionNo { get; set; }

	/// <summary>
	/// ServerRevisionNo
	/// </summary>
	public int ServerRevisionNo
	{
		get;
		set;
	}

	public bool IsStandAloneSetting
	{
		get
		{
			return false;
		}
	}

	public string GuestId
	{
		get
		{
			return guestId_;
		}
		set
		{
			// Assigning the value already held does nothing, which avoids a PlayerPrefs write and
			// Save. Otherwise the value is saved to disk first and then cached in guestId_.
			if (value == guestId_)
			{
				return;
			}
			PlayerPrefs.SetString(guestIdKeyName_g, value);
			PlayerPrefs.Save();
			guestId_ = value;
		}
	}

	public void storeCookie()
	{
		// Pulls the token and its update time from the WebApiClient registered with
		// ServiceLocator, then forwards them to the two-argument overload.
		string token          = ServiceLocator<WebApiClient>.Instance.Token;
		int    token_up_time  = ServiceLocator<WebApiClient>.Instance.TokenUpdateTime;
		storeCookie(token, token_up_time);
	}

	public void storeCookie(string token, int updateTime)
	{
		Hashtable json = new Hashtable();
		// Uses AccountId from the ServiceLocator instance of Configs, while the host comes from
		// this object's hostName_. The two agree only if this object is the registered instance.
		json.Add("id", ServiceLocator<Configs>.Instance.AccountId);
		json.Add("token", token);
		json.Add("now", updateTime);
		json.Add("host", hostName_);

		string jsonText     = MiniJSON.JsonEncode(json);
		// Encodes id, token, now and host as JSON with MiniJSON, then passes the text to the
		// JavaScript function "update" of the page that hosts the Unity player, through
		// Application.ExternalCall.
		Application.ExternalCall("update", jsonText);
	}

	/// <summary>
	/// パフォーマンスモード
	/// </summary>
	public PerformanceType Performance
	{
		get
		{
			return performanceType_;
		}
		set
		{
			bool isUpdate = false;
			if (performanceType_ != value)
			{
				isUpdate = true;
			}
			performanceType_ = value;
			// Hi turns vSync off (vSyncCount 0), Mid waits for every vertical blank (1), and Low
			// waits for every second one (2). This caps the frame rate at half the display's
			// refresh rate.
			switch(performanceType_)
			{
			case PerformanceType.Hi:
				QualitySettings.vSyncCount = 0;
				break;
			case PerformanceType.Mid:
				QualitySettings.vSyncCount = 1;
				break;
			case PerformanceType.Low:
				QualitySettings.vSyncCount = 2;
				break;
			}
			// The value is saved even when it did not change, and Save forces a disk write on
			// every assignment.
			PlayerPrefs.SetInt(performanceTypeKeyName_g, (int)performanceType_);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// BGMの設定
	/// </summary>
	public SwitchType BgmSetting
	{
		get
		{
			return bgmSetting_;
		}
		set
		{
			bool isUpdate = false;
			if (bgmSetting_ != value)
			{
				isUpdate = true;
			}
			// Stores the value and then persists it immediately, whether or not it changed.
			// loadPerfs reads it back on the next startup.
			bgmSetting_ = value;
			PlayerPrefs.SetInt(bgmSettingKeyName_g, (int)bgmSetting_);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Layout
	/// </summary>
	public LayoutType Layout
	{
		get
		{
			return layoutType_;
		}
		set
		{
			layoutType_ = value;
		}
	}

	/// <summary>
	/// 受身の音声の設定
	/// </summary>
	public SwitchType VoiceSetting
	{
		get
		{
			return voiceSetting_;
		}
		set
		{
			bool isUpdate = false;
			if (voiceSetting_ != value)
			{
				isUpdate = true;
			}
			// Same write-through as BgmSetting: the field is updated, then PlayerPrefs is set and
			// saved.
			voiceSetting_ = value;
			PlayerPrefs.SetInt(voiceSettingKeyName_g, (int)voiceSetting_);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// 一般公開バージョン
	/// </summary>
	public bool IsPublicReleaseVersion
	{
		get
		{
			return bPublicReleaseVersion_;
		}
		set
		{
			// Setting true forces the public asset host, makes its settings_ entry active and
			// reports the host to AppWrapper.setHost. Setting false only clears the flag and
			// leaves the current host alone.
			if(value)
			{
				hostName_ = pubAssetServerHost_g;
				settingTable_ = settings_[hostName_];
				AppWrapper.setHost(hostName_);
			}
			bPublicReleaseVersion_ = value;
		}
	}

	public bool IsOpenContent
	{
		get
		{
			// Content counts as open when either the public-release flag is set or the active
			// host's boot mode is "dev"; otherwise it is closed.
			if(IsPublicReleaseVersion)
			{
				return true;
			}
			else if(IsDebugMode)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}

	public static string PublicDownloadsAssetsServer
	{
		get
		{
			return "http://flg.game-live.example/";
		}
	}

	public static string PublicAssetsServer
	{
		get
		{
			return pubAssetServerHost_g;
		}
	}

	public static long availableDiskSpace()
	{
		// Returns the same fixed byte count on every device; nothing here measures the disk.
		return 1610612736;
	}

	public string ContainerName_Inquiry
	{
		get
		{
			// Looks up the current Container in containerTypeNameInquiryTable_g and returns its
			// upper-case label.
			return containerTypeNameInquiryTable_g[Container];
		}
	}

	public int ScreenWidth
	{
		get
		{
			// In Hi layout the width is scaled so it keeps the screen's aspect ratio at the
			// virtual height. Example: 1920x1080 gives ScreenHeight 640, then integer
			// 1920*640/1080 = 1137, plus 1f = 1138.
			if(Layout != LayoutType.Hi)
			{
				return Screen.width;
			}
			else
			{
				return (int)(Screen.width * ScreenHeight / Screen.height + 1f);
			}
		}
	}
	public int ScreenHeight
	{
		get
		{
			if(Layout != LayoutType.Hi)
			{
				return Screen.height;
			}
			else
			{
				// In Hi layout the virtual height is 720 for aspect ratios below 1.5 and 640
				// otherwise. Example: 1024x768 (1.33) gives 720, and 1920x1080 (1.78) gives 640.
				return ((float)Screen.width / (float)Screen.height) < 1.5f ? 720 : 640;
			}
		}
	}
	
	public float ScreenBias
	{
		get
		{
			if(Layout != LayoutType.Hi)
			{
				return 1;
			}
			else
			{
				// Ratio of the real height to the virtual height from ScreenHeight. Example:
				// 1920x1080 gives 1080/640 = 1.6875. Every layout other than Hi returns 1.
				return ((float)Screen.width / (float)Screen.height) < 1.5f ? (float)(Screen.height) / 720f : (float)(Screen.height) / 640f;
			}
		}
	}


	/// <summary>
	/// Container
	/// </summary>
	public ContainerType Container
	{
		get
		{
			return containerType_;
		}
		set
		{
			// No validation is done, and every Container-keyed table lookup uses the new value on
			// its next read.
			containerType_ = value;
		}
	}
	/// <summary>
	/// Container
	/// </summary>
	public string ContainerName
	{
		get
		{
			// Looks up the current Container in containerTypeNameTable_g, which has an entry for
			// every member.
			return containerTypeNameTable_g[Container];
		}
	}
	/// <summary>
	/// コンテナ名
	/// </summary>
	/// <param name="container"></param>
	public void setContainer(string container)
	{
		// A name that is not in containerTypeTable_g, such as "dev", leaves Container as none. A
		// null name makes Dictionary.ContainsKey throw ArgumentNullException.
		ContainerType containerType = ContainerType.none;
		if (containerTypeTable_g.ContainsKey(container))
		{
			containerType = containerTypeTable_g[container];
		}
		Container = containerType;
	}
	/// <summary>
	/// 課金URLを返す
	/// </summary>
	public string CreditChargeURL
	{
		get
		{
			// A "dev" boot mode selects the development charge table; any other mode selects the
			// live table. Both are indexed by the current Container.
			if (IsDebugMode)
			{
				return containerCreditChargeDevURLTable_g[Container];
			}
			else
			{
				return containerCreditChargeURLTable_g[Container];
			}
		}
	}
	/// <summary>
	/// 公式サイトのURLを返す
	/// </summary>
	public string MemberSiteURL
	{
		get
		{
			return containerMemberSiteURLTable_g[Container];
		}
	}
	/// <summary>
	/// ヘルプページのURLを返す
	/// </summary>
	public string HelpSiteURL
	{
		get
		{
			return containerHelpSiteURLTable_g[Container];
		}
	}
	/// <summary>
	/// 投稿サーバのURLを返す
	/// </summary>
	public string ImageUploaderURL
	{
		get
		{
			// Chosen per call from the active host's boot mode, so switching host or calling
			// SetDebugMode changes the result.
			return IsDebugMode ? imageUploderDebugURL_g : imageUploderURL_g;
		}
	}
	/// <summary>
	/// 投稿サーバのプレビューURLを返す
	/// </summary>
	public string ImageUploaderPreviewURL
	{
		get
		{
			return IsDebugMode ? imageUploderPreviewDebugURL_g : imageUploderPreviewURL_g;
		}
	}
	/// <summary>
	/// isNetCafeConnection
	/// </summary>
	public bool IsNetCafeConnection{ get; set; }
	/// <summary>
	/// Returns the fixed netcafeGameId_g constant; NetCafePassPhraseKey likewise returns a fixed
	/// constant.
	/// </summary>
	public string NetCafeGameId
	{
		get
		{
			return netcafeGameId_g;
		}
	}
	public string NetCafePassPhraseKey
	{
		get
		{
			return netcafePassPhraseKey_g;
		}
	}
	public string NetCafeToolURL
	{
		get
		{
			// Development tool URL when IsDebugMode is true, live tool URL otherwise.
			return IsDebugMode ? netcafeDevToolURL_g : netcafeToolURL_g;
		}
	}
	/// <summary>
	/// 招待コード入力のWebviewを表示するURLを返す
	/// </summary>
	public string InvitationCodeInputPreviewURL
	{
		get
		{
			// Looks up the current Container; the result can be a full URL or a bare word.
			return containerInvitationCodeInputPreviewURLTable_g[Container];
		}
	}
	/// <summary>
	/// 招待報酬のWebviewを表示するURLを返す
	/// </summary>
	public string InvitationRewardPreviewURL
	{
		get
		{
			return containerInvitationRewardPreviewURLTable_g[Container];
		}
	}
	/// <summary>
	/// Q&AのURLを返す
	/// </summary>
	public string QAURL
	{
		get
		{
			return containerQAURLTable_g[Container];
		}
	}
	/// <summary>
	/// プライバシーポリシーのURLを返す
	/// </summary>
	public string PrivacyURL
	{
		get
		{
			return containerPrivacyURLTable_g[Container];
		}
	}
	/// <summary>
	/// 利用規約のURLを返す
	/// </summary>
	public string RuleURL
	{
		get
		{
			return containerRuleURLTable_g[Container];
		}
	}
	/// <summary>
	/// サードパーティライセンスのURLを返す
	/// </summary>
	public string LicneseURL
	{
		get
		{
			return containerLicenseURLTable_g[Container];
		}
	}
	/// <summary>
	/// イベントページのURLを返す
	/// </summary>
	public string EventPageURL
	{
		get
		{
			return containerEventPageURLTable_g[Container];
		}
	}
	/// <summary>
	/// IsNonPopupContainer
	/// </summary>
	public bool IsNonPopupContainer
	{
		get
		{
			// Derived from the charge URL. A bare word such as "shop" returns true, and anything
			// starting with "http" returns false. Debug mode can change the answer because it
			// picks a different charge table.
			string url = CreditChargeURL;
			if (url.StartsWith("http"))
			{
				return false;
			}
			return true;
		}
	}

	public bool IsFirstTime{ get; set; }

	public bool IsLocalHostSetting
	{
		get
		{
			// Hard-coded to false, with no backing field or setter.
			return false;
		}
	}

	public bool IsLocalDevelopMode
	{
		get
		{
			return isLocalDevelopMode_;
		}
		set
		{
			isLocalDevelopMode_ = value;
		}
	}

	public bool debugGetQuestCompleteFlags
	{
		get
		{
			return debugGetQuestCompleteFlags_;
		}
		set
		{
			debugGetQuestCompleteFlags_ = value;
		}
	}

	public static void openURL(string url)
	{
		// Null or empty input is ignored, so callers can pass a URL that was never set without
		// opening anything.
		if (url == null || string.Empty == url)
		{
			return;
		}
		Application.OpenURL(url);
	}
	/// <summary>
	/// Passed to the EventCodeCrypt constructor in encode, so any change here changes every string
	/// that encode produces.
	/// </summary>
	private static readonly byte[] uploaderKey_g = { (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00 };
	public static string encode(string plain)
	{
		EventCodeCrypt.EventCodeCrypt crypt = new EventCodeCrypt.EventCodeCrypt(uploaderKey_g);
		// The input is encoded as UTF-8 and then as Base64 before encryption, so the cipher only
		// ever sees Base64 characters. Example: "ab" becomes "YWI=" before EventCodeEncrypt runs.
		string base64 = Convert.ToBase64String(System.Text.UTF8Encoding.UTF8.GetBytes(plain));
		return crypt.EventCodeEncrypt(base64);
	}

	/// <summary>
	/// PerformanceType
	/// </summary>
	public enum PerformanceType
	{
		/// <summary>
		/// The integer value of each member is what PlayerPrefs stores (Hi=0, Mid=1, Low=2).
		/// Reordering members changes how previously saved settings are read back.
		/// </summary>
		Hi,
		Mid,
		Low,
	}

	/// <summary>
	/// SwitchType
	/// </summary>
	public enum SwitchType
	{
		/// <summary>
		/// Stored in PlayerPrefs as integers (Off=0, On=1), so the order must stay fixed.
		/// </summary>
		Off,
		On,
	}
	/// <summary>
	/// LayoutType
	/// </summary>
	public enum LayoutType
	{
		/// <summary>
		/// Chosen once in setup from Screen.height; only Hi changes the ScreenWidth, ScreenHeight
		/// and ScreenBias calculations.
		/// </summary>
		Hi,
		Mid,
		Low,
	}

	/// <summary>
	/// Every settings_ entry creates one of these with the parameterless constructor, leaving the
	/// product, domain and signature empty, size and expiration 0, and valid_ false.
	/// </summary>
	public class CacheAuthorizer
	{
		string product_ = string.Empty;
		long   size_ = 0;
		int    expiration_ = 0;
		string domain_ = string.Empty;
		string signature_ = string.Empty;
		bool   valid_ = false;
		public CacheAuthorizer() {}
		/// <summary>
		/// The parameter order (product, domain, size, expiration, signature) differs from the
		/// order of the fields, so callers must pass arguments by this signature.
		/// </summary>
		public CacheAuthorizer(string product, string domain, long size, int expiration, string signature)
		{
			product_    = product;
			size_       = size;
			expiration_ = expiration;
			domain_     = domain;
			signature_  = signature;
		}
		public void setup()
		{
			// Returns at once when the authorizer is already valid, or when the product, domain or
			// signature is empty or the size is zero or negative.
			if (IsValid)
			{
				return;
			}
			if (string.Empty == product_ ||
				0 >= size_ ||
				string.Empty == domain_ ||
				string.Empty == signature_)
			{
				return;
			}
		}
		/// <summary>
		/// Reports the valid_ flag, which is false after either constructor runs.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return valid_;
			}
		}
		public string Product
		{
			get
			{
				return product_;
			}
		}
		public long Size
		{
			get
			{
				return size_;
			}
		}
		public string Domain
		{
			get
			{
				return domain_;
			}
		}
	}

}
