/*
 * A window type that inherits all its behaviour from WindowBase.
 */
using UnityEngine;

public class onikujiNetCafeExchangeDialog :WindowBase {

}
