// Stand-in for the Tapjoy SDK (TapjoyUnity): connects at once; placements are requested, shown and
// closed at once, and the offer wall earns nothing. The currency balance is a ledger on this device
// that only AwardCurrency and SpendCurrency change.
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public delegate void OnConnectSuccessHandler();
        public delegate void OnCurrencyResponseHandler(string currencyName, int balance);
        public delegate void OnCurrencyResponseFailureHandler(string error);
        public delegate void OnEarnedCurrencyHandler(string currencyName, int amount);

        private const string CurrencyName = "Points";
        private static int balance;

        public static event OnConnectSuccessHandler OnConnectSuccess;
        public static event OnCurrencyResponseHandler OnAwardCurrencyResponse;
        public static event OnCurrencyResponseFailureHandler OnAwardCurrencyResponseFailure;
        public static event OnCurrencyResponseHandler OnSpendCurrencyResponse;
        public static event OnCurrencyResponseFailureHandler OnSpendCurrencyResponseFailure;
        public static event OnCurrencyResponseHandler OnGetCurrencyBalanceResponse;
        public static event OnCurrencyResponseFailureHandler OnGetCurrencyBalanceResponseFailure;
        public static event OnEarnedCurrencyHandler OnEarnedCurrency;

        public static bool IsConnected { get; private set; }

        /// <summary>
        /// Connects at once, with no keys or network, unlike the Tapjoy SDK, which reports
        /// OnConnectSuccess only after reaching its servers.
        /// </summary>
        public static void Connect()
        {
            IsConnected = true;
            Debug.Log("Tapjoy: connected");
            if (OnConnectSuccess != null)
                OnConnectSuccess();
        }

        /// <summary>
        /// An empty body: the setting is ignored here, while the Tapjoy SDK applies it.
        /// </summary>
        public static void SetPushNotificationDisabled(bool disabled)
        {
        }

        public static void GetCurrencyBalance()
        {
            if (!IsConnected)
            {
                if (OnGetCurrencyBalanceResponseFailure != null)
                    OnGetCurrencyBalanceResponseFailure("Tapjoy is not connected");
                return;
            }
            if (OnGetCurrencyBalanceResponse != null)
                OnGetCurrencyBalanceResponse(CurrencyName, balance);
        }

        public static void SpendCurrency(int amount)
        {
            if (!IsConnected || amount < 0 || amount > balance)
            {
                if (OnSpendCurrencyResponseFailure != null)
                    OnSpendCurrencyResponseFailure(IsConnected ? "Balance too low" : "Tapjoy is not connected");
                return;
            }
            balance -= amount;
            if (OnSpendCurrencyResponse != null)
                OnSpendCurrencyResponse(CurrencyName, balance);
        }

        public static void AwardCurrency(int amount)
        {
            if (!IsConnected || amount < 0)
            {
                if (OnAwardCurrencyResponseFailure != null)
                    OnAwardCurrencyResponseFailure(IsConnected ? "Invalid amount" : "Tapjoy is not connected");
                return;
            }
            balance += amount;
            if (OnAwardCurrencyResponse != null)
                OnAwardCurrencyResponse(CurrencyName, balance);
        }

        public static void ShowDefaultEarnedCurrencyAlert()
        {
            Debug.Log("Tapjoy: earned currency alert");
        }
    }

    public class TJPlacement
    {
        public delegate void OnRequestSuccessHandler(TJPlacement placement);
        public delegate void OnRequestFailureHandler(TJPlacement placement, string error);
        public delegate void OnContentReadyHandler(TJPlacement placement);
        public delegate void OnContentShowHandler(TJPlacement placement);
        public delegate void OnContentDismissHandler(TJPlacement placement);

        private readonly string name;
        private bool contentReady;

        public static event OnRequestSuccessHandler OnRequestSuccess;
        public static event OnRequestFailureHandler OnRequestFailure;
        public static event OnContentReadyHandler OnContentReady;
        public static event OnContentShowHandler OnContentShow;
        public static event OnContentDismissHandler OnContentDismiss;

        private TJPlacement(string name)
        {
            this.name = name;
        }

        public static TJPlacement CreatePlacement(string placementName)
        {
            return new TJPlacement(placementName);
        }

        public string GetName()
        {
            return name;
        }

        public void RequestContent()
        {
            if (!Tapjoy.IsConnected)
            {
                if (OnRequestFailure != null)
                    OnRequestFailure(this, "Tapjoy is not connected");
                return;
            }
            contentReady = true;
            if (OnRequestSuccess != null)
                OnRequestSuccess(this);
            if (contentReady && OnContentReady != null)
                OnContentReady(this);
        }

        /// <summary>The offer wall opens and is closed at once, with no offer completed.</summary>
        public void ShowContent()
        {
            if (!contentReady)
                return;
            contentReady = false;
            Debug.Log("Tapjoy: showing placement " + name);
            if (OnContentShow != null)
                OnContentShow(this);
            if (OnContentDismiss != null)
                OnContentDismiss(this);
        }
    }
}
