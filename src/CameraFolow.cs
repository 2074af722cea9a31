/*
 * After each frame's updates, moves its object to the player's x and y, keeping its own z.
 */
using UnityEngine;

public class CameraFolow : MonoBehaviour
{
    public static CameraFolow cameraFolow;

    public GameObject player;

    private void Awake()
    {
        cameraFolow = this;
    }

    private void LateUpdate()
    {
        Vector3 pos = player.transform.position;
        transform.position = new Vector3(pos.x, pos.y, transform.position.z);
    }
}
