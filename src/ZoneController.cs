/*
 * Moves and shrinks the zone mask toward a target chosen by NextZone, then tells GameController on
 * arrival, which advances the stage and calls NextZone again. GameController sets zoneSpeed and
 * movement when a stage's wait runs out. Scale steps by sizeSpeed and position by zoneSpeed, both
 * divided by zoneSpeedMultipiler.
 */
using System.Collections;
using UnityEngine;

public class ZoneController : MonoBehaviour
{
    [SerializeField] public GameObject zoneMask;
    [SerializeField] public GameObject zoneDebug;
    private Vector3 newZonePos;
    private Vector3 newZoneSize;
    [Header("Zone params"), SerializeField]
    public float zoneSpeed = 1f;
    [SerializeField] public float sizeSpeed = 1f;

    public bool movement;
    public float zoneSpeedMultipiler = 1f;

    public static ZoneController instance;

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        if (movement)
        {
            zoneMask.transform.localScale = Vector3.MoveTowards(zoneMask.transform.localScale, newZoneSize,
                (Time.deltaTime / zoneSpeedMultipiler) * sizeSpeed);
            zoneMask.transform.position = Vector3.MoveTowards(zoneMask.transform.position, newZonePos,
                (Time.deltaTime / zoneSpeedMultipiler) * zoneSpeed);

            // The end waits for both scale and position. MoveTowards lands exactly on its target,
            // so these equality tests are reached.
            if (zoneMask.transform.localScale == newZoneSize && zoneMask.transform.position == newZonePos)
            {
                movement = false;
                GameController.instance.ZoneEndMovement();
            }
        }
    }

    [ContextMenu("Test")]
    public void NextZone()
    {
        // A zero target marks the first call, which places the zone at whole coordinates from -25
        // to 24 with size 0.45. Later calls move the centre by up to 50 times the current size and
        // then halve it, e.g. from 0.45 the centre shifts up to 22.5 units and the size becomes
        // 0.225.
        if (newZonePos == Vector3.zero)
        {
            newZonePos = new Vector3(Random.Range(-25, 25), Random.Range(-25, 25), 0);
            newZoneSize = new Vector3(0.45f, 0.45f, 1);
        }
        else
        {
            var randomCirclePos = Random.insideUnitCircle;

            newZonePos += new Vector3(randomCirclePos.x, randomCirclePos.y, 0) * (50f * newZoneSize.x);
            newZoneSize = newZoneSize / 2;
        }

        zoneDebug.transform.localScale = newZoneSize;
        zoneDebug.transform.position = newZonePos;
        StartCoroutine(IDebugTest());
    }

    IEnumerator IDebugTest()
    {
        // The marker is scaled to 10000 for 0.1 seconds before it takes the new size.
        zoneDebug.transform.localScale = Vector3.one * 10000;
        yield return new WaitForSeconds(0.1f);
        zoneDebug.transform.localScale = newZoneSize;
    }

    public Vector3 RandomPosInZone()
    {
        // The radius is 50 times the target size, measured from the zone's centre.
        var randomCirclePos = Random.insideUnitCircle;

        return newZonePos + new Vector3(randomCirclePos.x, randomCirclePos.y, 0) * (50f * newZoneSize.x);
    }
}
