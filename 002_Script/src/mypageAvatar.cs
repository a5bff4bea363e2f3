/*
 * Component with no members; mypage shows and hides its GameObject.
 */
using UnityEngine;

public class mypageAvatar : MonoBehaviour
{
}
