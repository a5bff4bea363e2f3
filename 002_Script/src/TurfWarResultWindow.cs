/*
 * Builds a turf war result popup from the window parameters: red soul reward, winning team, own
 * team and own rank, with team names colored. Touching the mask closes the popup.
 */
using UnityEngine;

public class TurfWarResultWindow : WindowBase {
  ///////////////////////////////////////////////////////////
  /* Inspectorから */
  public SpriteText warResult_; /* 戦争結果 */
  public SpriteText present_; /* 獲得報酬 */

  /* msgTable系 */
  private MessageTableAccessor msgTable;

  private const string winnerKey_g = "wonTeam";
  private const string selfTeamKey_g = "selfTeam";
  private const string rankKey_g = "rank";
  private const string soulKey_g = "redSoul";

  /* セットアップ */
  public override bool setup(WindowController.WindowParameter winParam)
  {
    // Touching the mask outside the window closes it through CloseWindow.
    setMaskCollisionCallback(new WindowMaskPanel.MaskCollisionCallback(CloseWindow));
    msgTable = Singleton<MessageTableAccessor>.Instance;
    HashAccessor hash = new HashAccessor(winParam.hash);
    int redSoul = hash.getInt(soulKey_g);
    string wonTeam = hash.getString(winnerKey_g);
    string myTeam = hash.getString(selfTeamKey_g);
    int myRank = hash.getInt(rankKey_g);
    // Appends to whatever text the label already holds rather than replacing it.
    present_.Text += msgTable.getMessage("ITEM_MSG_11_0001201") + " : " + redSoul;
    string winner = string.Format(msgTable.getMessage("TURFWAR_MSG_RESULT_WINNER"),
      getAffiriationMsg(wonTeam));
    string myAffiriation = string.Format(msgTable.getMessage("TURFWAR_MSG_RESULT_AFFILIATION"),
      getAffiriationMsg(myTeam));
    string myRankMsgJp;
    if (myRank < 0) { /* 順位が取得できない */
      myRankMsgJp = msgTable.getMessage("TURFWAR_MSG_RESULT_RANK_OUTSIDE");
    }
    else {
      myRankMsgJp = string.Format(msgTable.getMessage("TURFWAR_MSG_RESULT_RANK"),
        myRank);
    }
    // The pieces are passed in order: the winner line, a color string, then the affiliation and
    // rank, each after a line break.
    warResult_.Text = DeckConflate.buildString(winner,"RGBA(1,1,1,1)","\n", myAffiriation,
      "\n", myRankMsgJp);

    return true;
  }

  /* ウィンドウを閉じる */
  public void CloseWindow()
  {
    // Sets the close result id before starting the close coroutine with a zero argument.
    result_.id = WindowController.WindowResultId.close;
    StartCoroutine("close", 0.0f);
  }

  /* 陣営カラーの色変えを行う */
  private string getAffiriationMsg(string team)
  {
    Color32 color;
    // Any team other than "east" gets the red color. The name key uses the uppercased team, e.g.
    // "west" reads TURFWAR_MSG_TEAM_NAME_WEST.
    if (team == "east") {
      color = new Color32(121, 144, 220, 255);
    }
    else { /* "west" のため, それ以外は考えない */
      color = new Color32(214, 108, 108, 255);
    }
    var colortag = PopUpBuildingIcon.getColorTagFrom32(color);
    return colortag + msgTable.getMessage("TURFWAR_MSG_TEAM_NAME_" + team.ToUpper());
  }
}
