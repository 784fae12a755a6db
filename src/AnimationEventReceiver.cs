/*
 * Exposes public methods with these names that do nothing, so invocations by these names find a
 * receiver.
 */
using UnityEngine;

public class AnimationEventReceiver : MonoBehaviour
{
	public void FootR()
	{
	}
	public void FootL()
	{
	}
	public void Hit()
	{
	}
	public void Land()
	{
	}
	public void Shoot()
	{
	}
	public void DisableIK()
	{
	}
	public void EnableIK()
	{
	}
}
