using UnityEngine;

/// <summary>
/// Debug-menu visibility component that screens keep a field for; nothing reads it.
/// </summary>
public class DebugMenuVisibleChecker : MonoBehaviour
{
}
