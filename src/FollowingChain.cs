/*
 * Each frame places this object on the line from head to probe, ratio of the way along: with 0.1
 * it sits one tenth from head.
 */
using UnityEngine;

public class FollowingChain : MonoBehaviour
{
	private void Update()
	{
		base.transform.position = Vector3.Lerp(this.head.position, this.probe.position, this.ratio);
	}

	[SerializeField]
	private Transform probe;

	[SerializeField]
	private Transform head;

	[SerializeField]
	private float ratio = 0.1f;
}
