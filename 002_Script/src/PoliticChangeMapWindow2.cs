/*
 * A second window type with no members beyond WindowBase.
 */
using UnityEngine;

public class PoliticChangeMapWindow2 : WindowBase {


}
