/*
 * Runs an endless-scrolling intro scene. Road pieces and scenery (zombies, cars, rocks) under this
 * object slide toward world −z every frame while a truck animation plays. Start gathers the
 * children of fixed child paths, takes the first road's position as the respawn point and the last
 * road's z as the cutoff, and then starts the ObjectCreate coroutine. That coroutine activates
 * scenery pieces one at a time at random intervals and adds them to `moveObject`. Update moves the
 * roads and only the scenery already added there. Roads that pass the cutoff jump back to the
 * respawn point; scenery that passes it gets a new random x and an extra random yaw.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IntroStoryProduction : MonoBehaviour
{
    /// <summary>
    /// This is a distance per frame, not per second, because Translate uses it without
    /// Time.deltaTime, so scrolling speed depends on frame rate.
    /// </summary>
    public float mapMoveSpeed = 0.05f;
    public Animator iceCreamTruckAnim;

    /// <summary>
    /// Holds the scenery that ObjectCreate has activated so far. Scenery not yet activated stays
    /// still.
    /// </summary>
    private List<GameObject> moveObject= new List<GameObject> ();

    private GameObject[] roads;
    private GameObject[] zombies;
    private GameObject[] cars;
    private GameObject[] rocks;

    /// <summary>
    /// Spot a road piece is moved to once it passes ObjectDeadZone.
    /// </summary>
    private Vector3 roadSpon;
    /// <summary>
    /// World z below which roads are reset and scenery is given a new random x.
    /// </summary>
    private float ObjectDeadZone;

    /// <summary>
    /// When false, Update skips all road and scenery movement.
    /// </summary>
    private bool isGroundMove = true;

    void Start ()
    {
        // Each of these child paths must exist. Transform.Find returns null for a missing path,
        // and `.childCount` would then throw.
        roads = new GameObject[transform.Find("Roads").childCount];
        zombies = new GameObject[transform.Find("OtherObject/Zombies").childCount];
        cars = new GameObject[transform.Find("OtherObject/Cars").childCount];
        rocks = new GameObject[transform.Find("OtherObject/Rocks").childCount];
        
        for (int i = 0; i < roads.Length; i++)
        {
            roads[i] = transform.Find("Roads").GetChild(i).gameObject;
        }

        for (int i = 0; i < zombies.Length; i++)
        {
            zombies[i] = transform.Find("OtherObject/Zombies").GetChild(i).gameObject;
        }

        for (int i = 0; i < cars.Length; i++)
        {
            cars[i] = transform.Find("OtherObject/Cars").GetChild(i).gameObject;
        }

        for (int i = 0; i < rocks.Length; i++)
        {
            rocks[i] = transform.Find("OtherObject/Rocks").GetChild(i).gameObject;
        }

        // "Roads" needs at least one child, and child order matters: the first child gives the
        // spawn point and the last gives the cutoff. For example, with children at z 40, 20 and 0,
        // the spawn point is z 40 and the cutoff is z 0. A piece starting at z 20 and moving 0.05
        // per frame drops below 0 after about 400 frames and jumps to z 40.
        roadSpon = roads[0].transform.position;
        ObjectDeadZone = roads[roads.Length - 1].transform.position.z;

        StartCoroutine ("ObjectCreate");

        iceCreamTruckAnim.Play("run");
    }

    void Update ()
    {
        if (isGroundMove == true)
        {
            RoadUpdate ();
            ObjectUpdate ();
        }
    }

    private void RoadUpdate()
    {
        for (int i = 0; i < roads.Length; i++) {
            // World space keeps the movement along global −z whatever each road's rotation is.
            roads [i].transform.Translate (new Vector3(0, 0, -mapMoveSpeed), Space.World);
            if(roads [i].transform.position.z < ObjectDeadZone)
            {
                // The whole position is set to the spawn point, x and y included, not just z.
                roads [i].transform.position = roadSpon;
            }
        }
    }

    private void ObjectUpdate()
    {
        for(int i = 0; i < moveObject.Count; i++)
        {
            moveObject[i].transform.Translate (new Vector3(0, 0, -mapMoveSpeed), Space.World);
            // RandomPosNRotate leaves z unchanged, so an object past the cutoff stays past it. It
            // then gets a new x and an added rotation on every later frame while it keeps moving.
            if (moveObject [i].transform.position.z < ObjectDeadZone) {   
                RandomPosNRotate (moveObject[i]);
            }
        }
    }

    private void RandomPosNRotate(GameObject go)
    {
        // The integer Range excludes its upper bound, so `sign` is 0 or 1, a coin flip. It chooses
        // the left band (−6.5 to −2) or the right band (2 to 6.5), which keeps every placement at
        // least 2 units from x = 0.
        int sign = UnityEngine.Random.Range (0, 2);
        float posX = 0;
        if (sign == 1) {
            posX = UnityEngine.Random.Range (-6.5f, -2);
        }else
        {
            posX = UnityEngine.Random.Range (2, 6.5f);          
        }
        Vector3 pos = go.transform.position;
        go.transform.position = new Vector3 (posX, pos.y, pos.z);

        float angle = UnityEngine.Random.Range (0, 360f);
        // Rotate adds to the current rotation rather than replacing it, so repeated calls keep
        // turning the object.
        go.transform.Rotate(new Vector3(0, angle, 0));
    }

    IEnumerator ObjectCreate()
    {
        int zombieNum = 0;
        int carsNum = 0;
        int rocksNum = 0;

        bool isZombieMakeFinish = false;
        bool isCarMakeFinish = false;
        bool isRockMakeFinish = false;

        bool isUpdateFinish = false;

        // The loop ends only after all three kinds are marked finished. A kind is marked finished
        // only when it is picked after running out. An empty array is marked finished the first
        // time it is picked.
        while (isUpdateFinish == false)
        {
            if (isZombieMakeFinish == true && isCarMakeFinish == true && isRockMakeFinish == true) {
                isUpdateFinish = true;
                continue;
            }

            // The delay is rolled before knowing whether the pick succeeds. When the pick hits an
            // exhausted kind, `continue` skips the wait and picks again in the same frame.
            float spawnDelay = UnityEngine.Random.Range (2f, 4f);
            int objectRand = UnityEngine.Random.Range (0, 3);
            GameObject target = null;
            if (objectRand == 0)
            {
                if (zombieNum < zombies.Length) {
                    target = zombies [zombieNum];
                    zombies [zombieNum].SetActive (true);
                    moveObject.Add (zombies [zombieNum]);
                    zombieNum++;
                }
                else
                {
                    isZombieMakeFinish = true;
                    continue;
                }
            }
            else if (objectRand == 1)
            {
                if (carsNum < cars.Length) {
                    target = cars [carsNum];
                    cars [carsNum].SetActive (true);
                    moveObject.Add (cars [carsNum]);
                    carsNum++;
                }
                else
                {
                    isCarMakeFinish = true;
                    continue;
                }
            }
            else if (objectRand == 2)
            {
                if (rocksNum < rocks.Length) {
                    target = rocks [rocksNum];
                    rocks [rocksNum].SetActive (true);
                    moveObject.Add (rocks [rocksNum]);
                    rocksNum++;
                }
                else
                {
                    isRockMakeFinish = true;
                    continue;
                }
            }

            // `target` is never null here, because `objectRand` is only 0, 1 or 2 and each branch
            // either assigns it or continues.
            RandomPosNRotate (target);

            // WaitForSeconds uses scaled time, so a spawn gap of 2 to 4 seconds stretches if the
            // game's time scale is lowered.
            yield return new WaitForSeconds (spawnDelay);
        }
    }
}
