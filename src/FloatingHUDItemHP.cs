/*
 * Drives an energy bar over a character in LateUpdate, after the base Update has set visibility
 * and team. When visible, it syncs the bar's maximum and value from the character's health, from
 * the additional-HP pool when isAdditional is set, or from an override turret health. It also
 * tints the main bar by team and projects it above the target. When hidden, it parks the bar far
 * off screen.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class FloatingHUDItemHP : FloatingHUDItem
{
    protected CharacterHealth targetHealth;

    /// <summary>
    /// When set, supplies the current HP in place of targetHealth, but targetHealth and targetState
    /// must still be non-null for the bar to update at all.
    /// </summary>
    TurretHealth overrideHealth;

    [SerializeField]
    bool isAdditional = false;

    [SerializeField]
    private Texture myColor;

    [SerializeField]
    private Texture otherColor;

    [SerializeField]
    private MOBAEnergyBar energyBar;

    public CharacterHealth TargetHealth
    {
        get
        {
            return this.targetHealth;
        }

        set
        {
            this.targetHealth = value;
        }
    }

    public TurretHealth OverrideHealth
    {
        get
        {
            return this.overrideHealth;
        }

        set
        {
            this.overrideHealth = value;
        }
    }

    void LateUpdate()
    {
        if (this.visibilityChecker != null)
        {
            if (this.isVisible)
            {
                if (this.targetHealth != null && this.targetState != null)
                {
                    if (this.isAdditional)
                    {
                        // Maximums are written only when they change, except on the override path,
                        // which writes every frame.
                        if (this.energyBar.MaxValue != this.targetHealth.MaxAdditionalHP)
                        {
                            this.energyBar.MaxValue = this.targetHealth.MaxAdditionalHP;
                        }
                    }
                    else
                    {
                        if (this.overrideHealth != null)
                        {
                            this.energyBar.MaxValue = this.overrideHealth.MaxHP;
                        }
                        else
                        {
                            if (this.energyBar.MaxValue != this.targetHealth.MaxHP)
                            {
                                this.energyBar.MaxValue = this.targetHealth.MaxHP;
                            }
                        }
                    }

                    float value = 0;
               
                    if (this.overrideHealth != null)
                    {
                        value = this.overrideHealth.Hp;
                    }
                    else
                    {
                        if (this.isAdditional)
                        {
                            value = this.targetHealth.AdditionalHp;
                        }
                        else
                        {
                            value = this.targetHealth.Hp;
                        }
                    }

                    // Any state other than ALIVE shows an empty bar whatever HP is stored.
                    if (this.targetState.CurrentState != CharacterStateType.ALIVE)
                    {
                        this.energyBar.Value = 0;
                    }
                    else
                    {
                        this.energyBar.Value = value;
                    }
                }

                // 동료일때
                if (this.isInSameTeamOfLocal0thCharacter)
                {
                    if (!this.isAdditional)
                    {
                        SetColor(true);
                    }
                }
                else
                {
                    if (!this.isAdditional)
                    {
                        SetColor(false);
                    }
                }

                Vector2 screenPosition = RectTransformUtility.WorldToScreenPoint(this.cameraToUse, this.visibilityChecker.transform.position + this.hudOffset);

                this.gameObject.transform.position = new Vector3(screenPosition.x, screenPosition.y, 0);
            }
            else
            {
                // Moving the object to y = 10000 takes it off screen while keeping it active, so
                // LateUpdate keeps running and can bring it back.
                this.gameObject.transform.position = new Vector3(0, 10000, 0);
            }
        }
    }
    /// <summary>
    /// True applies myColor, used for teammates; false applies otherColor.
    /// </summary>
    public void SetColor(bool isMine)
    {
        if(isMine)
            this.energyBar.CellTexture = this.myColor;
        else
            this.energyBar.CellTexture = this.otherColor;
    }
}
