using UnityEngine;

public class SpawnCars : MonoBehaviour
{
    public float maxPos = 2.5f, delayTimer = 1.0f;

    public GameObject[] cars;

    int carNo;

    float timer;

    // Start is called before the first frame update
    void Start()
    {
        timer = delayTimer;
    }

    // Update is called once per frame
    void Update()
    {
        timer -= Time.deltaTime;
        if (timer <= 0f)
        {
            // Spawn x is random in -2.5 to 2.5, independent of maxPos.
            Vector3 pos = new Vector3(Random.Range(-2.5f, 2.5f), transform.position.y, transform.position.z);            

            // Integer Range excludes 8, so the cars array needs at least 8 entries.
            carNo = Random.Range(0, 8);

            Instantiate(cars[carNo], pos, transform.rotation);

            // One car is spawned each delayTimer seconds of scaled time.
            timer = delayTimer;
        }
    }
}
