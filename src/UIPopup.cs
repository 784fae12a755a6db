/*
 * Animates a UI panel in and out by scaling it, optionally adding a background behind it and a
 * whitecard after it, and registers it with whichever scene controller exists. Open starts the
 * grow coroutine and Close starts the shrink one. The isOpening and isClosing flags make Close do
 * nothing while either animation runs. Subclasses hook in through OnOpen, Refresh and
 * OnPopupCloseCompleted.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class UIPopup : MonoBehaviour
{
    [SerializeField]
    private bool addBackground = true;
    [SerializeField]
    private bool skipAnimation = false;
    /// <summary>
    /// Length in seconds of both the open and the close animation.
    /// </summary>
    private float onOffTime = 0.1f;
    private GameObject background;
    private GameObject whitecard;
    [SerializeField]
    private bool showWhitecard = false;
    [SerializeField]
    private RectTransform topBarPosition;

    private bool isOpening;
    private bool isClosing;

    public virtual void Open()
    {
        if (addBackground)
        {
            AddBackground();
        }
        gameObject.SetActive(true);

        if (GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().Play();
        }

        if (showWhitecard)
        {
            AddWhitecard();
        }

        isOpening = true;
        // The outgame controller takes priority; if neither controller exists, the popup animates
        // without being tracked in a stack.
        if (FindObjectOfType<OutgameController>() != null)
        {
            FindObjectOfType<OutgameController>().PushPopupInStack(this);
        }
        else if (FindObjectOfType<IngameController>() != null)
        {
            FindObjectOfType<IngameController>().PushPopupInStack(this);
        }

        StartCoroutine(RunPopupOpen());
    }

    protected virtual void OnOpen()
    {
        
    }

    public virtual void Refresh()
    {
       
    }

    public virtual void Close()
    {
        // A Close during either animation is dropped, not queued, so a click mid-animation has no
        // effect.
        if (isOpening || isClosing) return;

        if (GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().Play();
        }

        isClosing = true;
        if (FindObjectOfType<OutgameController>() != null)
        {
            FindObjectOfType<OutgameController>().PopPopupInStack(this);
        }
        else if (FindObjectOfType<IngameController>() != null)
        {
            FindObjectOfType<IngameController>().PopPopupInStack(this);
        }
        StartCoroutine(RunPopupClose());
    }

    private IEnumerator RunPopupOpen()
    {
        var passed = 0f;
        // The square root eases out, so the scale rises fastest at the start; skipAnimation skips
        // the loop entirely.
        while (passed < onOffTime && !skipAnimation)
        {
            transform.localScale = Vector3.Lerp(new Vector3(0f, 0f, 0f), new Vector3(1f, 1f, 1f), Mathf.Sqrt(passed / onOffTime));
            passed += Time.deltaTime;
            // Yielding any plain value resumes the loop on the next frame.
            yield return -1;
        }
        // Forced to exactly 1 because the last loop step stops short of the full scale.
        transform.localScale = new Vector3(1f, 1f, 1f);

        
        if (topBarPosition != null)
        {
            float g_ratio = (float)Screen.width / (float)Screen.height;

            // Only screens narrower than 1.7 get shifted. For example, 4:3 gives a ratio of 1.333
            // and a visible height of 1440, so the top bar goes to y = floor((1440 - 1080) / 2) =
            // 180.
            if (g_ratio < 1.7f)
            {
                float visibleHeight = 1920f / g_ratio;
                float topHeight = 1080;

                float newValue = Mathf.Floor((visibleHeight - topHeight) / 2);

                topBarPosition.anchoredPosition = new Vector2(topBarPosition.anchoredPosition.x, newValue);
            }
        }
        // OnOpen runs only after the flag clears, so subclass code can already call Close.
        isOpening = false;
        OnOpen();
    }

    private IEnumerator RunPopupClose()
    {
        if (addBackground)
        {
            Image backgroundImage = background.GetComponent<Image>();
            if (backgroundImage != null)
                backgroundImage.CrossFadeAlpha(0f, onOffTime * 0.95f, false);
        }

        float passed = 0f;
        while (passed < onOffTime && !skipAnimation)
        {
            // Squaring eases in, so the shrink starts slowly and speeds up toward the end.
            transform.localScale = Vector3.Lerp(new Vector3(1f, 1f, 1f), new Vector3(0f, 0f, 0f), Mathf.Pow(passed / onOffTime, 2f));
            passed += Time.deltaTime;
            yield return -1;
        }
        transform.localScale = new Vector3(0f, 0f, 0f);

        if (addBackground)
        {
            Destroy(background);
        }

        gameObject.SetActive(false);

        isClosing = false;
        OnPopupCloseCompleted();
    }

    private void AddBackground()
    {
        background = Instantiate(Resources.Load<Transform>("Popup Back")).gameObject;
        GameObject popupMainCanvas = GameObject.Find("Popup Main Canvas");
        background.transform.SetParent(popupMainCanvas.transform, false);
        // Inserted at the popup's own sibling index; if the popup is under the same canvas, the
        // popup moves up one slot and draws above the background.
        background.transform.SetSiblingIndex(this.transform.GetSiblingIndex());
    }

    private void AddWhitecard()
    {
        whitecard = Instantiate(Resources.Load<Transform>("Whitecard")).gameObject;
        GameObject popupMainCanvas = GameObject.Find("Popup Main Canvas");
        whitecard.transform.SetParent(popupMainCanvas.transform, false);
        // Index + 1 places the whitecard right after the popup, so it draws over it.
        whitecard.transform.SetSiblingIndex(this.transform.GetSiblingIndex() + 1);
    }

    public virtual void OnPopupCloseCompleted()
    {
    }
}
