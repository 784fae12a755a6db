/*
 * Destroys its game object once the accumulated frame time reaches life, 0.5 seconds by default.
 */
using UnityEngine;

public class AutoDestruction : MonoBehaviour
{
	[SerializeField]
	private float life = 0.5f;

	private float lifePassed;

	private void Update()
	{
		if (lifePassed < life)
		{
			lifePassed += Time.deltaTime;
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
