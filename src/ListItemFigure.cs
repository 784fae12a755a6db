/*
 * Shows one figure entry: a sprite loaded by the character id minus its first ten characters, and
 * the count prefixed "x".
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemFigure : MonoBehaviour
{
    [SerializeField]
    private Image charcterImage;
    [SerializeField]
    private Text characterCountText;

    public void UpdateEntity(string characterId, int count)
    {
        charcterImage.sprite = Resources.Load<Sprite>("figure_" + characterId.Substring(10));
        characterCountText.text = "x" + count;
    }
}
