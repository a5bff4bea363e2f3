/*
 * Turns one round-attribute message into a playback clip. create reads the current message, sets
 * target from its kind (attacker or defender variant) and, when the message carries a "param"
 * entry, appends one white-flash clip that can also take parameter up/down clip names from the
 * "ADI" dictionary. It then sets info.alreadyStartEffect and advances the iterator.
 */
using System.Collections.Generic;
using UnityEngine;
using Master;
using static BattleLogManager.Process;

public class BattleEventList_RoundAttrib : BattleEventListBase {
	const int attacker = 0;
	const int defender = 1;
	/// <summary>
	/// Set from the message kind on each call to create before it is read, so no value carries over
	/// between messages.
	/// </summary>
	private int target = 0;
	
	public BattleEventList_RoundAttrib() { }

	public override string create(MsgEnumerator it, Info info, ref List<BattleFlowList.Clips> clips) {
		ProcMessage msg = it.get();
		if (msg == null) {
			string info_err = "error: iterator is null in BattleEventList_RoundAttrib.";
			BattleDebug.LogWarning(info_err, debugId);
			return info_err;
		}
		// Only the _a and _d kinds go on; any other message returns an "ok:" string and leaves the
		// iterator where it is.
		if (msg.msg == BattleMessages.msg_round_attrib_a) {
			target = attacker;
		} else if (msg.msg == BattleMessages.msg_round_attrib_d) {
			target = defender;
		} else {
			// 実際には msg_round_attrib は２個しかないのでここは通ることはない
			string info_err = "ok: no attrib, skipped";
			BattleDebug.Log(info_err, debugId);
			return info_err;
		}

		// Without "param" no clip is added, but alreadyStartEffect is still set and the iterator
		// still advances.
		if (msg.paramMap.ContainsKey("param")) {
			BattleDebug.Log("ok: Round Attrib target[" + target + "]", debugId);
			roundAttribEffect( info, ref clips, msg.paramMap["param"] );
		}
		
		// BattleEventList_RoundSkill reads this flag and builds a bare start clip instead of its
		// full intro once it is true.
		info.alreadyStartEffect = true;
		msg = it.next();
		return "OK";
	}

	private void roundAttribEffect( Info info, ref List<BattleFlowList.Clips> clips, ProcMessage.Param param ) {
		List<RoundAttribBlock.Turn> list = param.hash[ "turns" ] as List<RoundAttribBlock.Turn>;
		string TB = target==attacker ? "A" : "D";
		string LR = target==attacker ? "L" : "R";

		BattleFlowList.Clips clip = new BattleFlowList.Clips( "Compati_After_0001", new string[] { "Compati_0001_WhiteFlash_0001" } );

		// The "as" cast gives null when "ADI" is absent or holds another type, and then the clip
		// keeps only its white flash.
		Dictionary<string, HPManager.Ev> evAD = param.hash[ "ADI" ] as Dictionary<string, HPManager.Ev>;
		if (evAD != null) {
			addPreParamUpDownClipName( info, ref clip, evAD, null );
		}

		clips.Add( clip );
	}
	
	/// <summary>
	/// A battle task that looks up the BattleTextureManager object by name and reports true whether
	/// or not the manager is found.
	/// </summary>
	private class ChangeAttribTexture : BattleTask {
		private List<string> names = new List<string>();
		
		public ChangeAttribTexture( int target, List<string> names ) : base("ChangeAttribTexture") {
			this.names = names;
		}
		
		protected override bool innerExecute() {
			BattleDebug.drawLog( "Attrib Texture Loading Request", 0.4f );
			
			GameObject texManagerObject = GameObject.Find( "BattleTextureManager" );
			BattleTextureManager texManager = (texManagerObject != null) ? texManagerObject.GetComponent<BattleTextureManager>() : null;
			
			if (texManager == null) {
				return true;
			}
			
			return true;
		}
	}
}
