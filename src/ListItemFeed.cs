/*
 * Base feed row that shows one line of text. Subclasses override UpdateEntity and HideEntity, and
 * FeedItem carries that text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemFeed : MonoBehaviour
{
    [SerializeField] protected Text textToShow;

    public virtual void HideEntity()
    {
        textToShow.text = "";
    }

    public virtual void UpdateEntity(FeedItem feedItem)
    {
        textToShow.text = feedItem.text;
    }

    public class FeedItem
    {
        public string text;

        public FeedItem(string textValue)
        {
            text = textValue;
        }
    }
}
