/*
 * Declares a window type with no members beyond WindowBase.
 */
using UnityEngine;

public class PoliticChangeMapWindow : WindowBase {


}
