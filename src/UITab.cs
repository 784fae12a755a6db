/*
 * Switches between tab pages. OnTabButton hides every content page and shows the one at buttonId,
 * then resets every button to the unselected sprite and color and marks the chosen button as
 * selected. The same index is used for both lists, so buttonId must be valid for each list and
 * their orders must match.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class UITab : MonoBehaviour
{
    [System.Serializable]
    public class TabButton
    {
        public Image background;
        public Text text;
    }
    
    [SerializeField] private Sprite selectedSprite;
    [SerializeField] private Sprite unSelectedSprite;
    [SerializeField] private Color selectedColor;
    [SerializeField] private Color unSelectedColor;

    [SerializeField] private List<TabButton> tabButtons;
    [SerializeField] private List<Transform> tabContents;

    public void OnTabButton(int buttonId)
    {
        foreach(Transform content in tabContents)
        {
            content.gameObject.SetActive(false);
        }

        tabContents[buttonId].gameObject.SetActive(true);

        foreach (TabButton tabButton in tabButtons)
        {
            tabButton.background.sprite = unSelectedSprite;
            tabButton.text.color = unSelectedColor;
        }
        
        tabButtons[buttonId].background.sprite = selectedSprite;
        tabButtons[buttonId].text.color = selectedColor;
    }
}
