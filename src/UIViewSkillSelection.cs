/*
 * Shows the three-choice skill selection panel for the local player, plus a timed skill
 * description popup. ShowSkillSelection caches the local character's inventory and experience
 * components. It then fills each slot's background colour, level, name and icon from the offered
 * skills. OnButtonClick hides the panel and passes the chosen index to the experience component.
 * ShowSkillDescriptionHUD builds a coloured description that hides itself after five seconds.
 * OnAbortShowingSelection stops that timer and hides both views.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UIViewSkillSelection : MonoBehaviour
{
	public static UIViewSkillSelection Instance;

	[SerializeField]
	private Transform skillSelectionHUD;
	/// <summary>
	/// Set only by FinishShowingAnimation and cleared by HideSkillSelection.
	/// </summary>
	private bool isSkillSelectionShowing = false;

	[SerializeField]
	private List<Sprite> skillImageList;
	[SerializeField]
	private List<Image> skillIconImageList;

	[SerializeField]
	private List<Text> skillLevelTextList;
	[SerializeField]
	private List<Text> skillDescTextList;

	[SerializeField]
	private List<Color> skillBackgroundColorList;
	[SerializeField]
	private List<Image> skillBackgroundImageList;

	[SerializeField]
	private Transform skillDescriptionParent;
	[SerializeField]
	private Text skillDescriptionText;

	[SerializeField]
	private Animator skillSelectionAnimator;

	private CharacterInventory characterInventory;
	private CharacterExp characterExp;

	private void Awake()
	{
		// Both views start hidden before the instance is published.
		HideSkillSelection();
		HideSkillDescriptionHUD();

		Instance = this;
	}
	private void Update()
	{
		
	}

	public void ShowSkillSelection(List<Skill> skills)
	{
		// Without a local player object there are no components to read, so nothing is shown.
		if (!PhotonNetwork.connected || PhotonNetwork.player == null || PhotonNetwork.player.TagObject == null)
		{
			return;
		}

		// Components are fetched only while null and reused on later calls.
		if (characterInventory == null)
		{
			characterInventory = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterInventory>();
		}
		if (characterExp == null)
		{
			characterExp = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterExp>();
		}

		// Expects at least three offered skills, each with an id present in the balance skill
		// list. The background colour is indexed by the skill type's enum value, so the colour
		// list needs an entry for every type that occurs.
		for (int i = 0; i < 3; ++i)
		{
			SkillType currentType = ServerNetworkManager.Instance.BalanceInfo.SkillList.FirstOrDefault(n => n.Id == skills[i].SkillId).Type;
			skillBackgroundImageList[i].color = skillBackgroundColorList[(int)currentType];
		}

		// Active skills and already owned passives show their next level, Level + 1; for example,
		// a passive owned at level 2 shows 3. Unowned skills show 1.
		if (skills[0].IsActiveSkill || characterInventory.passiveSkillList.Contains(skills[0]) == true)
		{
			skillLevelTextList[0].text = (skills[0].Level + 1).ToString();
			skillDescTextList[0].text = LanguageManager.Instance.GetTextValue("Skill.Name." + skills[0].SkillId);
		}
		else
		{
			skillLevelTextList[0].text = "1";
			skillDescTextList[0].text = LanguageManager.Instance.GetTextValue("Skill.Name." + skills[0].SkillId);
		}
		
		// Icons are matched by sprite name equal to the skill id; with no match FirstOrDefault
		// yields null and the image loses its sprite.
		skillIconImageList[0].sprite = skillImageList.FirstOrDefault(n => n.name == skills[0].SkillId);

		if (skills[1].IsActiveSkill || characterInventory.passiveSkillList.Contains(skills[1]) == true)
		{
			skillLevelTextList[1].text = (skills[1].Level + 1).ToString();
			skillDescTextList[1].text = LanguageManager.Instance.GetTextValue("Skill.Name." + skills[1].SkillId);
		}
		else
		{
			skillLevelTextList[1].text = "1";
			skillDescTextList[1].text = LanguageManager.Instance.GetTextValue("Skill.Name." + skills[1].SkillId);
		}

		skillIconImageList[1].sprite = skillImageList.FirstOrDefault(n => n.name == skills[1].SkillId);

		if (skills[2].IsActiveSkill || characterInventory.passiveSkillList.Contains(skills[2]) == true)
		{
			skillLevelTextList[2].text = (skills[2].Level + 1).ToString();
			skillDescTextList[2].text = LanguageManager.Instance.GetTextValue("Skill.Name." + skills[2].SkillId);
		}
		else
		{
			skillLevelTextList[2].text = "1";
			skillDescTextList[2].text = LanguageManager.Instance.GetTextValue("Skill.Name." + skills[2].SkillId);
		}

		skillIconImageList[2].sprite = skillImageList.FirstOrDefault(n => n.name == skills[2].SkillId);

		skillSelectionHUD.gameObject.SetActive(true);
		skillSelectionAnimator.Play(0);
	}

	public void FinishShowingAnimation()
	{
		isSkillSelectionShowing = true;
	}

	private void HideSkillSelection()
	{
		skillSelectionHUD.gameObject.SetActive(false);
		isSkillSelectionShowing = false;
	}

	public void ShowSkillDescriptionHUD(Skill target, float additionalPower)
	{
		// Shows the current level, while the selection slots show Level + 1.
		string skillLevel = "Lv." + target.Level.ToString();
		string skillName = LanguageManager.Instance.GetTextValue("Skill.Name." + target.SkillId);
		string skillDesc = LanguageManager.Instance.GetTextValue("Skill.Desc." + target.SkillId);

		// The localized description is a format string: {0} gets power plus additionalPower in
		// red, {1} the on-time in yellow and {2} the cool time in cyan. For example, power 10 with
		// 2.5 extra renders 12.5.
		string waitingColor = string.Format("<color=red>{0}</color>", target.Power + additionalPower);
		string suppressColor = string.Format("<color=yellow>{0}</color>", target.OnTime);
		string coolTimeColor = string.Format("<color=cyan>{0}</color>", target.CoolTime);

		skillDescriptionText.text = skillLevel + " " + skillName + "\n" + string.Format(skillDesc, waitingColor, suppressColor, coolTimeColor);
		skillDescriptionParent.gameObject.SetActive(true);

		// Stopping first restarts the timer on every call, so the popup stays five seconds after
		// the latest call.
		StopAllCoroutines();
		StartCoroutine(HideSkillDescriptionHUDAfter(5f));
	}

	private IEnumerator HideSkillDescriptionHUDAfter(float after)
	{
		yield return new WaitForSeconds(after);

		HideSkillDescriptionHUD();
	}

	private void HideSkillDescriptionHUD()
	{
		skillDescriptionParent.gameObject.SetActive(false);
	}

	public void OnButtonClick(int index)
	{
		HideSkillSelection();

		// Relies on characterExp having been cached by an earlier ShowSkillSelection; index is the
		// chosen slot.
		characterExp.OnSkillSelection(index);
	}

	public void OnAbortShowingSelection()
	{
		// Cancels a pending description hide before hiding both views.
		StopAllCoroutines();
		
		HideSkillSelection();
		HideSkillDescriptionHUD();
	}
}
