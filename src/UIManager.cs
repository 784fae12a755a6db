using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SmartLocalization;

/// <summary>
/// Shows and hides the scene's canvases by object name and opens alerts. A canvas object is hidden
/// by disabling its Canvas, so its scripts keep running (the HUDs hide themselves in Start and are
/// shown later); an object without a Canvas, such as "Joystick Container", is deactivated instead.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    private const string AlertPrefabName = "Popup Alert";
    private const string SingleButtonAlertPrefabName = "Popup Alert Single";
    private const string PopupCanvasName = "Popup Main Canvas";

    private readonly Dictionary<string, GameObject> canvasCache = new Dictionary<string, GameObject>();

    #region Canvas
    public void ShowCanvas(string canvasName)
    {
        GameObject target = FindCanvas(canvasName);
        if (target == null)
        {
            Debug.LogWarning("UIManager.ShowCanvas: no object named " + canvasName);
            return;
        }

        target.SetActive(true);
        Canvas canvas = target.GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.enabled = true;
        }
    }

    public void HideCanvas(string canvasName)
    {
        GameObject target = FindCanvas(canvasName);
        if (target == null)
        {
            return;
        }

        Canvas canvas = target.GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.enabled = false;
        }
        else
        {
            target.SetActive(false);
        }
    }

    public bool IsCanvasShowing(string canvasName)
    {
        GameObject target = FindCanvas(canvasName);
        if (target == null || !target.activeInHierarchy)
        {
            return false;
        }

        Canvas canvas = target.GetComponent<Canvas>();
        return canvas == null || canvas.enabled;
    }

    /// <summary>
    /// The canvases belong to the scene, while this manager outlives it, so a cached object that was
    /// destroyed with its scene is looked up again. Hidden objects are found as well.
    /// </summary>
    private GameObject FindCanvas(string canvasName)
    {
        GameObject found;
        if (canvasCache.TryGetValue(canvasName, out found) && found != null)
        {
            return found;
        }

        found = GameObject.Find(canvasName);
        if (found == null)
        {
            found = Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(n => n.name == canvasName);
        }

        if (found != null)
        {
            canvasCache[canvasName] = found;
        }
        return found;
    }
    #endregion

    #region Alert
    /// <summary>
    /// Opens a new alert in "Popup Main Canvas"; the alert destroys itself once closed. Without the
    /// cancel button only the accept button is shown.
    /// </summary>
    public void ShowAlert(string text, Action onAccept = null, Action onCancel = null, bool useCancelButton = true)
    {
        UIPopupAlert prefab = Resources.Load<UIPopupAlert>(useCancelButton ? AlertPrefabName : SingleButtonAlertPrefabName);
        if (prefab == null)
        {
            prefab = Resources.Load<UIPopupAlert>(useCancelButton ? SingleButtonAlertPrefabName : AlertPrefabName);
        }
        if (prefab == null)
        {
            Debug.LogError("UIManager.ShowAlert: no alert prefab. " + text);
            return;
        }

        GameObject popupCanvas = GameObject.Find(PopupCanvasName);
        UIPopupAlert alert = popupCanvas != null ? Instantiate(prefab, popupCanvas.transform, false) : Instantiate(prefab);
        alert.transform.SetAsLastSibling();
        alert.OpenWithValues(text, onAccept, onCancel);
    }

    /// <summary>
    /// An alert with callbacks asks a question and gets both buttons; one without is a notice.
    /// </summary>
    public void ShowAlertLocalized(string key, Action onAccept = null, Action onCancel = null)
    {
        ShowAlert(LanguageManager.Instance.GetTextValue(key), onAccept, onCancel, onAccept != null || onCancel != null);
    }
    #endregion
}
