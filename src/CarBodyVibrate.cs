/*
 * Each physics step sets only the local y to 0.8653848 plus a sine of game time at 30 rad/s,
 * shaking the body by ±0.02.
 */
using System;
using UnityEngine;

[Serializable]
public class CarBodyVibrate : MonoBehaviour
{
    public virtual void Start()
    {
    }

    public virtual void FixedUpdate()
    {
        var position = transform.localPosition;
        position.y = 0.8653848f + Mathf.Sin(Time.time * 30) * 0.02f;
        transform.localPosition = position;
    }

    public virtual void Main()
    {
    }
}
