/*
 * Draws one detailed scoreboard row with rank, flag, name and score, tinted by whether it belongs
 * to the local player, an enemy or an ally. HideEntity blanks the row in place, and UpdateEntity
 * turns the flag and texts back on, so a reused row can switch between the two states.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemScoreDetailed : MonoBehaviour
{
    [SerializeField]
    private Text numberText;

    [SerializeField]
    private Image flag;

    [SerializeField]
    private Text nameText;

    [SerializeField]
    private Text scoreText;
    
    [SerializeField]
    private Color myColor;
    
    [SerializeField]
    private Color allyColor;
    
    [SerializeField]
    private Color enemyColor;

    [SerializeField]
    private Image masking;

    public void HideEntity ()
    {
        numberText.text = "";
        nameText.text = "";
        scoreText.text = "";

        numberText.color = new Color(0, 0, 0, 0);
        flag.enabled = false;
        nameText.color = new Color(0, 0, 0, 0);
        scoreText.color = new Color(0, 0, 0, 0);
        masking.enabled = false;
    }

    public void UpdateEntity (int rankNumber, string name, int flagIndex, int score, bool isMine, bool isEnemy)
    {
        // rankNumber is zero-based, so 0 is shown as "1".
        numberText.text = (rankNumber + 1).ToString();
        nameText.text = name;

        flag.enabled = true;
        flag.sprite = FlagDataManager.Instance.GetFlagResource(flagIndex);

        if(RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
        {
            scoreText.text = score.ToString();
        }else
        {
            scoreText.text = score.ToString();
        }
        

        // Only the local player's row turns on the masking image. Enemy and ally rows disable it,
        // so a reused row loses any earlier highlight.
        if (isMine)
        {
            numberText.color = myColor;
            nameText.color = myColor;
            scoreText.color = myColor;
            masking.enabled = true;
        }
        else if (isEnemy)
        {
            numberText.color = enemyColor;
            nameText.color = enemyColor;
            scoreText.color = enemyColor;
            masking.enabled = false;
        }
        else
        {
            numberText.color = allyColor;
            nameText.color = allyColor;
            scoreText.color = allyColor;
            masking.enabled = false;
        }
    }
}
