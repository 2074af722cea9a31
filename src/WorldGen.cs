/*
 * Builds a square map as a child tree under a new "Map" object. It lays a water border and a sand
 * ring, then places buildings, trees, rocks and loot in that order on inner cells. Each pass uses
 * a Perlin noise threshold and an overlap check, so later passes avoid what earlier ones placed.
 * Generation runs when the regen flag is ticked in the inspector, which first destroys the old
 * map, or from the context menu. Every cell (x, y) sits at world position (mapSize / 2 - x,
 * mapSize / 2 - y).
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldGen : MonoBehaviour
{
    [Header("Prefabs")]
    [SerializeField]
    private GameObject grass;
    [SerializeField]
    private GameObject sand;
    [SerializeField]
    private GameObject water;
    [SerializeField]
    private GameObject wood;
    [SerializeField]
    private GameObject rock1;
    [SerializeField]
    private GameObject rock2;
    [SerializeField]
    private GameObject[] buldings;
    [SerializeField]
    private Loot[] loot;
    [SerializeField]
    private bool regen;

    private GameObject map;


    [Header("Generator")]
    [SerializeField]
    [Range(4, 100)]
    private int mapSize = 100;
    [SerializeField]
    [Range(1, 10)]
    private int waterSize = 1;
    [SerializeField]
    public float xScale = 1;
    public float woodGenVal = 1;

    public float rockGenVal = 1;
    public float lootGenValue = 1;
    public float buildingGenVal = 1;

    void Awake()
    {
        // Ticks is a long, so the cast keeps only its low bits, which still differ between runs.
        Random.seed = (int)System.DateTime.Now.Ticks;
    }

    private void DestroyAll()
    {
        if (map == null)
            return;

        for (int ind = 0; ind < map.transform.childCount; ind++)
        {
            Destroy(map.transform.GetChild(ind).gameObject);
        }

        // Hidden at once, so the new map's overlap checks do not see the old objects, and the old
        // Map object goes with its children.
        map.SetActive(false);
        Destroy(map);
    }

    [ContextMenu("Test")]
    private void Generate()
    {
        // OverlapBox has to see trigger colliders too, or pickups and trees would not block
        // placement. This is switched off at the end, whatever it was before.
        Physics2D.queriesHitTriggers = true;

        map = new GameObject("Map");

        // Generate Map
        Debug.Log("Generate Map");

        for (int x = 0; x < mapSize; x++)
        {
            for (int y = 0; y < mapSize; y++)
            {
                // Water fills the three outer rows and columns: 0-2 and 97-99 on a 100-cell map.
                if( // Generation water
                    x >= 0 && x < 3 || y >= 0 && y < 3 ||
                    x <= mapSize - 1 && x > mapSize - 4 || y <= mapSize - 1 && y > mapSize - 4
                    )
                {
                    // Integer division centres the grid. For mapSize 100, x = 0 is at 50 and x =
                    // 99 at -49, so x grows toward negative world x.
                    GameObject waterTile = Instantiate(water, new Vector3(mapSize / 2 - x, mapSize / 2 - y, 0), Quaternion.identity);
                    waterTile.transform.SetParent(map.transform);

                    SpriteRenderer sprite = waterTile.GetComponent<SpriteRenderer>();

                    // Random.Range(0, 10) gives 0 to 9, so each flip happens for 6 to 9, 40
                    // percent of the time.
                    if(Random.Range(0, 10) > 5)
                    {
                        sprite.flipX = true;
                    }

                    if (Random.Range(0, 10) > 5)
                    {
                        sprite.flipY = true;
                    }
                }

                // A one-cell sand ring at index 3 and mapSize - 4, just inside the water.
                if ( // Generation sand
                     (x == 3 && x < mapSize - 4 && y > 2 && y < mapSize - 3) ||
                     (y == 3 && y < mapSize - 4 && x > 2 && x < mapSize - 3) ||
                     (y == mapSize - 4 && x > 2 && x < mapSize - 3) ||
                     (x == mapSize - 4 && y > 3 && y < mapSize - 4)
                    )
                {
                    GameObject sandTile = Instantiate(sand, new Vector3(mapSize / 2 - x, mapSize / 2 - y, 0), Quaternion.identity);
                    sandTile.transform.SetParent(map.transform);

                    SpriteRenderer sprite = sandTile.GetComponent<SpriteRenderer>();

                    if (Random.Range(0, 10) > 5)
                    {
                        sprite.flipX = true;
                    }

                    if (Random.Range(0, 10) > 5)
                    {
                        sprite.flipY = true;
                    }
                }
            }
        }

        // Generation building

        for (int x = 4; x < mapSize - 4; x++)
        {
            // Inner passes skip four cells on each side, past the water and sand. A map of size 8
            // or less gets no objects.
            for (int y = 4; y < mapSize - 4; y++)
            {
                // Buildings and trees share xScale on both axes, so they read the same noise field
                // and differ only by threshold.
                float xCoord = x * xScale;
                float yCoord = y * xScale;

                float sample = Mathf.PerlinNoise(xCoord, yCoord);

                // An 8 by 8 box must be empty, which keeps buildings apart and off anything
                // already placed.
                Collider2D col = Physics2D.OverlapBox(new Vector2(mapSize / 2 - x, mapSize / 2 - y), Vector2.one * 8, 0);

                if (col == null && sample > buildingGenVal)
                {
                    GameObject obj = Instantiate(buldings[Random.Range(0, buldings.Length)], new Vector3(mapSize / 2 - x, mapSize / 2 - y, 0), Quaternion.identity);

                    // Later rolls overwrite earlier ones. Random.Range(0, 1) always returns 0, so
                    // the angle is 90 before the last three rolls. Outcomes: 0 with 1/4, 270 with
                    // 3/4 × 1/3 = 1/4, 180 with 1/2 × 1/2 = 1/4, otherwise 90. Each angle comes up
                    // 25 percent of the time.
                    if (Random.Range(0, 5) == 0)
                    {
                        obj.transform.eulerAngles = new Vector3(0, 0, 0);
                    }

                    if (Random.Range(0, 1) == 0)
                    {
                        obj.transform.eulerAngles = new Vector3(0, 0, 90);
                    }

                    if (Random.Range(0, 2) == 0)
                    {
                        obj.transform.eulerAngles = new Vector3(0, 0, 180);
                    }

                    if (Random.Range(0, 3) == 0)
                    {
                        obj.transform.eulerAngles = new Vector3(0, 0, 270);
                    }

                    if (Random.Range(0, 4) == 0)
                    {
                        obj.transform.eulerAngles = new Vector3(0, 0, 0);
                    }

                    // Parenting to the map is what lets DestroyAll remove the building on the next
                    // regen.
                    obj.transform.SetParent(map.transform);
                }

            }
        }


        // Generation wood
        for (int x = 4; x < mapSize - 4; x++)
        {
            for (int y = 4; y < mapSize - 4; y++)
            {
                float xCoord = x * xScale;
                float yCoord = y * xScale;

                float sample = Mathf.PerlinNoise(xCoord, yCoord);

                // Trees only need their own cell free, so they may sit right beside buildings.
                Collider2D col = Physics2D.OverlapBox(new Vector2(mapSize / 2 - x, mapSize / 2 - y), Vector2.one, 0);

                if (col == null && sample > woodGenVal)
                {
                    GameObject obj = Instantiate(wood, new Vector3(mapSize / 2 - x, mapSize / 2 - y, 0), Quaternion.identity);
                    obj.transform.SetParent(map.transform);
                }
            }
        }

        // Generation rock
        for (int x = 4; x < mapSize - 4; x++)
        {
            for (int y = 4; y < mapSize - 4; y++)
            {
                // Rocks and loot sample noise at a fixed 1.4 step instead of xScale, so both
                // follow the same pattern.
                float xCoord = x * 1.4f;
                float yCoord = y * 1.4f;

                float sample = Mathf.PerlinNoise(xCoord, yCoord);

                if (sample > rockGenVal)
                {
                    Collider2D col = Physics2D.OverlapBox(new Vector2(mapSize / 2 - x, mapSize / 2 - y), Vector2.one, 0);

                    if(col == null)
                    {
                        if (Random.Range(0, 2) == 0)
                        {
                            GameObject obj = Instantiate(rock1, new Vector3(mapSize / 2 - x, mapSize / 2 - y, 0), Quaternion.identity);
                            obj.transform.SetParent(map.transform);
                        }
                        else
                        {
                            GameObject obj = Instantiate(rock2, new Vector3(mapSize / 2 - x, mapSize / 2 - y, 0), Quaternion.identity);
                            obj.transform.SetParent(map.transform);
                        }
                    }
                }
            }
        }

        // Generation loot

        for (int x = 4; x < mapSize - 4; x++)
        {
            for (int y = 4; y < mapSize - 4; y++)
            {
                float xCoord = x * 1.4f;
                float yCoord = y * 1.4f;

                float sample = Mathf.PerlinNoise(xCoord, yCoord);

                if (sample > lootGenValue)
                {
                    // The check box is only 1/8 of a cell, so loot spawns unless something sits
                    // almost on the cell centre.
                    Collider2D col = Physics2D.OverlapBox(new Vector2(mapSize / 2 - x, mapSize / 2 - y), Vector2.one / 8, 0);

                    if (col == null)
                    {
                        for (int i = 0; i < loot.Length; i++)
                        {
                            // Each entry is rolled on its own. (int)(Random.value * 100) runs 0 to
                            // 100, so chance 30 needs 71 or more, about 30 percent, and one cell
                            // can drop several items.
                            if ((int)(Random.value * 100f) > 100 - loot[i].chance)
                            {
                                GameObject obj = Instantiate(loot[i].lootObject, new Vector3(mapSize / 2 - x, mapSize / 2 - y, 0), Quaternion.identity);
                                // Random.Range with ints gives -200 to 199 on each axis, which
                                // scatters items off the cell.
                                obj.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(-200, 200), Random.Range(-200, 200)));
                                obj.transform.SetParent(map.transform);
                            }
                        }
                    }
                }
            }
        }

        // Turned off once placement is done, so gameplay raycasts and overlaps ignore triggers
        // again.
        Physics2D.queriesHitTriggers = false;
    }

    private void Update()
    {
        // The flag is cleared before rebuilding so the map is made once per tick. Calling Generate
        // from the context menu does not clear the old map.
        if (regen)
        {
            regen = false;
            DestroyAll();
            Generate();
        }
    }
}
