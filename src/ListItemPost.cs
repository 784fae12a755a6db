/*
 * Shows one mailbox entry with an item icon, a message, a remaining-time label and a claim button.
 * UpdateEntity stores the post, chooses icon and text from its item code, copies the expiry and
 * sets isInit. The coroutine started in Start does nothing until isInit is set, then refreshes the
 * time label every second, measuring from birthTime. Claiming hands the post's UUId and a
 * localized message to OutgameController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ListItemPost : MonoBehaviour
{
    [SerializeField]
    List<Sprite> itemList;

    [SerializeField]
    Image itemIcon;

    [SerializeField]
    Text messageTitleText;

    [SerializeField]
    Text messageContentText;

    [SerializeField]
    Text timeText;

    [SerializeField]
    Text getButtonText;

    [SerializeField]
    Button getButton;

    /// <summary>
    /// Set by UpdateEntity; until then the countdown loop skips its work.
    /// </summary>
    bool isInit;
    /// <summary>
    /// Lifetime in seconds, counted from birthTime.
    /// </summary>
    float expiredTime;

    PostModel referencePostModel;

    /// <summary>
    /// Time.timeSinceLevelLoad when Start ran; the time elapsed since then is subtracted from
    /// expiredTime.
    /// </summary>
    [SerializeField]
    float birthTime;

    [SerializeField]
    Text icon2x;

    void Start()
    {
        StartCoroutine(UpdateTimeCoroutine());

        birthTime = Time.timeSinceLevelLoad;
    }

    IEnumerator UpdateTimeCoroutine()
    {
        while (true)
        {
            if (isInit)
            {
                // Remaining time is expiredTime minus seconds since birthTime, truncated toward
                // zero, so -0.5 gives 0 and still counts as not expired.
                float time = Time.timeSinceLevelLoad - birthTime;
                int seconds = (int)(expiredTime - time);

                // Expired mail shows the end text, disables the claim button and leaves the loop,
                // which ends the coroutine.
                if (seconds < 0)
                {
                    timeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Time.end");
                    getButton.interactable = false;
                    break;
                }
                else
                {
                    getButton.interactable = true;
                }

                int hour = seconds / 3600;
                seconds -= hour * 3600;

                int minute = seconds / 60;
                seconds -= minute * 60;

                int second = seconds;
                seconds -= second;

                // Shows only the largest unit: 90000 seconds is 25 hours and shows 1 day, 5400
                // shows 1 hour, 300 shows 5 minutes, and under a minute shows the ending-soon
                // text.
                if(hour/24 > 0)
                {
                    timeText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Time.days"), (hour/24).ToString());
                }
                else if (hour > 0)
                {
                    timeText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Time.hours"), hour.ToString());
                }
                else if (minute > 0)
                {
                    timeText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Time.mins"), minute.ToString());
                }
                else
                {
                    timeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Time.end_soon");
                }
            }
            

            yield return new WaitForSeconds(1f);
        }
    }

    public void UpdateEntity(PostModel postModel)
    {
        messageContentText.text = "";
        referencePostModel = postModel;
        string message = "";
        icon2x.enabled = false;

        // Icon slots in itemList: 0 default, 1 gem, 2 gold and gold booster, 3 figure booster, 4
        // respawn ticket.
        if (postModel.ItemCode == "gem")
        {
            itemIcon.sprite = itemList[1];
            message = string.Format("{0} x{1}", SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Mail." + postModel.ItemCode), postModel.ItemCount);
        }
        else if (postModel.ItemCode == "gold")
        {
            itemIcon.sprite = itemList[2];
            message = string.Format("{0} x{1}", SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Mail." + postModel.ItemCode), postModel.ItemCount);
        }
        else if (postModel.ItemCode == "boost_gold_mins")
        {
            itemIcon.sprite = itemList[2];
            icon2x.enabled = true;
            message = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Misc.gold_2x_time"), postModel.ItemCount);
        }
        else if (postModel.ItemCode == "boost_figure_mins")
        {
            itemIcon.sprite = itemList[3];
            icon2x.enabled = true;
            message = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Misc.figure_2x_time"), postModel.ItemCount);
        }
        else if(postModel.ItemCode == "respawn_ticket")
        {
            itemIcon.sprite = itemList[4];
            message = string.Format("{0} x{1}", SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Goods.fps_reticket_x30_tier2"), postModel.ItemCount);
        }
        else if (postModel.ItemCode.StartsWith("debris", System.StringComparison.Ordinal))
        {
            Debug.Log(postModel.ItemCode.Substring(7));
            // For figure codes the sprite is "figure_" plus the code after its first seventeen
            // characters. The label key uses the first six characters, which the StartsWith check
            // makes "debris".
            itemIcon.sprite = Resources.Load<Sprite>("figure_" + postModel.ItemCode.Substring(17));
            message = string.Format("{0} x{1}", SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Mail." + postModel.ItemCode.Substring(0, 6)), postModel.ItemCount);
        }
        else
        {
            // Other codes show the default icon and the post's raw Message.
            itemIcon.sprite = itemList[0];
            message = postModel.Message;
        }

        // A non-empty Message is used as a localization key and placed on a line above the item
        // text.
        if(referencePostModel.Message != null && referencePostModel.Message != "")
        {
            messageTitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(referencePostModel.Message) + "\n" + message;
        }
        else
        {
            messageTitleText.text = message;
        }

        expiredTime = postModel.ExpiredTime;


        getButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Mail.get");

        isInit = true;
    }

    /// <summary>
    /// Shows the loading canvas, then hands the claim to OutgameController along with the text to
    /// show afterwards.
    /// </summary>
    public void OnReceiveButtonClick()
    {
        UIManager.Instance.ShowCanvas("Loading Canvas");

        string message = "";

        // Boosters and tickets get a generic thank-you; other items get a success text with their
        // localized name and count.
        if (referencePostModel.ItemCode == "boost_gold_mins"
                || referencePostModel.ItemCode == "boost_figure_mins"
                || referencePostModel.ItemCode == "respawn_ticket")
        {
            message = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Message.thank_you");
        }
        else
        {
            message = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Mail.get_success"), SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Mail." + referencePostModel.ItemCode), referencePostModel.ItemCount.ToString());
        }

        FindObjectOfType<OutgameController>().ReceiveMail(referencePostModel.UUId, message);
    }
}
