/*
 * Shows a character's level above it, shifted by levelTextOffset from the shared HUD point, and
 * parks it off screen when not visible. The text is refreshed when the CharacterStat is dirty. The
 * dirty flag is not cleared at once: shouldUnsetDirty carries the request to the next Update,
 * which clears it after the base visibility checks.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingHUDItemLevel : FloatingHUDItem
{
    private CharacterStat targetCharacterStat;
    
    [SerializeField]
    private Text levelText;

    private bool shouldUnsetDirty;  // EntityUIUpdate 이후 update가 늦게 호출되어 dirty를 들어야하기 때문

    [SerializeField]
    private Vector2 levelTextOffset = new Vector2(0, 10);

    public CharacterStat TargetStat
    {
        get
        {
            return this.targetCharacterStat;
        }

        set
        {
            this.targetCharacterStat = value;
        }
    }

    void LateUpdate()
    {
        // targetCharacterStat must be set before the first LateUpdate; the shouldUnsetDirty check
        // stops rewriting the text while waiting for Update to clear the flag.
        if (this.targetCharacterStat.IsDirty && !shouldUnsetDirty)
        {
            this.levelText.text = this.targetCharacterStat.Level.ToString();
            this.shouldUnsetDirty = true;
        }

        if (this.visibilityChecker != null)
        {
            if (this.isVisible)
            {
                Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(this.cameraToUse, this.visibilityChecker.transform.position + this.hudOffset);

                this.gameObject.transform.position = new Vector3(screenPosition.x + this.levelTextOffset.x, screenPosition.y + this.levelTextOffset.y, 0);
            }
            else
            {
                this.gameObject.transform.position = new Vector3(0, 10000, 0);
            }
        }
    }

    protected override void Update()
    {
        base.Update();

        // Runs after base.Update, in the frame following the LateUpdate that saw the flag.
        if (this.shouldUnsetDirty)
        {
            this.targetCharacterStat.IsDirty = false;
            this.shouldUnsetDirty = false;
        }
    }
}
