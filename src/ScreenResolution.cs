using UnityEngine;

public class ScreenResolution : MonoBehaviour
{
    // Start is called before the first frame update

    private void Start()
    {
    
        Screen.orientation = ScreenOrientation.AutoRotation;
    }
    // Update is called once per frame
    void Update()
    {
        
    }

    private void Awake()
    {
        
        // Windowed portrait 430x700 is set in Awake, before any Start runs.
        Screen.SetResolution(430, 700, false);
        Screen.fullScreen = false;
    }
}
