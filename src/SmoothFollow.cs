/*
 * Keeps the camera a fixed distance behind its target, easing its yaw toward the target's yaw and
 * its height toward the target's height plus an offset each LateUpdate, then aiming it at the
 * target.
 */
using System;
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Follow")]
[Serializable]
public class SmoothFollow : MonoBehaviour
{
public Transform target;
public float distance;
public float height;
public float heightDamping;
public float rotationDamping;

public SmoothFollow()
{
    distance = 10f;
    height = 5f;
    heightDamping = 2f;
    rotationDamping = 3f;
}

public virtual void LateUpdate()
{
    if (!target)
        return;
    var wantedRotationAngle = target.eulerAngles.y;
    var wantedHeight = target.position.y + height;
    var currentRotationAngle = transform.eulerAngles.y;
    var currentHeight = transform.position.y;
    // LerpAngle takes the short way round, so 350 to 10 degrees passes through 0. At 60 fps with
    // damping 3, t is 0.05, which closes 5% of the remaining gap per frame.
    currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
    currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
    Quaternion currentRotation = Quaternion.Euler(0f, currentRotationAngle, 0f);
    transform.position = target.position;
    // The rotation is yaw only, so this offset is horizontal. The height is overwritten separately
    // just after.
    transform.position = transform.position - currentRotation * Vector3.forward * distance;
    Vector3 position = transform.position;
    position.y = currentHeight;
    transform.position = position;
    transform.LookAt(target);
}
}
