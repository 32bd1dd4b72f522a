/*
 * Same serial steering as the COM3 script but bound to COM21 at 9600 baud; the port is opened in
 * Start and must exist there, or Open throws.
 */
using UnityEngine;
using System.IO.Ports;
using System;

public class MoveCarCOMPORT : MonoBehaviour
{
    Rigidbody rb;
    public float speed = 3.0f;
    private float amountToMove;

    SerialPort sp = new SerialPort("COM21", 9600);

    void Start()
    {
        sp.Open();
        sp.ReadTimeout = 1;
        rb = GetComponent<Rigidbody>();
        rb.freezeRotation = true;
    }

    // Update is called once per frame
    void Update()
    {
        amountToMove = speed * Time.deltaTime;

        // Reads are only tried while the port is open; a timeout or other read error is swallowed
        // and the velocity from earlier frames is kept.
        if (sp.IsOpen)
            try
            {
                MoveObject(sp.ReadByte());
                print(sp.ReadByte());
            }
            catch(Exception)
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
