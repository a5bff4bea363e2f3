using UnityEngine;

/// <summary>
/// バトル描画をフェードアウトさせるためのクラス
/// </summary>
public class BattleFader : MonoBehaviour
{
	/// <summary>ステート関数デリゲート</summary>
	private delegate void State();

	/// <summary>現在のステート</summary>
	private State state;
	/// <summary>
	/// フェード率
	/// </summary>
	private float targetAlpha;
	/// <summary>
	/// 現在のアルファ値
	/// </summary>
	private float curAlpha = 0;
	/// <summary>
	/// 変化値
	/// </summary>
	private float	vec = 1f;

	/// <summary>開始処理</summary>
	private void Start()
	{
		SimpleSprite sprite = this.gameObject.GetComponent<SimpleSprite>();
		sprite.SetSize(ServiceLocator<Configs>.Instance.ScreenWidth*BattleEnvironment.orthoScaleBias, ServiceLocator<Configs>.Instance.ScreenHeight*BattleEnvironment.orthoScaleBias);

		// Starts idle at alpha 0, so nothing changes until setFade is called.
		state = new State( this.wait );
	}

	/// <summary>更新処理</summary>
	private void Update()
	{
		state();

		// The colour is written every frame, so curAlpha takes effect even while idle.
		renderer.material.color = new Color(1.0f, 1.0f, 1.0f, curAlpha);
	}

	/// <summary>
	/// アイドリング
	/// </summary>
	private void wait()
	{
	}

	/// <summary>
	/// シーン全体をフェードアウトさせる
	/// </summary>
	private void fadeOut()
	{
		// vec is alpha per second; with vec 2 a fade from 0 to 1 takes half a second.
		curAlpha += (Time.deltaTime * vec);
		if( curAlpha >= 1 || curAlpha >= targetAlpha )
		{
			// Snaps to the target so an overshoot from a large deltaTime is never shown.
			curAlpha = targetAlpha;
			state = new State( this.wait );
		}
	}

	/// <summary>
	/// シーン全体をフェードインさせる
	/// </summary>
	private void fadeIn()
	{
		curAlpha -= (Time.deltaTime * vec);
		if( curAlpha <= 0 || curAlpha <= targetAlpha  )
		{
			curAlpha = targetAlpha;
			state = new State( this.wait );
		}
	}

	/// <summary>
	/// フェードの開始処理
	/// </summary>
	/// <param name="alpha">何％の状態にするか</param>
	/// <param name="vec">変化値</param>
	public void setFade( float alpha, float vec )
	{
		targetAlpha = alpha;
		this.vec = vec;
		// 現在のアルファ値が要求値より小さい場合、フェードアウト
		if( alpha > curAlpha )
		{
			state = new State( this.fadeOut );
		}
		// 現在のアルファ値が要求値より大きい場合、フェードイン
		else if( alpha < curAlpha )
		{
			state = new State( this.fadeIn );
		}
		// 同じならどうしようもない
		else
		{
			state = new State( this.wait );
		}
	}
	/// <summary>
	/// フェード処理が進行中化のチェック
	/// </summary>
	/// <returns>True フェード中</returns>
	public bool isFading()
	{
		// Delegates compare equal when they point at the same method on the same object, so new
		// instances work here.
		return state == new State( this.fadeOut )
			|| state == new State( this.fadeIn );
	}
}
