/*
 * Shows a one-line siege result banner. `Awake` hides the plate and text, and `setupModule` shows
 * them, builds the message from the result table, strips the markup and sizes the plate to fit.
 */
using UnityEngine;
using System.Collections;

public class MightOfNationSiegeResult : MonoBehaviour {

		public PackedSprite plate_;
		public SpriteText text_;

		void Awake() {

			this.plate_.gameObject.active = false;
			this.text_.gameObject.active = false;

		}

		/// <summary>
		/// Expects `won` as a double and `oppositions` as a Hashtable. The truncated `won` value is
		/// appended to both message keys to pick a message variant.
		/// </summary>
		public void setupModule( Hashtable param ) {

			this.plate_.gameObject.active = true;
			this.text_.gameObject.active = true;

			var messageTable = Singleton<MessageTableAccessor>.Instance;

			var isWon = ( int )( double )param[ "won" ];

			var opponents = SiegeResultRenderer.getCountrys( ( Hashtable )param[ "oppositions" ] );

			var siegeResultText = string.Format( messageTable.getMessage( "SIEGE_MSG_HTML_RESULT_VICTORY" + isWon.ToString() ), opponents );

			// The inner result message, already filled with the opponent names, becomes the
			// argument of the outer message.
			siegeResultText = string.Format( messageTable.getMessage( "MIGHTOFNATION_MSG_SIEGE_RESULT_VICTORY" + isWon.ToString() ), siegeResultText );

			// The non-greedy pattern removes each tag on its own, so "<b>A</b>" becomes "A" and
			// not an empty string.
			var regex = new System.Text.RegularExpressions.Regex( @"<.+?>" );

			siegeResultText = regex.Replace( siegeResultText, string.Empty );

			this.text_.Text = siegeResultText;

			// Sizes the plate 200 units wider than the text so it backs the whole message.
			var textWidth = this.text_.GetWidth( siegeResultText ) + 200f;

			this.plate_.SetSize( textWidth, 24f );
			// Recalculates the plate's geometry after the size change.
			this.plate_.CalcSize();

		}
}
