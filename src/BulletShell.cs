/*
 * Moves a spawned shell along a gravity arc from its spawn pose, started in OnSpawn and stopped in
 * OnDespawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletShell : MonoBehaviour
{
    [SerializeField]
    private Vector3 initialVelocity;

    private void OnSpawn()
    {
        StartCoroutine(this.MovePositionCoroutine());
    }

    private void OnDespawn()
    {
        StopAllCoroutines();
    }
    
    IEnumerator MovePositionCoroutine()
    {
        float passed = 0f;
        Vector3 originalPosition = this.transform.position;
        Vector3 initialGlobalVelocity = this.transform.TransformDirection(this.initialVelocity);
        while (true)
        {
            // Closed-form position p0 + v·t + ½g·t², with the local initial velocity turned into
            // world space once, so the arc does not depend on frame rate; yielding a plain value
            // waits one frame.
            this.transform.position = originalPosition + initialGlobalVelocity * passed + 0.5f * (Physics.gravity * passed * passed);
            passed += Time.deltaTime;
            yield return -1f;
        }
    }
}
