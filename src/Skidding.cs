/*
 * Shows skid marks, smoke and sound for one wheel. Each frame it reads the WheelCollider's ground
 * hit and turns the effects on while sideways slip reaches skidAt or a grounded rear wheel spins
 * below 300 rpm under throttle; otherwise it turns them off. Start moves the smoke below the wheel
 * and hides the skid mark.
 */
using System;
using UnityEngine;

[Serializable]
public class Skidding : MonoBehaviour
{
    private float currentFrictionValue;
    public float skidAt = 1.5f;
    private bool skidON;
    public GameObject SkidObj;
    public GameObject skidSmoke;
    public float smokeDepth = 0.4f;
    public bool rearWheel;
    public GameObject CarObj;
    private bool audioIN;

    public virtual void Start()
    {
        skidSmoke.transform.position = transform.position;
        var smokePosition = skidSmoke.transform.position;
        smokePosition.y -= smokeDepth;
        skidSmoke.transform.position = smokePosition;
        SkidObj.GetComponent<Renderer>().enabled = false;
        if (SkidObj.GetComponent<AudioSource>().enabled)
            audioIN = true;
        else
            audioIN = false;
    }

    public virtual void Update()
    {
        WheelHit hit;
        transform.GetComponent<WheelCollider>().GetGroundHit(out hit);
        currentFrictionValue = Mathf.Abs(hit.sidewaysSlip);
        var rpm = transform.GetComponent<WheelCollider>().rpm;
        // && binds tighter than ||, so slip at or above skidAt triggers alone, while the spin case
        // needs all four conditions.
        if (skidAt <= currentFrictionValue || rpm < 300 && CarObj.transform.root.GetComponent<CarController>().Sp == 1 && rearWheel && hit.collider != null)
        {
            // skidON makes the sound start once per skid instead of restarting every frame.
            if (!skidON)
            {
                if (audioIN)
                    SkidObj.GetComponent<AudioSource>().Play();
                skidON = true;
            }

            SkidObj.GetComponent<Renderer>().enabled = true;
            skidSmoke.GetComponent<ParticleEmitter>().emit = true;
        }
        else
        {
            SkidObj.GetComponent<Renderer>().enabled = false;
            if (audioIN)
                SkidObj.GetComponent<AudioSource>().Stop();
            skidON = false;
            skidSmoke.GetComponent<ParticleEmitter>().emit = false;
        }
    }

    public virtual void Main()
    {
    }
}
