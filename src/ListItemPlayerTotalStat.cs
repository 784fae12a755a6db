/*
 * Shows one player's line on a match total-stats board, with MVP and own-player markers, a flag,
 * name, kills and deaths; HideEntity turns the same row into an empty placeholder.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemPlayerTotalStat : MonoBehaviour
{
    [SerializeField] Image mvpTag;
    [SerializeField] Image minTag;
    [SerializeField] Image flag;
    [SerializeField] Text nameText;
    [SerializeField] Text killCountText;
    [SerializeField] Text deathCountText;

    public void HideEntity()
    {
        mvpTag.enabled = false;
        minTag.gameObject.SetActive(false);
        flag.enabled = false;
        nameText.text = "-";
        killCountText.text = "-";
        deathCountText.text = "-";
    }

    public void UpdateEntity(bool isMvp, int flagIndex, string name, int killCount, int deathCount, bool isMine)
    {
        if(isMvp)
        {
            mvpTag.enabled = true;
        }
        else
        {
            mvpTag.enabled = false;
        }

        // The own-player tag is toggled through its GameObject, while the MVP tag toggles only its
        // Image component.
        if(isMine)
        {
            minTag.gameObject.SetActive(true);
        }
        else
        {
            minTag.gameObject.SetActive(false);
        }

        flag.enabled = true;
        // flagIndex is turned into a sprite by FlagDataManager.
        flag.sprite = FlagDataManager.Instance.GetFlagResource(flagIndex);

        nameText.text = name;
        killCountText.text = killCount.ToString();
        deathCountText.text = deathCount.ToString();
    }
}
