/*
 * Destroys its own game object once the frame times summed from its first Update reach
 * destroyAfter seconds, 2 by default.
 */
using System;
using UnityEngine;

[Serializable]
public class DestroyTimer : MonoBehaviour
{
    public float destroyAfter = 2;
    private float timer;

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
        timer += Time.deltaTime;
        if (timer >= destroyAfter)
            Destroy(gameObject);
    }

    public virtual void Main()
    {
    }
}
