/*
 * Shows one row of an in-match ranking list, colored and covered differently for the local player,
 * that player's killer and enemies; HideValues blanks the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemRank : MonoBehaviour
{
    [SerializeField]
    Text numberText;

    [SerializeField]
    Text nameText;

    [SerializeField]
    Image flag;

    [SerializeField]
    Color myColor;

    [SerializeField]
    Color enemyColor;

    [SerializeField]
    GameObject myCover;

    [SerializeField]
    GameObject killerCover;

    public void HideValues()
    {
        numberText.text = "";

        nameText.text = "";

        // Text colors become fully transparent here; UpdateEntity sets them again from myColor or
        // enemyColor.
        numberText.color = new Color(0, 0, 0, 0);
        nameText.color = new Color(0, 0, 0, 0);

        flag.enabled = false;
        myCover.SetActive(false);
        killerCover.SetActive(false);
    }

    public void UpdateEntity(int rankNumber, string name, int flagIndex, bool isMine, bool isEnemy, bool isKiller)
    {
        // rankNumber is zero-based, so 0 is shown as "1".
        numberText.text = (rankNumber + 1).ToString();

        nameText.text = name;

        flag.enabled = true;
        flag.sprite = FlagDataManager.Instance.GetFlagResource(flagIndex);

        // Checks run in priority order: own row, then killer, then enemy, then everyone else with
        // myColor. Only the first two turn on a cover.
        if (isMine)
        {
            numberText.color = myColor;
            nameText.color = myColor;
            myCover.SetActive(true);
        }
        else if (isKiller)
        {
            numberText.color = enemyColor;
            nameText.color = enemyColor;
            killerCover.SetActive(true);
        }
        else if (isEnemy)
        {
            numberText.color = enemyColor;
            nameText.color = enemyColor;
        }
        else if(!isEnemy)
        {
            numberText.color = myColor;
            nameText.color = myColor;
        }
    }
}
