/*
 * Shows bonus icons for the player's battle rank and country rank. Each icon gets a popup holding
 * that rank's description from its table.
 */
using UnityEngine;
using System.Collections;

public class DeckBonusIcon : MonoBehaviour {
	private const string countryRankBonusKey_ = "countryRankId";
	private const string battleRankBonusKey_ = "battleRankId";

	// オブジェクト参照
	public DeckBonusIconObj battleBonus_;
	public DeckBonusIconObj politicBonus_;
	public DeckBonusIconObj moneyBonus_;

	// ローカル変数
	private readonly string[] deckKeys_ = new string[]{ "attack", "defense", "politic", "quest" };

	public void setUp( object bonusData )
	{
		var hash = new HashAccessor( (Hashtable)bonusData );
		string battleBonus = hash.getString( battleRankBonusKey_ );
		string politicBonus = hash.getString( countryRankBonusKey_ );
		// An empty or absent rank id hides the icon; otherwise the description comes from the rank
		// table.
		if( battleBonus == null || battleBonus.Length == 0 ) {
			battleBonus_.gameObject.SetActiveRecursively( false );
		} else {
			string msg = Singleton< VsBattleRankBonusTableAccessor >.Instance.getDesc( battleBonus );
			battleBonus_.PopupString = msg;
			// A description shorter than three characters counts as no bonus, so the icon is
			// hidden even though its popup text was set.
			if (msg.Length < 3) {
				battleBonus_.gameObject.SetActiveRecursively(false);
			}else {
				battleBonus_.gameObject.SetActiveRecursively(true);
			}
		}
		if( politicBonus == null || politicBonus.Length == 0 ) {
			politicBonus_.gameObject.SetActiveRecursively( false );
		} else {
			string msg = Singleton< CountryRankTableAccessor >.Instance.getDesc( politicBonus );
			politicBonus_.PopupString = msg;
			if (msg.Length < 3) {
				politicBonus_.gameObject.SetActiveRecursively(false);
			}else{
				politicBonus_.gameObject.SetActiveRecursively(true);
			}
		}
	}
}
