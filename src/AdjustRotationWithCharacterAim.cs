/*
 * Each frame, tilts this object about its local X axis to the character's aim pitch, minus five
 * degrees.
 */
using UnityEngine;

public class AdjustRotationWithCharacterAim : MonoBehaviour
{
	[SerializeField]
	private CharacterAim characterAim;

	private void Update()
	{
		transform.localRotation = Quaternion.Euler(characterAim.AimingPointRelativeRotation.x - 5, 0, 0);
	}
}
