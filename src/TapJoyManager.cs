/*
 * Turns Tapjoy currency into in-game money. Init connects once and subscribes the handlers;
 * RequestPlacement shows a loading canvas and requests the placement's content, which is shown
 * when the request succeeds. When the content is dismissed, the balance is fetched after a delay,
 * the whole balance is spent, and the amount actually spent goes to ServerNetworkManager; if that
 * exchange fails, the same amount is awarded back to Tapjoy. The failure handlers and both
 * exchange outcomes hide the loading canvas, and previousBalance carries the balance between the
 * two Tapjoy responses.
 */
using System.Collections;
using UnityEngine;
using TapjoyUnity;

public class TapJoyManager : MonoBehaviour
{
    public static TapJoyManager Instance { get { if (instance == null) { instance = FindObjectOfType<TapJoyManager>(); } return instance; } }

    private static TapJoyManager instance;

    private TJPlacement tapJoyPlacement;
    /// <summary>
    /// Holds the balance seen just before spending; HandleSpendCurrencyResponse subtracts the
    /// remaining balance from it to get the amount to reward.
    /// </summary>
    private int previousBalance;
    private bool isInited = false;

    public void Init()
    {
        // Prevents connecting and subscribing twice; a second subscription would run each handler
        // twice per event.
        if(isInited == false)
        {
            Debug.Log("TapJoyManager.Init");

            InitTapJoy();

            isInited = true;
        }
        
    }

    private void InitTapJoy()
    {
        Tapjoy.Connect();

        // These are static events, and nothing in this class unsubscribes the handlers.
        TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
        TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
        TJPlacement.OnContentReady += HandlePlacementContentReady;
        TJPlacement.OnContentShow += HandlePlacementContentShow;
        TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;

        Tapjoy.OnAwardCurrencyResponse += HandleAwardCurrencyResponse;
        Tapjoy.OnAwardCurrencyResponseFailure += HandleAwardCurrencyResponseFailure;
        Tapjoy.OnSpendCurrencyResponse += HandleSpendCurrencyResponse;
        Tapjoy.OnSpendCurrencyResponseFailure += HandleSpendCurrencyResponseFailure;
        Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
        Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure;

        Tapjoy.OnEarnedCurrency += HandleEarnedCurrency;

        // RequestPlacement uses this placement, so Init must run before it.
        tapJoyPlacement = TJPlacement.CreatePlacement("Main Menu");
    }

    public void RequestPlacement()
    {
        // Content is requested only when Tapjoy reports a connection; otherwise an alert is shown
        // and no loading canvas appears.
        if (Tapjoy.IsConnected)
        {
            UIManager.Instance.ShowCanvas("Loading Canvas");
            tapJoyPlacement.RequestContent();
        }
        else
        {
            UIManager.Instance.ShowAlert("Error. TapJoy connection have problem !", null, null, false);
        }
        
    }

    private IEnumerator RefreshBalanceCoroutine()
    {
        // Waits 3.5 s after dismissal before asking for the balance.
        yield return new WaitForSeconds(3.5f);
        Tapjoy.GetCurrencyBalance();
    }

    private void HandlePlacementRequestSuccess(TJPlacement placement)
    {
        Debug.Log("TapJoyManager.HandlePlacementRequestSuccess: " + placement.GetName());
        // Shows the stored placement as soon as its request succeeds; this handler leaves the
        // loading canvas visible.
        tapJoyPlacement.ShowContent();
    }

    private void HandlePlacementRequestFailure(TJPlacement placement, string error)
    {
        Debug.Log("TapJoyManager.HandlePlacementRequestFailure: " + error);
        UIManager.Instance.HideCanvas("Loading Canvas");
    }

    private void HandlePlacementContentReady(TJPlacement placement)
    {
        Debug.Log("TapJoyManager.HandlePlacementContentReady: " + placement.GetName());
    }

    private void HandlePlacementContentShow(TJPlacement placement)
    {
        Debug.Log("TapJoyManager.HandlePlacementContentShow: " + placement.GetName());

    }

    private void HandlePlacementContentDismiss(TJPlacement placement)
    {
        Debug.Log("TapJoyManager.HandlePlacementContentDismiss: " + placement.GetName());
        // Dismissal starts the reward chain: balance request, then spend, then server exchange.
        StartCoroutine(RefreshBalanceCoroutine());
    }

    private void HandleAwardCurrencyResponse(string currencyName, int balance)
    {
        Debug.Log("C#: HandleAwardCurrencySucceeded: currencyName: " + currencyName + ", balance: " + balance);

    }

    private void HandleAwardCurrencyResponseFailure(string error)
    {
        Debug.Log("C#: HandleAwardCurrencyResponseFailure: " + error);
    }

    private void HandleGetCurrencyBalanceResponse(string currencyName, int balance)
    {
        Debug.Log("C#: HandleGetCurrencyBalanceResponse: currencyName: " + currencyName + ", balance: " + balance);

        // Stored so the spend response can work out how much was actually taken.
        previousBalance = balance;

        // Spends the entire balance just reported.
        Tapjoy.SpendCurrency(balance);
    }

    private void HandleGetCurrencyBalanceResponseFailure(string error)
    {
        Debug.Log("C#: HandleGetCurrencyBalanceResponseFailure: " + error);

        UIManager.Instance.HideCanvas("Loading Canvas");
    }
    private void HandleSpendCurrencyResponse(string currencyName, int balance)
    {
        Debug.Log("C#: HandleSpendCurrencyResponse: currencyName: " + currencyName + ", balance: " + balance);

        // Example: a previousBalance of 30 and a remaining balance of 0 give a toReward of 30.
        int toReward = previousBalance - balance;

        // On success, the outgame main view is found and refreshed, so it must exist in the scene.
        ServerNetworkManager.Instance.ExchangeToGameMoney(toReward, () =>
        {
            FindObjectOfType<UIViewOutgameMain>().Refresh();

            UIManager.Instance.HideCanvas("Loading Canvas");
        }, result =>
        {
            // The exchange failed, so the spent amount is awarded back on the Tapjoy side.
            Tapjoy.AwardCurrency(toReward);

            UIManager.Instance.HideCanvas("Loading Canvas");
        });
    }

    private void HandleSpendCurrencyResponseFailure(string error)
    {
        Debug.Log("C#: HandleSpendCurrencyResponseFailure: " + error);

        UIManager.Instance.HideCanvas("Loading Canvas");
    }

    private void HandleEarnedCurrency(string currencyName, int amount)
    {
        Debug.Log("C#: HandleEarnedCurrency: currencyName: " + currencyName + ", amount: " + amount);

        // Earned currency only triggers Tapjoy's default alert; it does not start the spend chain
        // here.
        Tapjoy.ShowDefaultEarnedCurrencyAlert();
    }

}
