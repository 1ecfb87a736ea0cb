/*
 * Keeps this object turned to the camera's horizontal heading. It snaps once in Start by orbiting
 * the world origin, then slerps toward the heading each frame.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {
    private const float SLERP_CONSTANT = 4f;

    void Start() {
        var cameraForward = new Vector3(Camera.main.transform.forward.x, 0, Camera.main.transform.forward.z);
        // Atan2(x, z) gives the yaw from +Z toward +X, so a camera facing (1, 0, 0) gives 90
        // degrees.
        float angle = Mathf.Atan2(cameraForward.x, cameraForward.z);

        transform.RotateAround(Vector3.zero, Vector3.up, angle * Mathf.Rad2Deg);
    }

    void Update() {
        var cameraForward = new Vector3(Camera.main.transform.forward.x, 0, Camera.main.transform.forward.z);
        float angle = Mathf.Atan2(cameraForward.x, cameraForward.z) * Mathf.Rad2Deg;

        Quaternion endRotation = Quaternion.AngleAxis(angle, Vector3.up);

        // The factor deltaTime * 4 covers about 6.7% of the remaining turn per frame at 60 fps.
        transform.rotation = Quaternion.Slerp(transform.rotation, endRotation, Time.deltaTime * SLERP_CONSTANT);
    }
}
