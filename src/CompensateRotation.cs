/*
 * Each frame, turns this object toward the target's rotation. With immediateApply it snaps;
 * otherwise it eases toward the rotation halfway between the character and the target.
 */
using UnityEngine;

public class CompensateRotation : MonoBehaviour
{
	[SerializeField]
	private Transform target;
	[SerializeField]
	private CharacterMovement characterMovement;

	private float rotationSpeed = 5f;

	[SerializeField]
	private bool immediateApply;

	private void Update()
	{
		var from = characterMovement.transform.rotation;
		var to = target.rotation;

		if (immediateApply)
		{
			transform.rotation = to;
		}
		else
		{
			var slerpTarget = Quaternion.Slerp(from, to, 0.5f);
			// At 60 fps the factor is 5 × 0.0167 ≈ 0.083 of the remaining angle per frame.
			transform.rotation = Quaternion.Slerp(transform.rotation, slerpTarget, rotationSpeed * Time.deltaTime);
		}
	}
}
