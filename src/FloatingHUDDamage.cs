/*
 * Shows one floating damage, heal or hit-type popup over a target, drifts it upward in screen
 * space, then deactivates it. SetValue picks which of the five Text elements is enabled and fixes
 * the target's world position. It also picks a random starting pixel offset and an upward target
 * offset scaled by camera distance, then starts GoUpCoroutine. Each frame that coroutine
 * reprojects the stored world point and eases the offset toward the target. It stops when duration
 * elapses or the point falls behind the camera, and then HideItem deactivates the object and
 * clears IsInPool.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class FloatingHUDDamage : MonoBehaviour
{
    /// <summary>
    /// World point captured in SetValue; the popup keeps following this fixed point, not the target
    /// as it moves.
    /// </summary>
    private Vector3 worldPosition = new Vector3(0, 0, 0);

    [SerializeField]
    private Color healColor;

    [SerializeField]
    private Color damageColor;

    [SerializeField]
    private Text numberText;

    [SerializeField]
    private Text missText;

    [SerializeField]
    private Text criticalText;

    [SerializeField]
    private Text headshotText;

    [SerializeField]
    private Text criticalHeadshotText;

    /// <summary>
    /// Pixel offsets added to the projected screen point; currentOffset starts random and is eased
    /// toward targetOffset, which differs from it only in y.
    /// </summary>
    private Vector3 currentOffset = new Vector3(0, 0, 0);
    private Vector3 targetOffset = new Vector3(0, 0, 0);

    /// <summary>
    /// Min (x) and max (y) for the random starting offsets in pixels, passed to Random.Range in
    /// that order.
    /// </summary>
    [SerializeField]
    private Vector2 yOffsetRange = new Vector2(-10, 10);

    [SerializeField]
    private Vector2 xOffsetRange = new Vector2(-20, 20);

    /// <summary>
    /// Base upward rise in pixels; multiplied by 2.5 for the critical and headshot types, then
    /// divided by the square root of the camera distance.
    /// </summary>
    [SerializeField]
    private float yOffsetIncrease = 100;

    [SerializeField]
    private float duration = 1.5f;

    protected Camera cameraToUse;

    /// <summary>
    /// True from SetValue until HideItem runs.
    /// </summary>
    protected bool isInPool;

    public bool IsInPool
    {
        get
        {
            return isInPool;
        }
    }

    void Awake()
    {
        //Caching Camera

        cameraToUse = Camera.main;
    }

    /// <summary>
    /// When the point is behind the camera the method returns before touching texts or active
    /// state. A negative value is shown as a heal, so -30 prints "30" in healColor, while zero or
    /// positive uses damageColor. A type matched by none of the branches leaves the text enables as
    /// they were.
    /// </summary>
    public void SetValue(Transform target, FloatingHUDDamageType type, int value)
    {
        // Vector from the camera to one unit above the target; a negative dot product with the
        // camera's forward means that point lies behind the camera plane.
        Vector3 targetPos = target.transform.position + Vector3.up * 1 - cameraToUse.transform.position;
        if (Vector3.Dot(this.cameraToUse.transform.forward, targetPos) < 0)
        {
            // 타겟이 뒤에 있으므로 표시하지 않는다.
            return;
        }

        float yOffsetInc = this.yOffsetIncrease;

        if (type == FloatingHUDDamageType.NUMBER)
        {
            this.numberText.enabled = true;
            this.missText.enabled = false;
            this.criticalText.enabled = false;
            this.headshotText.enabled = false;
            this.criticalHeadshotText.enabled = false;

            if (value < 0)
            {
                this.numberText.text = (value * -1).ToString();
                this.numberText.color = healColor;
            }
            else
            {
                this.numberText.text = value.ToString();
                this.numberText.color = damageColor;
            }
        }
        else if (type == FloatingHUDDamageType.CRITICAL_HEADSHOT)
        {
            // Text-only hit types rise 2.5 times farther: a base of 100 becomes 250 before
            // distance scaling.
            yOffsetInc *= 2.5f;

            this.numberText.enabled = false;
            this.missText.enabled = false;
            this.criticalText.enabled = false;
            this.headshotText.enabled = false;
            this.criticalHeadshotText.enabled = true;
        }
        else if (type == FloatingHUDDamageType.HEADSHOT)
        {
            yOffsetInc *= 2.5f;

            this.numberText.enabled = false;
            this.missText.enabled = false;
            this.criticalText.enabled = false;
            this.headshotText.enabled = true;
            this.criticalHeadshotText.enabled = false;
        }
        else if (type == FloatingHUDDamageType.CRITICAL)
        {
            yOffsetInc *= 2.5f;

            this.numberText.enabled = false;
            this.missText.enabled = false;
            this.criticalText.enabled = true;
            this.headshotText.enabled = false;
            this.criticalHeadshotText.enabled = false;
        }
        else if (type == FloatingHUDDamageType.MISS)
        {
            this.numberText.text = "MISS";

            this.numberText.enabled = false;
            this.missText.enabled = true;
            this.criticalText.enabled = false;
            this.headshotText.enabled = false;
            this.criticalHeadshotText.enabled = false;
        }

        this.worldPosition = target.position;
        this.currentOffset = new Vector3(UnityEngine.Random.Range(this.xOffsetRange.x, this.xOffsetRange.y), UnityEngine.Random.Range(this.yOffsetRange.x, this.yOffsetRange.y), 0);

        // With a rise of 100 and the target 25 units away, the offset grows by 100 / sqrt(25) = 20
        // pixels. The zero check avoids dividing by zero when the camera sits exactly on the
        // target.
        float cameraDistance = Vector3.Distance(target.position, this.cameraToUse.transform.position);
        if (cameraDistance != 0) // Zero Exception 방지
        {
            this.targetOffset = this.currentOffset + new Vector3(0, yOffsetInc / Mathf.Sqrt(cameraDistance), 0);
        }
        else
        {
            this.targetOffset = this.currentOffset;
        }


        // Projects the world point to pixels; the random offset is added on top so repeated popups
        // on one target don't stack exactly.
        Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(this.cameraToUse, this.worldPosition);

        this.gameObject.transform.position = this.currentOffset + new Vector3(screenPosition.x, screenPosition.y, 0);
        // The object is activated before StartCoroutine, because Unity cannot start a coroutine on
        // an inactive GameObject.
        this.gameObject.SetActive(true);

        this.isInPool = true;

        StartCoroutine(this.GoUpCoroutine());
    }

    /// <summary>
    /// The lerp factor sqrt(passed/duration) rises quickly: at a quarter of the duration it is
    /// already 0.5. Because currentOffset is lerped from its own updated value every frame, most of
    /// the rise happens early. Breaking out on the behind-camera check still falls through to
    /// HideItem.
    /// </summary>
    private System.Collections.IEnumerator GoUpCoroutine()
    {
        float passed = 0.0f;
        while (passed < this.duration)
        {
            Vector3 targetPos = this.worldPosition + Vector3.up * 1 - this.cameraToUse.transform.position;
            if (Vector3.Dot(this.cameraToUse.transform.forward, targetPos) < 0)
            {
                // 타겟이 뒤에 있으므로 표시하지 않는다.
                break;
            }

            // Vector2.Lerp drops z, which is zero in both offsets anyway.
            this.currentOffset = Vector2.Lerp(this.currentOffset, this.targetOffset, Mathf.Sqrt(passed / this.duration));

            Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(this.cameraToUse, this.worldPosition);

            this.transform.position = this.currentOffset + new Vector3(screenPosition.x, screenPosition.y, 0);

            passed += Time.deltaTime;
            // Yielding a plain value resumes the coroutine on the next frame.
            yield return -1;
        }

        HideItem();
    }

    /// <summary>
    /// Deactivating the GameObject also stops a GoUpCoroutine still running on it.
    /// </summary>
    public void HideItem()
    {
        this.gameObject.SetActive(false);
        this.isInPool = false;
    }
}
