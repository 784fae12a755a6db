/*
 * Holds one banner's texture and link and, when clicked, asks the scene's OutgameController to
 * open the forum view with that link.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemBanner : MonoBehaviour
{
    [SerializeField]
    private RawImage bannerIamge;

    string url = null;

    public void UpdateEntity(Texture2D image, string url)
    {
        this.bannerIamge.texture = image;
        this.url = url;
    }

    public void OnBannerItemClick()
    {
        MonoBehaviour.FindObjectOfType<OutgameController>().OpenForumView(this.url);
    }
}
