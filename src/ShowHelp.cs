/*
 * Turns on one of four help objects, chosen by the rounded z rotation of rootObject.
 */
using UnityEngine;

public class ShowHelp : MonoBehaviour {

    [SerializeField]
    GameObject rootObject;
    [SerializeField]
    GameObject fObject;
    [SerializeField]
    GameObject tObject;
    [SerializeField]
    GameObject ttObject;
    [SerializeField]
    GameObject foObject;

    GameObject usingObject;
	void Start () {

        // Rounding lets small float error still match a case; for example, 89.6 becomes 90 and
        // selects tObject.
        int angle = Mathf.RoundToInt(rootObject.transform.eulerAngles.z);
        // The mapping is 0 or 360 to fObject, 90 to tObject, 180 to foObject, and 270 to ttObject.
        // For negative angles, -90 and -270 map to the objects for 270 and 90.
        if (angle == 0)
        {
            usingObject = fObject;
        }
        if (angle == 90)
        {
            usingObject = tObject;
        }
        if (angle == 180)
        {
            usingObject = foObject;
        }
        if (angle == 270)
        {
            usingObject = ttObject;
        }
        if (angle == 360)
        {
            usingObject = fObject;
        }

        if (angle == 0)
        {
            usingObject = fObject;
        }
        if (angle == -90)
        {
            usingObject = ttObject;
        }
        if (angle == -180)
        {
            usingObject = foObject;
        }
        if (angle == -270)
        {
            usingObject = tObject;
        }
        if (angle == -360)
        {
            usingObject = fObject;
        }
        usingObject.SetActive(true);
    }
  
}
