// Stand-in for the StrateCam RTS camera asset: a rig that keeps its x,z over the camera target.
using UnityEngine;

public class StrateCamC : MonoBehaviour
{
    // When set, the camera target follows this object each frame.
    public GameObject objectToFollow;
    public Vector3 cameraTarget;
    public float currentCameraDistance = 20f;

    public void GoTo(Vector3 position)
    {
        cameraTarget = position;
        MoveOverTarget();
    }

    private void Update()
    {
        if (objectToFollow != null)
        {
            cameraTarget = objectToFollow.transform.position;
        }
        MoveOverTarget();
    }

    private void MoveOverTarget()
    {
        transform.position = new Vector3(cameraTarget.x, transform.position.y, cameraTarget.z);
    }
}
