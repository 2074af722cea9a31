using UnityEngine;

public class DisableRotation : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // Resets world rotation every frame, so the object stays unrotated whatever its parent or
        // physics does.
        transform.eulerAngles = Vector3.zero;
    }
}
