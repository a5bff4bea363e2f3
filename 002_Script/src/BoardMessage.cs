/*
 * Maps each Code value to a message-table key by position and looks the text up through the
 * MessageTableAccessor singleton. getThreadNo writes the Number message followed by a ten-digit
 * zero-padded number in full-width digits.
 */
using UnityEngine;

public class BoardMessage
{
	/// <summary>
	/// Indexed by digit value, so position 3 gives the full-width 3.
	/// </summary>
	private static readonly string h2z = "０１２３４５６７８９";
	
	public enum Code
	{
		None,
		WriteCharacterOver,
		ConfirmPostComment,
		NGWord,
		Number,
		BBSNotFound,
		BBSAlreadyExist,
		ThreadNotFound,
		CommentNotFound,
		CommentWriteFailure,
		ErrorUnknown,
		ConfirmDeleteThread,
		ConfirmDeleteComment,
		DeleteThread,
		DeleteComment,
		MakeThreadSuccess,
		PostCommentSuccess,
		CautionWAccessLevel,
		ThreadCommentFull,
		GuildMemberUnit,
		BBSExplainFriendCollection,
		BBSExplainCountry,
		BBSExplainGuildCollection,
		BBSExplainGuild,
		BBSExplainAlliance,
		BBSExplainTenkaWakeme,
		BBSExplainQAndA,
		BBSExplainCamp,
		BBSExplainStrategy,
		BBSAlreadyClose,			// messageID:01020084 指定した掲示板は閉じています
		ThreadAlreadyClose,			// messageID:01020085 指定したスレッドは閉じています
		BBSAlreadyOpen,				// messageID:01020086 指定した掲示板はオープンしています
		ThreadAlreadyOpen,			// messageID:01020087 指定したスレッドはオープンしています
		BBSClosed,					// messageID:01020088 指定した掲示板は閉鎖されています
		ThreadClosed,				// messageID:01020089 指定したスレッドは閉鎖されています
		CommentAlreadyDeleted,		// messageID:01020150 指定したコメントは既に削除されています
		ConfirmCloseThread,
		ConfirmOpenThread,
		CloseThread,
		OpenThread,
		BBSClosedFailDelete,
		ThreadClosedFailDelete,		// 掲示板が閉鎖しているため、X方向への操作(主に消去)を弾く
		CampOni,					// 鬼が語ります
		CampHuman,					// 人間が語ります
		CampEvil,					// 人っぽいものが語ります
		PictorialSymbolWord,
	};
	
	/// <summary>
	/// Indexed by (int)Code, so the 46 entries must stay in enum order; PictorialSymbolWord maps to
	/// the last key.
	/// </summary>
	private static readonly string[] code2string_ = {
		"BOARD_MSG_NONE",
		"BOARD_MSG_WRITE_CHARACTER_OVER",
		"BOARD_MSG_CONFIRM_POST_COMMENT",
		"BOARD_MSG_NG_WORD",
		"BOARD_MSG_NUMBER",
		"BOARD_MSG_BBS_NOT_FOUND",
		"BOARD_MSG_BBS_ALREADY_EXIST",
		"BOARD_MSG_THREAD_NOT_FOUND",
		"BOARD_MSG_COMMENT_NOT_FOUND",
		"BOARD_MSG_COMMENT_WRITE_FAILURE",
		"BOARD_MSG_ERROR_UNKNOWN",
		"BOARD_MSG_CONFIRM_DELETE_THREAD",
		"BOARD_MSG_CONFIRM_DELETE_COMMENT",
		"BOARD_MSG_DELETE_THREAD",
		"BOARD_MSG_DELETE_COMMENT",
		"BOARD_MSG_MAKE_THREAD_SUCCESS",
		"BOARD_MSG_POST_COMMENT_SUCCESS",
		"BOARD_MSG_CAUTION_WACCESS_LEVEL",
		"BOARD_MSG_THREAD_COMMENT_FULL",
		"BOARD_MSG_GUILD_MEMBER_UNIT",
		"BOARD_MSG_EXPLAIN_FRIEND_COLLECTION",
		"BOARD_MSG_EXPLAIN_COUNTRY",
		"BOARD_MSG_EXPLAIN_GUILD_COLLECTION",
		"BOARD_MSG_EXPLAIN_GUILD",
		"BOARD_MSG_EXPLAIN_ALLIANCE",
		"BOARD_MSG_EXPLAIN_TENKAWAKEME",
		"BOARD_MSG_EXPLAIN_QANDA",
		"BOARD_MSG_EXPLAIN_CAMP",
		"BOARD_MSG_EXPLAIN_STRATEGY",
		"BOARD_MSG_BBS_ALREADY_CLOSE",
		"BOARD_MSG_THREAD_ALREADY_CLOSE",
		"BOARD_MSG_BBS_ALREADY_OPEN",
		"BOARD_MSG_THREAD_ALREADY_OPEN",
		"BOARD_MSG_BBS_CLOSED",
		"BOARD_MSG_THREAD_CLOSED",
		"BOARD_MSG_COMMENT_ALREADY_DELETED",
		"BOARD_MSG_CONFIRM_CLOSE_THREAD",
		"BOARD_MSG_CONFIRM_OPEN_THREAD",
		"BOARD_MSG_CLOSE_THREAD",
		"BOARD_MSG_OPEN_THREAD",
		"BOARD_MSG_BBS_CLOSED_FAIL_DELETE",
		"BOARD_MSG_THREAD_CLOSED_FAIL_DELETE",
		"BOARD_MSG_CAMP_ONI",
		"BOARD_MSG_CAMP_HUMAN",
		"BOARD_MSG_CAMP_EVIL",
		"SP_MSG_ERROR_PLATFORM_DEPEND_CHAR",
	};
	
	public BoardMessage()
	{
	}
	
	// Use this for initialization
	public void start()
	{
	}
	
	// Update is called once per frame
	public void update()
	{
	}
	
	public static string getThreadNo( int no )
	{
		// For example, 42 becomes "0000000042" and then ten full-width digits. A negative number
		// puts '-' in the string, which int.Parse rejects with a FormatException.
		string ns = string.Format( "{0:0000000000}", no );

		string threadNoText = string.Empty;
		threadNoText += getMessage( Code.Number );
		foreach( char c in ns )
		{
			threadNoText += h2z[int.Parse( c.ToString() )].ToString();
		}
		return threadNoText;
	}
	
	public static string getMessage( Code code )
	{
		// A Code outside the table, such as a cast integer, throws IndexOutOfRangeException.
		return getMessage( code2string_[(int)code] );
	}

	public static string getMessage( string scode )
	{
		MessageTableAccessor mta = Singleton<MessageTableAccessor>.Instance;
		return mta.getMessage( scode );
	}
}
