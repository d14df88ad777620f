using System;
using UnityEngine;

/// <summary>
/// Bobs the body up and down around a fixed local height to fake engine vibration.
/// </summary>
[Serializable]
public class CarBodyVibrate : MonoBehaviour
{
    public virtual void Start()
    {
    }

    public virtual void FixedUpdate()
    {
        // Height stays within 0.8653848 ± 0.02; the sine repeats about every 0.21 s.
        var b = 0.8653848f + Mathf.Sin(Time.time * 30) * 0.02f;
        var v = transform.localPosition;
        v.y = b;
        transform.localPosition = v;
    }

    public virtual void Main()
    {
    }
}
