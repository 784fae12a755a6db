/*
 * Shows a news title and, on click, asks the scene's OutgameController to open the forum view at
 * the stored URL.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemNews : MonoBehaviour
{
    [SerializeField]
    Text newsTitle;

    string url;

    public void UpdateEntity(string title, string url)
    {
        newsTitle.text = title;
        this.url = url;
    }

    public void OnNewsItemClick()
    {
        FindObjectOfType<OutgameController>().OpenForumView(url);
    }
}
