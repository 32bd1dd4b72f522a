/*
 * Moves the car along its local up axis at speed units per second and destroys it once its world y
 * falls below -7.
 */
using UnityEngine;

public class EnemyMoveCar : MonoBehaviour
{
    public float speed = 2f;
    public float Length { get; internal set; }

    // Update is called once per frame
    void Update()
    {
        transform.Translate(new Vector3(0, 1, 0) * speed * Time.deltaTime);
        if (transform.position.y < -7f) { 
            Destroy(gameObject);
        }
            
    }
}
