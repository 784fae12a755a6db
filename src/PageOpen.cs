using UnityEngine;

/// <summary>
/// Opens the outside pages that the options and the shop link to: the publisher's other games and
/// this game's review page in the store, and the terms and privacy pages of the game service.
/// </summary>
public class PageOpen : MonoBehaviour
{
    private const string StoreDetailsURL = "market://details?id=";
    private const string StorePublisherSearchURL = "market://search?q=pub:";
    private const string TermsURL = "https://game-service.playnanoo.com/terms";
    private const string PrivacyURL = "https://game-service.playnanoo.com/privacy";

    /// <summary>
    /// The publisher is the middle part of the application id ("com.publisher.game").
    /// </summary>
    public void OpenMoreGames()
    {
        string[] idParts = Application.identifier.Split('.');
        string publisher = idParts.Length > 1 ? idParts[1] : Application.identifier;
        Application.OpenURL(StorePublisherSearchURL + publisher);
    }

    public void OpenReview()
    {
        Application.OpenURL(StoreDetailsURL + Application.identifier);
    }

    public void OpenTerms()
    {
        Application.OpenURL(TermsURL);
    }

    public void OpenPrivacy()
    {
        Application.OpenURL(PrivacyURL);
    }
}
