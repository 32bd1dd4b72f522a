/*
 * Steers the player's car from bytes read off a serial port: 1 sets velocity right and 2 sets it
 * left at speed, and other bytes leave it unchanged.
 */
using System;
using UnityEngine;
using System.IO.Ports;

public class MoveCarCOM2 : MonoBehaviour
{
    Rigidbody rb;
    public float speed = 3.0f;
    private float amountToMove;

    SerialPort sp;

    void Start()
    {
        string[] ports = SerialPort.GetPortNames();

        foreach (string port in ports)
        {
            Debug.Log(port);
        }

        // Takes the second listed port name at 9600 baud, 8N1, so at least two ports must exist.
        sp = new SerialPort(ports[1], 9600, Parity.None, 8, StopBits.One);
        sp.Open();
        // A 1 ms timeout makes ReadByte throw quickly when no byte is waiting; the empty catch
        // lets the frame go on.
        sp.ReadTimeout = 1;
        sp.Write("2");

        rb = GetComponent<Rigidbody>();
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
