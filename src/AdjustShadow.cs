/*
 * Places a shadow renderer under a character whenever OnSpawn is invoked, and also on every late
 * update if updateEveryFrame is set. A grounded character gets the shadow at its own position.
 * Otherwise the shadow goes to a short downward raycast hit, or is hidden when nothing is hit.
 */
using UnityEngine;

public class AdjustShadow : MonoBehaviour
{
	[SerializeField]
	private float distanceToCheck = 1.5f;

	private int layerMask;

	[SerializeField]
	private Renderer rendererToUse;
	[SerializeField]
	private bool updateEveryFrame;

	[SerializeField]
	private CharacterMovement characterMovement;

	private void Awake()
	{
		// Bit mask of the two named layers, so the raycast ignores colliders on every other layer.
		layerMask = (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("Ground"));
	}

	private void LateUpdate()
	{
		if (updateEveryFrame)
		{
			UpdateShadow();
		}
	}

	private void OnSpawn()
	{
		UpdateShadow();
	}

	private void UpdateShadow()
	{
		if (characterMovement != null && characterMovement.IsOnGround == true)
		{
			rendererToUse.enabled = true;
			rendererToUse.transform.position = characterMovement.transform.position + Vector3.up * 0.05f;
			rendererToUse.transform.rotation = Quaternion.LookRotation(characterMovement.transform.up * -1);
		}
		else
		{
			RaycastHit hit;
			// The ray starts half a unit above the object, so ground slightly above its pivot
			// still counts; it reaches at most distanceToCheck below that start.
			if (Physics.Raycast(transform.position + Vector3.up * 0.5f, Vector3.down, out hit, distanceToCheck, layerMask))
			{
				rendererToUse.enabled = true;
				rendererToUse.transform.position = hit.point + Vector3.up * 0.05f;
				rendererToUse.transform.rotation = Quaternion.LookRotation(hit.normal * -1);
			}
			else
			{
				rendererToUse.enabled = false;
			}
		}
	}
}
