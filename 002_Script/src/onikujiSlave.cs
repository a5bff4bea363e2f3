/*
 * Shifts the lottery menu buttons while a lottery is shown. init moves each "_003" button out of
 * view and shifts each "_001" button right by MenuOffsetX; term shifts the "_001" buttons back.
 * update writes the worker's soul count for the stored type.
 */
using UnityEngine;

public class onikujiSlave : MonoBehaviour {

    public BattleFixedString fixedString_g;
    onikujiWork.OnikujiType type_;
    onikujiWork worker_;
    static string[] ColorStr = new string[] { "2_V", "2_R", "2_G", "5_B", "6_Y", "7_D", "8_W" };
    /// <summary>
    /// Paired by index with ColorStr; the two differ only at indices 1 and 2, and this array names
    /// the "_001" buttons.
    /// </summary>
    static string[] ColorStr2 = new string[] { "2_V", "3_R", "4_G", "5_B", "6_Y", "7_D", "8_W" };

    public static int MenuOffsetX = 230;

    //初期化
    public void init( onikujiWork.OnikujiType type, onikujiWork worker ) {

        type_ = type;
        worker_ = worker;

        //ボタンメニューの位置調整
		Transform slave = null;
		for( int i = 0; i < ColorStr.Length; ++i ) {
			// Looks up children "Onikuji_02" to "Onikuji_08" for i 0 to 6; missing ones are
			// skipped.
			slave = base.transform.FindChild( "Onikuji_0" + ( i + 2 ) );
			if( slave ){
				slave.FindChild( "Onikuji_Menu" + ColorStr[i] + "_003" ).localPosition = new Vector3( 10000, 0, 0 );
				Vector3 pos = slave.FindChild( "Onikuji_Menu" + ColorStr2[i] + "_001" ).localPosition;

				pos.x += MenuOffsetX;

				slave.FindChild( "Onikuji_Menu" + ColorStr2[i] + "_001" ).localPosition = pos;
			}
			
        }
    }

    public void term() {
		Transform slave = null;
		for( int i = 0; i < ColorStr.Length; ++i ){
			slave = base.transform.FindChild( "Onikuji_0" + ( i + 2 ) );
			if( slave ) {
				Vector3 pos = slave.FindChild( "Onikuji_Menu" + ColorStr2[i] + "_001" ).localPosition;
				//位置を戻す
				pos.x -= MenuOffsetX;
				slave.FindChild( "Onikuji_Menu" + ColorStr2[i] + "_001" ).localPosition = pos;
			}
		}
    }

    public void update() {
        int soulCount = worker_.getSoul( type_ );
        fixedString_g.changeStr( soulCount.ToString() );
    }
}
