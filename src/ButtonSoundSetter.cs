/*
 * On awake, makes the sibling button play the "Button" sound on click; PreventMultipleSetters logs
 * an error if the object carries more than one setter.
 */
using UnityEngine;

public class ButtonSoundSetter : MonoBehaviour
{
	private void Awake()
	{
		GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
		{
			SoundManager.Instance.PlaySound("Button");
		});
	}

	public void PreventMultipleSetters()
	{
		// Each setter adds its own listener in Awake, so two setters would play the sound twice
		// per click.
		if (gameObject.GetComponents<ButtonSoundSetter>().Length >= 2)
		{
			if (this.transform.parent != null)
			{
				Debug.LogError(this.transform.parent.name + "/" + this.name + " has multiple button sound setters!");
			}
			else
			{
				Debug.LogError(this.name + " has multiple button sound setters!");
			}
		}
	}
}
