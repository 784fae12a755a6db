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
		// Passes the camera's world position as the target, so this object faces the camera
		// wherever it sits.
		transform.LookAt(cameraToUse.transform.position);
	}
}
