// Stand-in for Unity IAP's SubscriptionManager / SubscriptionInfo: reads the subscription that a
// product's Google Play style receipt describes (purchase time, auto-renewing, the developer
// payload's trial flags, the SKU details' periods); any other receipt answers as not subscribed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Unity's Result also has an Unsupported value, which this stub lacks; here a receipt that
    /// cannot be read answers False instead.
    /// </summary>
    public enum Result { True, False }

    public class SubscriptionManager
    {
        private readonly Product product;
        private readonly string introJson;

        public SubscriptionManager(Product product, string intro_json)
        {
            this.product = product;
            introJson = intro_json;
        }

        /// <summary>
        /// Never throws here; in Unity a null or unsupported receipt makes getSubscriptionInfo
        /// throw instead of returning an unsubscribed info.
        /// </summary>
        public SubscriptionInfo getSubscriptionInfo()
        {
            return new SubscriptionInfo(product, introJson, DateTime.UtcNow);
        }
    }

    public class SubscriptionInfo
    {
        private readonly bool subscribed;
        private readonly string productId;
        private readonly DateTime purchaseDate;
        private readonly DateTime expireDate;
        private readonly bool autoRenewing;
        private readonly bool freeTrial;
        private readonly bool introductoryPeriod;
        private readonly string introductoryPrice = "not available";
        private readonly TimeSpan introductoryPricePeriod;
        private readonly long introductoryPriceCycles;
        private readonly DateTime now;

        internal SubscriptionInfo(Product product, string introJson, DateTime now)
        {
            this.now = now;
            productId = product.definition.storeSpecificId;
            purchaseDate = expireDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            Dictionary<string, object> wrapper = Decode(product.receipt);
            Dictionary<string, object> payload = wrapper == null ? null : Decode(wrapper.ContainsKey("Payload") ? wrapper["Payload"] : null);
            Dictionary<string, object> purchase = payload == null ? null : Decode(payload.ContainsKey("json") ? payload["json"] : null);
            if (product.definition.type != ProductType.Subscription || purchase == null || !purchase.ContainsKey("purchaseTime"))
                return;

            subscribed = true;
            if (purchase.ContainsKey("productId"))
                productId = Convert.ToString(purchase["productId"], CultureInfo.InvariantCulture);
            purchaseDate = purchaseDate.AddMilliseconds(Convert.ToDouble(purchase["purchaseTime"], CultureInfo.InvariantCulture));
            autoRenewing = purchase.ContainsKey("autoRenewing") && true.Equals(purchase["autoRenewing"]);

            Dictionary<string, object> developer = Decode(purchase.ContainsKey("developerPayload") ? purchase["developerPayload"] : null);
            freeTrial = developer != null && developer.ContainsKey("is_free_trial") && true.Equals(developer["is_free_trial"]);
            introductoryPeriod = developer != null && developer.ContainsKey("has_introductory_price_trial") && true.Equals(developer["has_introductory_price_trial"]);

            Dictionary<string, object> sku = Decode(payload.ContainsKey("skuDetails") ? payload["skuDetails"] : introJson);
            int[] period = Period(sku, "subscriptionPeriod");
            int[] trial = freeTrial ? Period(sku, "freeTrialPeriod") : new int[3];
            if (sku != null && sku.ContainsKey("introductoryPrice"))
                introductoryPrice = Convert.ToString(sku["introductoryPrice"], CultureInfo.InvariantCulture);
            int[] intro = Period(sku, "introductoryPricePeriod");
            introductoryPricePeriod = Add(purchaseDate, intro) - purchaseDate;
            if (sku != null && sku.ContainsKey("introductoryPriceCycles"))
                introductoryPriceCycles = Convert.ToInt64(sku["introductoryPriceCycles"], CultureInfo.InvariantCulture);

            expireDate = Add(Add(purchaseDate, trial), period);
            if (autoRenewing && expireDate > purchaseDate)
                while (expireDate <= now)
                    expireDate = Add(expireDate, period);
        }

        public string getProductId() { return productId; }
        public DateTime getPurchaseDate() { return purchaseDate; }
        public DateTime getExpireDate() { return expireDate; }
        public Result isSubscribed() { return subscribed ? Result.True : Result.False; }
        public Result isExpired() { return Flag(subscribed && expireDate <= now); }
        public Result isCancelled() { return Flag(subscribed && !autoRenewing); }
        public Result isFreeTrial() { return Flag(freeTrial); }
        public Result isAutoRenewing() { return Flag(autoRenewing); }
        public Result isIntroductoryPricePeriod() { return Flag(introductoryPeriod); }
        public string getIntroductoryPrice() { return introductoryPrice; }
        public TimeSpan getIntroductoryPricePeriod() { return introductoryPricePeriod; }
        public long getIntroductoryPricePeriodCycles() { return introductoryPriceCycles; }

        public TimeSpan getRemainingTime()
        {
            return subscribed && expireDate > now ? expireDate - now : TimeSpan.Zero;
        }

        private Result Flag(bool value)
        {
            return subscribed && value ? Result.True : Result.False;
        }

        private static Dictionary<string, object> Decode(object value)
        {
            Dictionary<string, object> dictionary = value as Dictionary<string, object>;
            if (dictionary != null)
                return dictionary;
            return value is string ? MiniJson.JsonDecode((string)value) as Dictionary<string, object> : null;
        }

        /// <summary>An ISO 8601 period such as P1M, P1W or P3D, as years, months and days.</summary>
        private static int[] Period(Dictionary<string, object> sku, string key)
        {
            int[] result = new int[3];
            if (sku == null || !sku.ContainsKey(key) || !(sku[key] is string))
                return result;
            Match m = Regex.Match((string)sku[key], @"^P(?:(\d+)Y)?(?:(\d+)M)?(?:(\d+)W)?(?:(\d+)D)?$");
            if (!m.Success)
                return result;
            Func<int, int> part = i => m.Groups[i].Success ? int.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture) : 0;
            result[0] = part(1);
            result[1] = part(2);
            result[2] = part(3) * 7 + part(4);
            return result;
        }

        private static DateTime Add(DateTime date, int[] period)
        {
            return date.AddYears(period[0]).AddMonths(period[1]).AddDays(period[2]);
        }
    }
}
