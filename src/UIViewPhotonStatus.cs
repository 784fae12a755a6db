/*
 * Shows a loading canvas with a localized server-status line while the Photon client is connected
 * but neither joined nor in the PeerCreated state. Update does work only on frames where the
 * detailed connection state has changed. It then builds the message from the localized region
 * name, the state name and a tip chosen once in Start. ShowItems keeps its own isShowing flag, so
 * UIManager is called only when visibility actually flips.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using System;


public class UIViewPhotonStatus : MonoBehaviour {

	[SerializeField]
	private Text textToUse;

	[SerializeField]
	private CanvasScaler canvasScalerToAdjust;

	private bool isShowing = false;

	private string pickedTip = "";


	private ClientState previousState;

	void Start () {
		// A ratio below 1.7 (4:3 gives 1.33) makes the scaler match width; wider screens (16:9
		// gives 1.78) make it match height.
		float currentAspectRatio = (float) Screen.width / (float) Screen.height;
		if (currentAspectRatio < 1.7f)
			canvasScalerToAdjust.matchWidthOrHeight = 0f;
		else {
			canvasScalerToAdjust.matchWidthOrHeight = 1f;
		}
		// The integer overload of Random.Range excludes its upper bound, so keys run from tip_1 to
		// tip_19.
		pickedTip = LanguageManager.Instance.GetTextValue("UI.Tutorial.tip_"+UnityEngine.Random.Range(1,20));
	}

	void Update () {

		// previousState starts at the enum's default value.
		if (previousState == PhotonNetwork.connectionStateDetailed) {
			return;
		}
		previousState = PhotonNetwork.connectionStateDetailed;

		if (PhotonNetwork.connected && PhotonNetwork.connectionStateDetailed != ClientState.Joined && PhotonNetwork.connectionStateDetailed != ClientState.PeerCreated) {

			string regionToUse = "";
			// Any region without a case leaves regionToUse empty.
			switch (PhotonNetwork.networkingPeer.CloudRegion) {
			case CloudRegionCode.@in:
				regionToUse = LanguageManager.Instance.GetTextValue("Server.INDIA");
				break;
			case CloudRegionCode.asia:
				regionToUse = LanguageManager.Instance.GetTextValue("Server.ASIA");
				break;
			case CloudRegionCode.au:
				regionToUse = LanguageManager.Instance.GetTextValue("Server.AUSTRALIA");
				break;
			case CloudRegionCode.cae:
				regionToUse = LanguageManager.Instance.GetTextValue("Server.CANADA");
				break;
			case CloudRegionCode.eu:
				regionToUse = LanguageManager.Instance.GetTextValue("Server.EU");
				break;
			case CloudRegionCode.jp:
				regionToUse = LanguageManager.Instance.GetTextValue("Server.JAPAN");
				break;
			case CloudRegionCode.kr:
				regionToUse = LanguageManager.Instance.GetTextValue("Server.KOREA");
				break;
			case CloudRegionCode.ru:
				regionToUse = LanguageManager.Instance.GetTextValue("Server.RUSSIA_WEST");
				break;
			case CloudRegionCode.rue:
				regionToUse = LanguageManager.Instance.GetTextValue("Server.RUSSIA_EAST");
				break;
			case CloudRegionCode.sa:
				regionToUse = LanguageManager.Instance.GetTextValue("Server.SOUTH_AMERICA");
				break;
			case CloudRegionCode.us:
				regionToUse = LanguageManager.Instance.GetTextValue("Server.US_EAST");
				break;
			case CloudRegionCode.usw:
				regionToUse = LanguageManager.Instance.GetTextValue("Server.US_WEST");
				break;
			}
			// The tip is appended after formatting, so braces inside it are never treated as
			// placeholders.
			textToUse.text = string.Format (LanguageManager.Instance.GetTextValue ("UI.Message.server_status"), regionToUse, PhotonNetwork.connectionStateDetailed.ToString()) + pickedTip;
			ShowItems (true);
		} else {
			ShowItems (false);
		}
	}


	/// <summary>
	/// Repeated calls with the current visibility do nothing.
	/// </summary>
	void ShowItems(bool toSet) {
		if (isShowing) {
			if (!toSet) {
				isShowing = false;
				UIManager.Instance.HideCanvas("Loading Canvas");
			}
		}
		else {
			if (toSet) {
				isShowing = true;
				UIManager.Instance.ShowCanvas("Loading Canvas");
			}
		}
	}
}
