/*
 * Checks the local player's hero against the report thresholds from the balance info and sends a
 * cheat report through NanooAPIManager, with three flags keeping the stat, gem and gold reports to
 * one each for the lifetime of this component; Instance finds the component in the scene on first
 * use.
 */
using UnityEngine;

/// <summary>
/// Reports the local player to the backend when the hero's stats or the wallet pass the balance
/// thresholds; each kind of report is sent once per match.
/// </summary>
public class ReportController : MonoBehaviour
{
    public static ReportController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ReportController>();
            }
            return instance;
        }
    }
    private static ReportController instance;

    private bool isStatReported;
    private bool isGemReported;
    private bool isGoldReported;

    public void CheckLocalPlayerStat(CharacterStat characterStat, CharacterName characterName)
    {
        CharacterState characterState = characterStat.GetComponent<CharacterState>();
        // Only the hero at index 0 owned by this client is checked; bots at other indices and
        // remote characters are skipped.
        if (!characterStat.photonView.isMine || characterState == null || characterState.characterIndex != 0)
            return;

        ReportThresholdModel threshold = ServerNetworkManager.Instance.BalanceInfo.ReportThreshold;
        // Without thresholds from the server nothing is checked or reported.
        if (threshold == null)
            return;

        CharacterHealth characterHealth = characterStat.GetComponent<CharacterHealth>();
        // Any one stat over its threshold triggers the report, which carries all four values.
        if (!isStatReported && (characterHealth.MaxHP > threshold.hpThreshold
            || characterStat.attackDamage > threshold.damageThreshold
            || characterStat.attackSpeed > threshold.attackSpeedThreshold
            || characterStat.attackRange > threshold.attackRangeThreshold))
        {
            // The flag is set before sending, so a later check does not report again even if the
            // send fails.
            isStatReported = true;
            Report(CheatReportType.SELF_STAT, characterName, string.Format("{0} hp {1} damage {2} speed {3} range {4}",
                characterState.CharacterId, characterHealth.MaxHP, characterStat.attackDamage, characterStat.attackSpeed, characterStat.attackRange));
        }

        InventoryModel inventory = ServerNetworkManager.Instance.UserInventory;
        if (!isGemReported && inventory.GemCount > threshold.gemThreshold)
        {
            isGemReported = true;
            Report(CheatReportType.SELF_GEM, characterName, inventory.GemCount.ToString());
        }
        if (!isGoldReported && inventory.GoldCount > threshold.goldThreshold)
        {
            isGoldReported = true;
            Report(CheatReportType.SELF_GOLD, characterName, inventory.GoldCount.ToString());
        }
    }

    private void Report(CheatReportType reportType, CharacterName characterName, string detail)
    {
        // The reason reads like "SELF_GEM: 1200": the report type's name, then the detail.
        string reason = string.Format("{0}: {1}", reportType, detail);
        Debug.Log("ReportController.Report: " + reason);
        NanooAPIManager.Instance.ReportCheater(ServerNetworkManager.Instance.AuthKey, characterName.Nickname, reason,
            () => Debug.Log("ReportController.Report: sent"),
            () => Debug.LogWarning("ReportController.Report: failed"));
    }
}
