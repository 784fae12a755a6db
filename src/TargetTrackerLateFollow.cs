/*
 * Each LateUpdate nudges TargetToMove's local position a tiny amount along this object's recent
 * movement direction in its own XY plane, then eases it back to the origin once movement stops.
 */
using UnityEngine;

public class TargetTrackerLateFollow : MonoBehaviour
{
    public Transform TargetToMove;
    Vector3 previousPosition;
    [SerializeField] Vector3 direction;
    [SerializeField] Vector3 deviation;
    float appliedTime;

    void Start()
    {
        appliedTime = Time.timeSinceLevelLoad;
    }

    void LateUpdate()
    {
        if(TargetToMove != null)
        {
            Vector3 velocity = transform.position - previousPosition;
            
            // Re-aiming needs more than 0.1 units per second of movement and at most happens every
            // 0.5s; because Start sets appliedTime, the first-frame jump from a zero
            // previousPosition is ignored.
            if(velocity.magnitude/Time.deltaTime > 0.1f
                && Time.timeSinceLevelLoad - appliedTime > 0.5f)
            {
                direction = transform.InverseTransformDirection(transform.position - previousPosition);
                direction = (new Vector3(direction.x, direction.y, 0)).normalized;
                deviation = direction * 0.002f;
                appliedTime = Time.timeSinceLevelLoad;
            }
            else if(Time.timeSinceLevelLoad - appliedTime > 0.25f)
            {
                deviation = Vector3.zero;
            }
            
            // At 60 fps this closes about 8% of the remaining gap per frame.
            TargetToMove.localPosition = Vector3.Lerp(TargetToMove.localPosition, deviation, 5 * Time.deltaTime);
            previousPosition = transform.position;
        }
    }
}
