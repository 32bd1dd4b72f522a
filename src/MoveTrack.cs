using UnityEngine;

public class MoveTrack : MonoBehaviour
{
    public float speed;
    Vector2 offset;
    // Update is called once per frame
    void Update()
    {
        // Offset grows with scaled time, so the track scroll freezes while timeScale is 0.
        offset = new Vector2(0, Time.time * speed);
        GetComponent<Renderer>().material.mainTextureOffset = offset; 
    }
}
