/*
 * Looks up rows of the login notice table by string key and returns single fields from them. Each
 * getter calls the base get(key) and returns string.Empty for an unknown key (false for the
 * channelling check). The notice URL field is not returned as it is stored: it is resolved through
 * the NoticeURLTableAccessor singleton.
 */
using System.Collections;

//
// login_notice_menu.json に設定されたログインメニュー中央バナー周囲の
// テキスト情報を扱うテーブル
//
// extends TableAccessorCore
//
public class LoginNoticeMenuTableAccessor : TableAccessorCore
{
	const string tableFilename_g = "login_notice_menu.json";

	private NoticeURLTableAccessor urlTable_;

	public LoginNoticeMenuTableAccessor()
	{
		setup();
	}

	public void setup()
	{
		// This points the base table at the json file, with "login_notice_menu" as the second
		// argument to reset.
		reset( tableFilename_g, "login_notice_menu" );
		urlTable_ = Singleton<NoticeURLTableAccessor>.Instance;
	}

	// 指定したキーのバナー取得
	public string getImageBanner( string key )
	{
		Hashtable element = this.get( key );
		if( element == null ){
			return string.Empty;
		}
		return (string)element[ "banner" ];
	}

	// 指定したキーのタイトル取得
	public string getTitle( string key )
	{
		Hashtable element = this.get( key );
		if( element == null ){
			return string.Empty;
		}
		return (string)element[ "title" ];
	}

	// 指定したキーの詳細取得
	public string getDesc( string key )
	{
		Hashtable element = this.get( key );
		if( element == null ){
			return string.Empty;
		}
		return (string)element[ "desc" ];
	}

	// 指定したキーのURL取得
	public string getNoticeURL( string key )
	{
		Hashtable element = this.get( key );
		if( element == null ){
			return string.Empty;
		}

		// The stored notice_url value is a key into the URL table; getContainerURL turns it into
		// the URL that is returned.
		return urlTable_.getContainerURL( (string)element[ "notice_url" ] );
	}

	// 指定したキーのURL取得
	public string getURL( string key )
	{
		Hashtable element = this.get( key );
		if( element == null ){
			return string.Empty;
		}

		return (string)element[ "url" ];
	}

	/// <summary>
	/// Returns true when the row's "channelling" list names the current container. The list entries
	/// and Configs.Container are compared by their ToString text.
	/// </summary>
	public bool isChannellingMask( string key )
	{
		Hashtable element = this.get( key );
		if( element == null ){
			return false;
		}
		// An empty string in "channelling" means no list, so the row matches no container.
		if( element[ "channelling" ].ToString() == string.Empty){
			return false;
		}
		ArrayList containers = (ArrayList)element[ "channelling" ];
		
		for ( int i = 0 ; i < containers.Count; i++ )
		{
			Configs.ContainerType container = ServiceLocator<Configs>.Instance.Container;
			if( container.ToString() == containers[i].ToString() ){
				return true;
			}
		}
		return false;
	}
}
