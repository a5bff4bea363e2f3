using UnityEngine;

using PVPBattleTypeId	= ServerDataDefine.PVPBattleTypeId;

/// <summary>
/// This class has no members.
/// </summary>
public class Mission : MonoBehaviour
{
}
