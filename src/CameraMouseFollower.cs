/*
 * Stores horizontal and vertical speed settings and private yaw and pitch angles that start at
 * zero.
 */
using UnityEngine;

public class CameraMouseFollower: MonoBehaviour
{
    public float speedH = 2.0f;
    public float speedV = 2.0f;

    private float yaw = 0.0f;
    private float pitch = 0.0f;
}
