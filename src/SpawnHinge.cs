/*
 * Spawns drones as siblings of this object, stores them in the myDrones slots, and each frame
 * eases every living drone toward an evenly spaced point on a rotating ring. Start calls
 * SpawnADrone five times. Pressing N adds one more while a slot is free.
 */
using UnityEngine;

public class SpawnHinge : MonoBehaviour {



    public GameObject spawnObject;
    public bool isSingleShot;
    public float timer;
    public Transform [] myDrones;
    public int droneCount;

    public int nrOfSlots = 5;
    public float ringRadius = 10f;
    public float spawntime = 4f;
    public float angleSpeed = 2;
    public float lerpFactor = 0.3f;

    // Use this for initialization
	void Start () {
        timer = 0;
        // Empty slots, and slots whose drone was destroyed, read as null. Counting and layout skip
        // these.
        myDrones = new Transform[nrOfSlots];
        SpawnADrone();
        SpawnADrone();
        SpawnADrone();
        SpawnADrone();
        SpawnADrone();
    }
	
	// Update is called once per frame
	void Update () {

        timer += Time.deltaTime;
        if(timer >= spawntime)
        {
            timer = 0;
        }

        droneCount = CountTheDrones();

        
        // For the i-th living drone, the inner loop counts non-null slots until it reaches the
        // i-th one, so gaps in the array leave no gaps in the ring.
        for(int i=0; i< droneCount; i++)
        {
            int nulled = 0;
            for(int j=0; j < myDrones.Length; j++)
            {
                if(myDrones[j] != null)
                {
                    if (nulled == i)
                    {
                        var targetPos = GetTargetPosition(i + 1, droneCount, ringRadius, angleSpeed);
                        // With lerpFactor 0.3 the result keeps 30% of the old position, so each
                        // frame closes 70% of the gap to the target.
                        myDrones[j].localPosition = Vector3.Lerp(targetPos, myDrones[j].localPosition, lerpFactor);
                        break;
                    }
                    else
                    {
                        nulled++;
                    }
                }
            }

        }

        if (Input.GetKeyDown(KeyCode.N))
        {
            // A new drone is added only while fewer than nrOfSlots are alive.
            if(droneCount < nrOfSlots)
                SpawnADrone();
        }

    }


    private int CountTheDrones()
    {
        int result= 0;
        for(int i=0; i<myDrones.Length; i++)
        {
            if(myDrones[i]!= null)
            {
                result++;
            }
        }
        return result;
    }

    private Vector3 GetTargetPosition(int droneNr, int droneAmmount, float flyRadius, float newAngleSpeed)
    {
        // Delta is the drone's share of a full turn. Drone 1 of 4 gives 0.25, or 90 degrees, and
        // the ring turns at newAngleSpeed radians per second.
        float Delta = (float)droneNr * 1f / (float)droneAmmount;

 
        float TimeRadian = Delta * Mathf.PI * 2.0f;
        float SinOfTime = Mathf.Sin(TimeRadian + newAngleSpeed * Time.time) * flyRadius;
        float CosOfTime = Mathf.Cos(TimeRadian + newAngleSpeed * Time.time) * flyRadius;
        Vector3 calculatedPosition = new Vector3(SinOfTime, 0f, CosOfTime);

        return calculatedPosition;
    }

    private void SpawnADrone()
    {
        GameObject newSpawn = Instantiate(spawnObject, transform.position, spawnObject.transform.rotation);
        newSpawn.transform.SetParent(transform.parent);
        // droneCount is recounted from the slots on the next Update. If no slot is free, the new
        // drone is not stored.
        droneCount++;
        for (int i = 0; i < myDrones.Length; i++)
        {
            if(myDrones[i] == null)
            {
                myDrones[i] = newSpawn.transform;
                break;
            }
            
        }
        
    }

    private void LaunchADrone(int dronePosition)
    {
        
    }

    private void LaunchAllDrones()
    {

    }
}
