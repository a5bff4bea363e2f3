/*
 * Lays the three doping gauges out as 70%-width bars in three columns on wake, and setGage fills a
 * bar with the ratio now/max and labels it "now/max".
 */
using UnityEngine;

public class DeckUseItem_ItemView_DopingGage : MonoBehaviour
{
	/// <summary>
	/// アタックのゲージ
	/// </summary>
	public UIProgressBar atkGage_;

	/// <summary>
	/// ディフェンスのゲージ
	/// </summary>
	public UIProgressBar defGage_;

	/// <summary>
	/// インテリジェントのゲージ
	/// </summary>
	public UIProgressBar intGage_;

	private void Awake()
	{
		{
			var barGraphPos = atkGage_.transform.localPosition;
			// The bar width and the fill sprite's x scale are both set to 0.7, so the drawn sprite
			// matches the shortened bar.
			atkGage_.width *= 0.7f;
			// Attack sits at x -146, defense keeps its own x and intelligence sits at x 146, all
			// at y -30.
			barGraphPos.x = -146.0f;
			barGraphPos.y = -30;
			atkGage_.transform.localPosition = barGraphPos;

			var scaleGage = ((SpriteRoot)(atkGage_.GetComponentInChildren<PackedSprite>())).gameObject;
			var scale = scaleGage.transform.localScale;
			scale.x = 0.7f;
			scaleGage.transform.localScale = scale;

			var describeNumbers = atkGage_.GetComponentInChildren<SpriteText>().gameObject;
			var pos = describeNumbers.transform.localPosition;
			// The number label is moved to x 70 inside each gauge.
			pos.x = 70.0f;
			describeNumbers.transform.localPosition = pos;
		}

		{
			var barGraphPos = defGage_.transform.localPosition;
			defGage_.width *= 0.7f;
			barGraphPos.y = -30;
			defGage_.transform.localPosition = barGraphPos;

			var scaleGage = ((SpriteRoot)(defGage_.GetComponentInChildren<PackedSprite>())).gameObject;
			var scale = scaleGage.transform.localScale;
			scale.x = 0.7f;
			scaleGage.transform.localScale = scale;

			var describeNumbers = defGage_.GetComponentInChildren<SpriteText>().gameObject;
			var pos = describeNumbers.transform.localPosition;
			pos.x = 70.0f;
			describeNumbers.transform.localPosition = pos;
		}

		{
			var barGraphPos = intGage_.transform.localPosition;
			intGage_.width *= 0.7f;
			barGraphPos.x = 146.0f;
			barGraphPos.y = -30;
			intGage_.transform.localPosition = barGraphPos;

			var scaleGage = ((SpriteRoot)(intGage_.GetComponentInChildren<PackedSprite>())).gameObject;
			var scale = scaleGage.transform.localScale;
			scale.x = 0.7f;
			scaleGage.transform.localScale = scale;

			var describeNumbers = intGage_.GetComponentInChildren<SpriteText>().gameObject;
			var pos = describeNumbers.transform.localPosition;
			pos.x = 70.0f;
			describeNumbers.transform.localPosition = pos;
		}

	}

	/// <summary>
	/// ゲージを設定する
	/// </summary>
	/// <param name="bar">ゲージ</param>
	/// <param name="now">現在のゲージ</param>
	/// <param name="max">最大値</param>
	public void setGage(UIProgressBar bar, long now, long max)
	{
		// The ratio is computed in double before narrowing to float. For example, now 30 and max
		// 110 give about 0.27 with the label "30/110".
		bar.Value = (float)((double)now / (double)max);
		var label = bar.GetComponentInChildren<SpriteText>();
		label.Text = now.ToString() + "/" + max.ToString();
	}
}
