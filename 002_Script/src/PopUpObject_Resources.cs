/*
 * Declares an empty Unity component that holds no data or methods.
 */
using UnityEngine;

public class PopUpObject_Resources : MonoBehaviour
{
}
