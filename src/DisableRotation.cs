using UnityEngine;

public class DisableRotation : MonoBehaviour
{
    Vector3 vec=Vector3.zero;
    void Awake()
    {
        vec=new Vector3(0, 0, 0);
    }

    // Update is called once per frame
    void Update()
    {
        // Resets world rotation every frame, so the object stays unrotated whatever its parent or
        // physics does.
        transform.eulerAngles = vec;
    }
}
