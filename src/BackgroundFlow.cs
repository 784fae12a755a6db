/*
 * Scrolls a raw image's texture each frame by shifting the UV rect's offset at a constant speed.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundFlow : MonoBehaviour
{
	public Vector2 speed = new Vector2(-0.07f, -0.05f);

	private Vector2 offset;

	[SerializeField]
	private RawImage rawImage;

	private void Update()
	{
		offset += speed * Time.deltaTime;

		// The remainder keeps the sign, so -1.02 wraps to -0.02 rather than 0.98.
		if (Mathf.Abs(offset.x) > 1.0f)
		{
			offset.x %= 1.0f;
		}

		if (Mathf.Abs(offset.y) > 1.0f)
		{
			offset.y %= 1.0f;
		}

		rawImage.uvRect = new Rect(offset, rawImage.uvRect.size);
	}
}
