/*
 * Pushes the rigidbody up each physics step with mass times 5 plus a sine wobble, so mass 2 and
 * mag 10 give a force from 0 to 20.
 */
using System;
using UnityEngine;

[Serializable]
public class siny : MonoBehaviour
{
public float mag;
public float freq;
private float x;
private Rigidbody rb;

public siny()
{
    mag = 10f;
    freq = 10f;
}

public virtual void Start() => rb = rigidbody;

public virtual void FixedUpdate()
{
    x += 1;
    float force = rb.mass * 5 + Mathf.Sin(x * freq) * mag;
    rb.AddForce(0f, force, 0f);
}
}
