/*
 * Shows a character's nickname and country flag above it, colored by team, shifted by
 * nickNameTextOffset. It uses the deferred dirty pattern: LateUpdate copies the name and flag when
 * CharacterName is dirty and sets shouldUnsetDirty, and the following Update clears the flag after
 * the base team and visibility checks.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingHUDItemNickName : FloatingHUDItem
{
    CharacterName targetCharacterName;

    [SerializeField]
    Color myColor;

    [SerializeField]
    Color otherColor;

    [SerializeField]
    private Text nickNameText;
    [SerializeField]
    private Image flagImage;

    bool shouldUnsetDirty;  // EntityUIUpdate 이후 update가 늦게 호출되어 dirty를 들어야하기 때문

    [SerializeField]
    private Vector2 nickNameTextOffset = new Vector2(0, 10);

    public CharacterName TargetName
    {
        get
        {
            return this.targetCharacterName;
        }

        set
        {
            this.targetCharacterName = value;
        }
    }

    /// <summary>
    /// Reads and writes the label directly; the next dirty CharacterName overwrites whatever was
    /// set here.
    /// </summary>
    public string NickName
    {
        get
        {
            return this.nickNameText.text;
        }

        set
        {
            this.nickNameText.text = value;
        }
    }

    void LateUpdate()
    {
        if(this.targetCharacterName.IsDirty && !this.shouldUnsetDirty)
        {
            this.nickNameText.text = this.targetCharacterName.Nickname;
            // The flag sprite is looked up by FlagId from the flag manager each time the name is
            // dirty.
            this.flagImage.sprite = FlagDataManager.Instance.GetFlagResource(this.targetCharacterName.FlagId);
            this.shouldUnsetDirty = true;
        }
            

        if (this.visibilityChecker != null)
        {
            if (this.isVisible)
            {
                // Color is reapplied every visible frame, so a team change picked up by CheckTeam
                // shows immediately.
                if (this.isInSameTeamOfLocal0thCharacter)
                {
                    this.SetColor(true);
                }
                else
                {
                    this.SetColor(false);
                }

                Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(this.cameraToUse, this.visibilityChecker.transform.position + this.hudOffset);

                this.gameObject.transform.position = new Vector3(screenPosition.x + this.nickNameTextOffset.x, screenPosition.y + this.nickNameTextOffset.y, 0);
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

        if (this.shouldUnsetDirty)
        {
            this.targetCharacterName.IsDirty = false;
            this.shouldUnsetDirty = false;
        }
    }

    /// <summary>
    /// True applies myColor, used for teammates; false applies otherColor.
    /// </summary>
    public void SetColor(bool isMine)
    {
        if(isMine)
            this.nickNameText.color = this.myColor;
        else
            this.nickNameText.color = this.otherColor;
    }
}
