/*
 * Steps through a fixed four-page tutorial. currentTutorial starts at -1, so the first
 * ShowNextTutorial from Open lands on page 0. Each step updates the text and the "n/4" counter,
 * keeps earlier pages visible with their animation off, animates the current page and hides later
 * pages. Advancing past page 3 closes the popup through the base class and reports completion to
 * the OutgameController.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
public class UIPopupTutorial : UIPopup
{
    [SerializeField] private Text contentText;
    [SerializeField] private Text countText;

    [SerializeField] private List<Transform> tutorials;
    [SerializeField] private List<Animator> animators;

    private int currentTutorial = -1;

    public override void Open()
    {
        base.Open();
        ShowNextTutorial();
    }
    
    /// <summary>
    /// Calls to Close have no effect; the popup closes only through the base.Close in
    /// ShowNextTutorial.
    /// </summary>
    public override void Close()
    {
    }

    public void OnNextButton()
    {
        ShowNextTutorial();
    }

    public void OnPrevioustButton()
    {
        ShowPreviousTutorial();
    }

    private void ShowNextTutorial()
    {
        // Page 3 is the last, so both tutorials and animators need at least four entries.
        if (currentTutorial == 3)
        {
            animators[3].enabled = false;
            base.Close();
            FindObjectOfType<OutgameController>().CompleteTutorial();
            return;
        }

        currentTutorial += 1;
        
        // Keys are 1-based: on page 0 the key ends in control_1 and the counter reads 1/4.
        contentText.text = LanguageManager.Instance.GetTextValue("UI.Tutorial.control_" + (currentTutorial + 1).ToString());
        countText.text = ((currentTutorial + 1).ToString() + "/4");

        for(int index = currentTutorial - 1; index >= 0; index--)
        {
            tutorials[index].gameObject.SetActive(true);
            animators[index].enabled = false;
        }

        tutorials[currentTutorial].gameObject.SetActive(true);
        animators[currentTutorial].enabled = true;

        for (int index = currentTutorial + 1; index < 4; index++)
        {
            tutorials[index].gameObject.SetActive(false);
            animators[index].enabled = false;
        }

        // The object holding animators[1] is visible only while page 1 is current, unlike the
        // pages, which stay visible once reached.
        if (currentTutorial == 1)
        {
            animators[1].gameObject.SetActive(true);
        }
        else
        {
            animators[1].gameObject.SetActive(false);
        }
    }

    private void ShowPreviousTutorial()
    {
        // Already on page 0, there is no earlier page to go back to.
        if (currentTutorial == 0)
        {
            return;
        }

        currentTutorial -= 1;
        
        contentText.text = LanguageManager.Instance.GetTextValue("UI.Tutorial.control_" + (currentTutorial + 1).ToString());
        countText.text = ((currentTutorial + 1).ToString() + "/4");

        for (int index = currentTutorial - 1; index >= 0; index--)
        {
            tutorials[index].gameObject.SetActive(true);
            animators[index].enabled = false;
        }

        tutorials[currentTutorial].gameObject.SetActive(true);
        animators[currentTutorial].enabled = true;

        for (int index = currentTutorial + 1; index < 4; index++)
        {
            tutorials[index].gameObject.SetActive(false);
            animators[index].enabled = false;
        }

        if (currentTutorial == 1)
        {
            animators[1].gameObject.SetActive(true);
        }
        else
        {
            animators[1].gameObject.SetActive(false);
        }
    }
}
