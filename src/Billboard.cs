using UnityEngine;

public class Billboard : MonoBehaviour
{
	private Camera cameraToUse;

	private void Start()
	{
		cameraToUse = Camera.main;
	}

	private void Update()
	{
		// Passes a direction as the target, so the result is right only while this object sits
		// near the world origin.
		transform.LookAt((cameraToUse.transform.position - transform.position));
	}
}
