using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class ListItemGameResultReward : MonoBehaviour
{
    /// <summary>
    /// GEM
    /// </summary>
    [SerializeField]
    private Sprite gemIcon;

    /// <summary>
    /// GOLD
    /// </summary>
    [SerializeField]
    private Sprite goldIcon;

    /// <summary>
    /// 재소환 티켓
    /// </summary>
    [SerializeField]
    private Sprite respawnTicketIcon;

    /// <summary>
    /// 보상의 섬네일 이미지
    /// </summary>
    [SerializeField]
    private Image rewardIcon;

    /// <summary>
    /// 보상의 식별자를 표시하는 텍스트
    /// </summary>
    [SerializeField]
    private Text rewardDesc;

    /// <summary>
    /// 현재 툴팁
    /// </summary>
    [SerializeField]
    private RectTransform tooltip;

    /// <summary>
    /// 툴팁 텍스트
    /// </summary>
    [SerializeField]
    private Text tooltipText;

    /// <summary>
    /// 게임 결과 보상 리스트 엔트리 업데이트 하는 메소드
    /// </summary>
    /// <param name="rewardName">보상 식별자</param>
    /// <param name="count">갯수</param>
    public void UpdateEntity(string rewardName, int count)
    {
        // The tooltip is hidden first so a reused entry does not keep it from a respawn-ticket
        // reward.
        tooltip.gameObject.SetActive(false);
        // Checked with Contains in this order, so a name containing "character" wins over the
        // later checks.
        if (rewardName.Contains("character"))
        {
            rewardIcon.sprite = Resources.Load<Sprite>("figure_" + rewardName.Substring(10));
        }
        else if (rewardName.Contains("gem"))
        {
            rewardIcon.sprite = gemIcon;
        }
        else if (rewardName.Contains("gold"))
        {
            rewardIcon.sprite = goldIcon;
        }
        else if (rewardName.Contains("respawn_ticket"))
        {
            rewardIcon.sprite = respawnTicketIcon;
            tooltip.gameObject.SetActive(true);
            // Remaining free tickets, never below 0, e.g. a maximum of 3 with 5 owned shows 0.
            tooltipText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Tooltip.free_respawn_ticket")
                , Mathf.Max(ServerNetworkManager.Instance.CatalogInfo.MaximumFreeTrialRespawnTicket - ServerNetworkManager.Instance.UserInventory.FreeRespawnTicket, 0));
        }
        rewardDesc.text = $"x {count.ToString()}";
    }
}
