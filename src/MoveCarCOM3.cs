/*
 * Steers the car from bytes on COM3 at 9600 baud, read each frame: byte 1 sets rightward velocity,
 * 2 sets leftward velocity, and other bytes change nothing.
 */
using UnityEngine;
using System.IO.Ports;
using System;

public class MoveCarCOM3 : MonoBehaviour
{
    Rigidbody rb;
    public float speed = 3.0f;
    private float amountToMove;

    SerialPort sp = new SerialPort("COM3", 9600);

    void Start()
    {
        sp.Open();
        sp.ReadTimeout = 1;
        rb = GetComponent<Rigidbody>();
        // Freezing rotation stops physics from spinning the body while its velocity is set
        // directly.
        rb.freezeRotation = true;
    }

    // Update is called once per frame
    void Update()
    {
        amountToMove = speed * Time.deltaTime;

        if (sp.IsOpen)
            try
            {
                MoveObject(sp.ReadByte());
                print(sp.ReadByte());
            }
            catch (Exception)
            {
            }
    }

    void MoveObject(int direction)
    {
        if (direction == 1)
        {
            rb.velocity = Vector3.right * speed; ;
        }

        if (direction == 2)
        {
            rb.velocity = Vector3.left * speed;
        }
    }
}
