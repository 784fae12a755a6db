/*
 * Shows a name and an integer value in one of three serialized colors. isMine wins over isEnemy,
 * and every other row gets the ally color.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemScore : MonoBehaviour
{
    [SerializeField]
    private Text nameText;

    [SerializeField]
    private Text valueText;
    
    [SerializeField]
    private Color myColor;

    [SerializeField]
    private Color allyColor;
    
    [SerializeField]
    private Color enemyColor;

    public void HideValues()
    {
        // Hiding only makes both texts fully transparent and leaves their strings in place; the
        // next UpdateEntity call restores visible colors.
        nameText.color = new Color(0, 0, 0, 0);
        valueText.color = new Color(0, 0, 0, 0);
    }

    public void UpdateEntity (string name, int value, bool isMine, bool isEnemy)
    {
        nameText.text = name;
        valueText.text = value.ToString();

        if (isMine)
        {
            nameText.color = myColor;
            valueText.color = myColor;
        }
        else if (isEnemy)
        {
            nameText.color = enemyColor;
            valueText.color = enemyColor;
        }
        else
        {
            nameText.color = allyColor;
            valueText.color = allyColor;
        }
    }
}
