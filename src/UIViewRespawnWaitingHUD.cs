/*
 * Runs the team-mode respawn waiting screen. ShowMenu opens the canvas, resets the countdown from
 * the balance info and starts a one-second coroutine that fills the slider and updates the label.
 * When the countdown runs out, or the player presses the button, OnRespawnButtonClicked may spend
 * a ticket, stops the countdown and hands over to the respawn HUD. Refresh chooses the respawn
 * panel from VIP pass, infinite-respawn ownership or ticket count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using SmartLocalization;

public class UIViewRespawnWaitingHUD : MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the latest awakened instance; other code reaches the HUD through it.
	/// </summary>
	public static UIViewRespawnWaitingHUD Instance;

	[TitleAttribute("UI References")]
	[SerializeField]
	private Text respawnTimeInfoText;
	[SerializeField]
	private Text respawnTipText;
	[SerializeField]
	private RectTransform vipBadgeInfo;
	[SerializeField]
	private Text vipBadgeText;
	[SerializeField]
	private List<Text> respawnButtonTextList;
	[SerializeField]
	private Slider waitingSlider;
	[SerializeField]
	private RectTransform respawnCountLimitedBack;
	[SerializeField]
	private Text respawnCountLimitedText;
	[SerializeField]
	private RectTransform respawnCountUnlimitedBack;
	[SerializeField]
	private RectTransform respawnVIPBack;

	/// <summary>
	/// Seconds elapsed since ShowMenu; drives the slider fill.
	/// </summary>
	private float time;
	/// <summary>
	/// Seconds remaining; counts down from the balance waiting time and must go negative to trigger
	/// the automatic respawn.
	/// </summary>
	private float waitingTime;

	private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
		foreach (var text in respawnButtonTextList)
		{
			text.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Teammode.immediately_respwan");
		}
		
		respawnTipText.text = string.Format("<color=cyan>[TIP]</color> {0}", LanguageManager.Instance.GetTextValue("UI.Ingame.Teammode.respawn_tip"));
		vipBadgeText.text = LanguageManager.Instance.GetTextValue("UI.Ingame.Teammode.vip_subscribing");
    }

	/// <summary>
	/// Loops until StopAllCoroutines in OnRespawnButtonClicked; each tick waits a full second
	/// first, so the first update comes one second after ShowMenu.
	/// </summary>
	private IEnumerator UpdateRespawnCountCoroutine()
	{
		while (true)
		{
			yield return new WaitForSeconds(1f);
			UpdateRespawnCount();
		}
	}

	private void UpdateRespawnCount()
	{
		time += 1f;
		waitingTime -= 1f;
		// With a 10-second wait, three ticks give a fill of 0.3; Clamp01 caps it at 1.
		waitingSlider.value = Mathf.Clamp01(time / ServerNetworkManager.Instance.BalanceInfo.TeamModeRespawnWaitingTime);

		// The check is strictly below zero: a 3-second wait shows 2, 1, 0, and the fourth tick, at
		// -1, respawns.
		if (waitingTime < 0)
		{
			respawnTimeInfoText.text = "";
			OnRespawnButtonClicked();
		}
		else
		{
			int count = Mathf.FloorToInt(waitingTime);
			respawnTimeInfoText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.title_team"), count);
		}
	}

	public void ShowMenu()
	{
		// No waiting screen is shown once the timer is in its ending mode.
		if (TimeController.Instance.timerMode == TimeController.TimerModeType.ENDING)
		{
			return;
		}

		UIManager.Instance.ShowCanvas("Respawn Waiting HUD Canvas");
		waitingTime = ServerNetworkManager.Instance.BalanceInfo.TeamModeRespawnWaitingTime;
		waitingSlider.value = 0;
		time = 0;
		// Shows the full wait before the first tick; this line formats the float itself, while
		// later ticks format a floored integer.
		respawnTimeInfoText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.Respawn.title_team"), waitingTime);

		// Each call starts a new countdown; they are only stopped in OnRespawnButtonClicked.
		StartCoroutine(UpdateRespawnCountCoroutine());
		Refresh();
	}

	private void Refresh()
	{
		// VIP takes precedence over infinite respawn; only players with neither see the ticket
		// counter.
		if (ServerNetworkManager.Instance.IsVIPPassOwned)
		{
			respawnVIPBack.gameObject.SetActive(true);
			respawnCountUnlimitedBack.gameObject.SetActive(false);
			respawnCountLimitedBack.gameObject.SetActive(false);
			vipBadgeInfo.gameObject.SetActive(true);
			respawnTipText.gameObject.SetActive(false);
		}
		else if (ServerNetworkManager.Instance.IsInfiniteRespawnOwned)
		{
			respawnVIPBack.gameObject.SetActive(false);
			respawnCountUnlimitedBack.gameObject.SetActive(true);
			respawnCountLimitedBack.gameObject.SetActive(false);
			vipBadgeInfo.gameObject.SetActive(false);
			respawnTipText.gameObject.SetActive(true);
		}
		else
		{
			respawnVIPBack.gameObject.SetActive(false);
			respawnCountUnlimitedBack.gameObject.SetActive(false);
			respawnCountLimitedBack.gameObject.SetActive(true);
			vipBadgeInfo.gameObject.SetActive(false);
			respawnTipText.gameObject.SetActive(true);
			
			// With no tickets the counter turns red and its button is disabled; for example, 3
			// tickets read "1 / 3".
			if (ServerNetworkManager.Instance.UserInventory.RespawnTicket == 0)
			{
				respawnCountLimitedText.text = "1 / 0";
				respawnCountLimitedText.color = new Color(1, 0, 0, 1);
				respawnCountLimitedBack.GetComponent<Button>().interactable = false;
			}
			else
			{
				respawnCountLimitedText.text = "1 / " + ServerNetworkManager.Instance.UserInventory.RespawnTicket.ToString();
				respawnCountLimitedText.color = new Color(1, 1, 1, 1);
				respawnCountLimitedBack.GetComponent<Button>().interactable = true;
			}
		}
	}

	public void OnRespawnButtonClicked()
	{
		// A ticket is spent only by players without VIP or infinite respawn who have one, and only
		// while at least one second of waiting remains, so the automatic respawn at a negative
		// waitingTime costs nothing.
		if (!ServerNetworkManager.Instance.IsInfiniteRespawnOwned && !ServerNetworkManager.Instance.IsVIPPassOwned)
		{
			if (ServerNetworkManager.Instance.UserInventory.RespawnTicket > 0 && waitingTime >= 1)
			{
				ServerNetworkManager.Instance.UserInventory.RespawnTicket--;
			}
		}

		// Stops the countdown before switching HUDs, so the coroutine cannot call this method
		// again.
		StopAllCoroutines();
		UIViewRespawnHUD.Instance.ShowMenu();
		HideMenu();
	}

	public void HideMenu()
	{
		UIManager.Instance.HideCanvas("Respawn Waiting HUD Canvas");
	}
}
