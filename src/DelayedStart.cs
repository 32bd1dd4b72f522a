/*
 * Freezes game time for 8 real seconds when the object starts, then hides the countdown object and
 * restores normal time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DelayedStart : MonoBehaviour
{
    public GameObject countDown;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine("StartDelay");
    }

    IEnumerator StartDelay()
    {
        Time.timeScale = 0f;
        // Unscaled clock, because scaled time does not advance at timeScale 0.
        float pauseTime = Time.realtimeSinceStartup + 8f;
        while (Time.realtimeSinceStartup < pauseTime)

            yield return 0;
        countDown.gameObject.SetActive(false);
        Time.timeScale = 1f;
    }
}
