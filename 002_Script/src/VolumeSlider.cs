/*
 * Component type that declares no fields or methods of its own.
 */
using UnityEngine;

public class VolumeSlider : MonoBehaviour
{
}
