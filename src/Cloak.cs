/*
 * Every frame draws a line through the pieces' positions, and every pendulumDelay seconds it
 * alternates the motor speed of the anchor's HingeJoint2D.
 */
using UnityEngine;

public class Cloak : MonoBehaviour
{
    private LineRenderer lr;
    public GameObject[] pieces;
    public GameObject anchor;

    public float pendulumDelay;
    public float motorSpeed;
    float timer = 0;

    // Start is called before the first frame update
    void Start()
    {
        lr = GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // for flapping
        
        for (int i = 0; i < pieces.Length; i++)
        {
            // The LineRenderer needs at least pieces.Length points for these indices.
            lr.SetPosition(i, pieces[i].transform.position);
        }

        if (Time.time > timer + pendulumDelay)
        {
            motorSpeed += 1;
            // Starting from 0, this alternates the speed 1, 0, 1, and so on.
            motorSpeed = motorSpeed % 2;

            var motor = new JointMotor2D
            {
                motorSpeed = motorSpeed,
                maxMotorTorque = 200
            };
            anchor.GetComponent<HingeJoint2D>().motor = motor;
            // Restarting the timer here makes the next switch come pendulumDelay seconds later.
            timer = Time.time;
        }
    }
}
