/*
 * Sets up the serial input choice and starts a round. HandleInputData(1) labels the choice COM2
 * and enables MoveCarCOM2 on Ports; 0 only resets the label; other values do nothing. PlayNow
 * activates the countdown, delay, audio, car and spawner objects and hides the connected panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO.Ports;

public class COMPORTS : MonoBehaviour
{
    public bool COM2;

    public Text ports;

    public GameObject Ports;

    public GameObject Connected;

    public GameObject Car;

    public GameObject carSpawn;
    public GameObject audioMan;

    public GameObject count;
    public GameObject delayStart;

    public void PlayNow()
    {
        count.SetActive(true);
        delayStart.SetActive(true);
        audioMan.SetActive(true);
        Car.SetActive(true);
        carSpawn.SetActive(true);
        Connected.SetActive(false);
    }

    public void HandleInputData(int val)
    {
        if (val == 0)
        {
            ports.text = "COM PORT";
        }
        if (val == 1)
        {
            ports.text = "COM2";
            Ports.GetComponent<MoveCarCOM2>().enabled = true;
        }
    }
}
