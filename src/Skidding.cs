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
        var ttc = true;
        // Places the smoke emitter at the wheel and smokeDepth below it.
        skidSmoke.transform.position = transform.position;
        var v1 = skidSmoke.transform.position.y - smokeDepth;
        var v2 = skidSmoke.transform.position;
        v2.y = v1;
        skidSmoke.transform.position = v2;
        SkidObj.GetComponent<Renderer>().enabled = false;
        if (SkidObj.GetComponent<AudioSource>().enabled == ttc)
            audioIN = true;
        else
            audioIN = false;
    }

    public virtual void Update()
    {
        var g = true;
        var hit = new WheelHit();
        transform.GetComponent<WheelCollider>().GetGroundHit(out hit);
        currentFrictionValue = Mathf.Abs(hit.sidewaysSlip);
        var rpm = transform.GetComponent<WheelCollider>().rpm;
        // && binds before ||, so a large sideways slip skids on its own. The low-rpm case needs
        // all of these: rpm under 300, accelerator held, rear wheel, and wheel on the ground.
        if (skidAt <= currentFrictionValue || rpm < 300 && CarObj.transform.root.GetComponent<CarController>().Sp == 1 && rearWheel == g && hit.collider != null)
        {
            // skidON makes the screech start once per skid instead of restarting every frame.
            if (!skidON)
            {
                if (audioIN == g)
                    SkidObj.GetComponent<AudioSource>().Play();
                skidON = true;
            }

            SkidObj.GetComponent<Renderer>().enabled = true;
            skidSmoke.GetComponent<ParticleEmitter>().emit = true;
        }
        else
        {
            SkidObj.GetComponent<Renderer>().enabled = false;
            if (audioIN == g)
                SkidObj.GetComponent<AudioSource>().Stop();
            skidON = false;
            skidSmoke.GetComponent<ParticleEmitter>().emit = false;
        }
    }

    public virtual void Main()
    {
    }
}
