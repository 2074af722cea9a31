/*
 * Removes its game object after a serialized delay, counted from Awake.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour {



    [SerializeField]
    private float delay = 1f;



    void Awake()
    {

        Invoke("Destroy", delay);
    }

    void Destroy ()
    {
        Destroy(gameObject);
    }
}
