/*
 * Shows a count string: "0" from Awake until init supplies one.
 */
using UnityEngine;

public class onikujiCountNum : MonoBehaviour {

    public BattleFixedString count_g;
    void Awake() {
        count_g.changeStr( "0" );
    }

    public void init( string no ) {
        count_g.changeStr( no );
    }
}
