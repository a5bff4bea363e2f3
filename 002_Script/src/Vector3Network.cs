/*
 * Holds a Vector3's three floats in a sequential, one-byte-packed class and converts back to
 * Unity's Vector3.
 */
using System.Runtime.InteropServices;
using UnityEngine;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class Vector3Network
{
    public Vector3Network() { }
    public Vector3Network(Vector3 netIn)
    {
        x = netIn.x;
        y = netIn.y;
        z = netIn.z;
    }


    public Vector3 toVector3()
    {
        return new Vector3(x, y, z);
    }

    public float x { get; set; }
    public float y { get; set; }
    public float z { get; set; }
}
