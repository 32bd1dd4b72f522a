using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public AudioSource carSound;
    // Start is called before the first frame update
    void Start()
    {
        carSound = GetComponent<AudioSource>();
        // Delay matches the 8 second real-time countdown in DelayedStart, so the engine sound
        // starts as play begins.
        carSound.PlayDelayed(8f);
    }
}
