/*
 * Wraps a button object whose child named "Button" carries a UIButton, and adds a text label
 * loaded from the "jp_font/font" resource as a child. Init must run first: it wires the UIButton
 * to call OnButtonClicked by name and creates the label that every text setter reads. Calling
 * SetText or another setter before Init throws on the null fontPrefab_. A click passes the number
 * given to Init to the callback set by SetOnClickFunc.
 */
using UnityEngine;

public class CommonButton : MonoBehaviour
{
	private OnClickFunction onClickFunc_;
	private int buttonNo_;
	private GameObject fontPrefab_;
	private string buttonName_ = string.Empty;

	// ボタンが押された時に実行する処理の型
	public delegate void OnClickFunction( int no );


	// 初期化
	public void Init( int no, string name )
	{
		this.buttonNo_ = no;
		this.buttonName_ = name;
		
		// UIButtonを取得
		Transform all_button = base.gameObject.transform.FindChild( "Button" );
		UIButton ui_button = all_button.gameObject.GetComponent<UIButton>();
		
		// コールバック指定
		ui_button.scriptWithMethodToInvoke = this;
		// The method is found by this string at click time, so renaming OnButtonClicked silently
		// stops clicks from reaching the callback.
		ui_button.methodToInvoke = "OnButtonClicked";

		fontPrefab_ = ( GameObject )Instantiate( UnityEngine.Resources.Load( "jp_font/font" ) );
		//↑で生成されたオブジェクトは邪魔なので、子要素に変更
		fontPrefab_.transform.parent = transform;
		//基準点の調整
		SetText(0f, 0f, name);
	}
	
	// ＵＩパーツの位置を設定する
	public void SetPos( Vector3 pos )
	{
		base.transform.localPosition = pos;
	}
	
	// クリック時のコールバックを設定
	public void SetOnClickFunc( OnClickFunction func )
	{
		this.onClickFunc_ = func;
	}
	
	// ボタンがクリックされた時
	void OnButtonClicked()
	{
		// データが登録されていれば、呼び出す
		if( onClickFunc_ != null )
		{
			onClickFunc_( buttonNo_ );
		}
	}

	public void SetText( float x, float y, string text )
	{
		fontPrefab_.transform.localPosition = new Vector3( x, y, -0.05f );
		SpriteText sp = fontPrefab_.GetComponent<SpriteText>();
		sp.Text = text;
	}

	public void SetTextOffset( float x, float y)
	{
		Vector3 vec;
		vec = fontPrefab_.transform.localPosition;
		vec.x = x;
		vec.y = y;
		fontPrefab_.transform.localPosition = vec;
	}

	public void SetTextColor( Color col )
	{
		SpriteText sp = fontPrefab_.GetComponent<SpriteText>();
		sp.Color = col;
	}

	public void SetTextScale( Vector3 scale )
	{
		SpriteText sp = fontPrefab_.GetComponent<SpriteText>();
		sp.transform.localScale = scale;
	}


}
