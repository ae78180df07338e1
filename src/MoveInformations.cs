/*
 * Bundles a target position, rotation and scale for a transform.
 */
using UnityEngine;

public class MoveInformations
{
    public Vector3 pos;
    public Quaternion rot;
    public Vector3 scale;

    public MoveInformations(Vector3 p, Quaternion r, Vector3 s)
    {
        pos = p;
        rot = r;
        scale = s;
    }
}
