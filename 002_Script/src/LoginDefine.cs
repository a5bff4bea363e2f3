/*
 * Sound effect names for the login screens; se_decide is passed to sePlay.
 */
using UnityEngine;

public class LoginDefine
{
	public static string se_decide      = "se079";
	public static string se_cancel      = "se078";
	public static string se_finalDecide = "se080";
	public static string se_click       = "se005";
}
