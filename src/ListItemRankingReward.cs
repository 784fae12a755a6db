/*
 * Shows one ranking reward as an icon and an "x count" label, choosing the icon from words found
 * in the reward name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemRankingReward : MonoBehaviour
{
    [SerializeField]
    Sprite gemIcon;
    [SerializeField]
    Sprite goldIcon;

    [SerializeField]
    Image rewardIcon;
    [SerializeField]
    Text rewardDesc;

    public void UpdateEntity(string rewardName, int count)
    {
        // Tests run in order, so a name containing "character" wins over "gem" or "gold".
        // Character sprites use the name after its first ten characters, and names matching none
        // of the words get a generic box icon.
        if(rewardName.Contains("character"))
        {
            rewardIcon.sprite = Resources.Load<Sprite>("figure_" + rewardName.Substring(10));
            rewardDesc.text = "x " + count.ToString();
        }
        else if(rewardName.Contains("gem"))
        {
            rewardIcon.sprite = gemIcon;
            rewardDesc.text = "x " + count.ToString();
        }
        else if (rewardName.Contains("gold"))
        {
            rewardIcon.sprite = goldIcon;
            rewardDesc.text = "x " + count.ToString();
        }
        else
        {
            rewardIcon.sprite = Resources.Load<Sprite>("ui_icon_180px_box");
            rewardDesc.text = "x " + count.ToString();
        }
    }
}
