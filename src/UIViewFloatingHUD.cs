/*
 * Keeps the floating world-space overlays for characters and turrets: health bars, extra-health
 * bars, nicknames, levels, stars, and pop-up damage or miss labels. Each Add method spawns its
 * prefab under this object and registers the item in its category list. The matching Remove method
 * later finds it by the same owner component and destroys it. Damage and miss labels are not
 * spawned per hit: a fixed set of 25 is built in Awake, hidden in Start, and then reused. Other
 * scripts reach all of this through the static Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIViewFloatingHUD : MonoBehaviour
{
    /// Singleton
    public static UIViewFloatingHUD Instance;

    #region Field
    // Private Field
    
    private List<FloatingHUDItemHP> listOfHUDHP = new List<FloatingHUDItemHP>();
    private List<FloatingHUDItemHP> listOfHUDAdditionalHP = new List<FloatingHUDItemHP>();
    private List<FloatingHUDItemHP> listOfHUDTurretlHP = new List<FloatingHUDItemHP>();
    private List<FloatingHUDItemLevel> listOfLevel = new List<FloatingHUDItemLevel>();
    private List<FloatingHUDItemNickName> listOfNickName = new List<FloatingHUDItemNickName>();
    private List<FloatingHUDItemNickName> listOfTurretNickName = new List<FloatingHUDItemNickName>();
    private List<FloatingHUDItemStar> listOfStar = new List<FloatingHUDItemStar>();
    /// <summary>
    /// Fixed set of reusable damage and miss labels, filled in Awake and never grown or shrunk
    /// afterwards.
    /// </summary>
    private List<FloatingHUDDamage> listOfDamage = new List<FloatingHUDDamage>();

    // Serialized Field
    [SerializeField]
    private Transform HUDItemHPPrefab;
    [SerializeField]
    private Transform HUDItemAdditionalHPPrefab;
    [SerializeField]
    private Transform HUDItemLevelPrefab;
    [SerializeField]
    private Transform HUDItemNickNamePrefab;
    [SerializeField]
    private Transform HUDItemStarPrefab;
    [SerializeField]
    private Transform HUDItemDamagePrefab;
    [SerializeField]
    private Transform HUDItemCrownPrefab;
    #endregion

    #region Base Method
    /// <summary>
    /// Setting Instance here, not in Start, lets other objects that are loaded together with this
    /// view register overlays in their own Start.
    /// </summary>
    private void Awake()
    {
        //Set singleton
        Instance = this;

        // Builds a fixed count of 25 labels. AddHUDDamage and AddHUDEvade take labels only from
        // this set, so every label call draws on these 25.
        for (int i = 0; i < 25; i++)
        {
            //instantiate eaceh floatingHUDDamage
            FloatingHUDDamage newItem; 
            newItem = Instantiate(HUDItemDamagePrefab).GetComponent<FloatingHUDDamage>();
            // Passing false keeps the prefab's local layout under this parent rather than
            // preserving its world position.
            newItem.transform.SetParent(this.transform, false);

            listOfDamage.Add(newItem);
        }
    }
    private void Start()
    {
        // Awake has already filled the list by the time Start runs, so every pooled label starts
        // hidden.
        foreach (FloatingHUDDamage item in listOfDamage)
        {
            item.HideItem();
        }
    }
    #endregion
    #region Public Method

    /// <summary>
    /// Add character HP Hud
    /// </summary>
    /// <param name="owner"></param>
    public void AddHUDHealth(CharacterHealth owner)
    {
        FloatingHUDItemHP newItem;
        // The item reads visibility, team, state and movement from the owner's object. Any of
        // these components that are absent come through as null.
        newItem = Instantiate(HUDItemHPPrefab).GetComponent<FloatingHUDItemHP>();

        newItem.VisibilityCheker = owner.GetComponent<VisibilityChecker>();
        newItem.TargetTeam = owner.GetComponent<CharacterTeam>();
        newItem.TargetState = owner.GetComponent<CharacterState>();
        newItem.TargetMovement = owner.GetComponent<CharacterMovement>();
        newItem.TargetHealth = owner;
        newItem.transform.name = "HUD Item HP: " + owner.transform.name;
        newItem.transform.SetParent(this.transform, false);
        // Nothing stops the same owner from being added twice. Remove finds only the first match,
        // so each Add call needs its own Remove call.
        listOfHUDHP.Add(newItem);

    }

    /// <summary>
    /// Remove character HP Hud
    /// </summary>
    /// <param name="owner"></param>
    public void RemoveHUDHealth(CharacterHealth owner)
    {
        // Matches on the health component given to Add. If no entry matches, the call does
        // nothing.
        FloatingHUDItemHP hud = listOfHUDHP.Find(n => n.TargetHealth == owner);
        if (hud != null)
        {
            listOfHUDHP.Remove(hud);
            Destroy(hud.gameObject);
        }
    }

    /// <summary>
    /// Add character additional HP Hud
    /// </summary>
    /// <param name="owner"></param>
    public void AddHUDAdditionalHealth(CharacterHealth owner)
    {
        FloatingHUDItemHP newItem;
        // Same wiring as the main health bar, but it uses the additional-HP prefab and its own
        // list, so both bars can exist for one character.
        newItem = Instantiate(HUDItemAdditionalHPPrefab).GetComponent<FloatingHUDItemHP>();

        newItem.VisibilityCheker = owner.GetComponent<VisibilityChecker>();
        newItem.TargetTeam = owner.GetComponent<CharacterTeam>();
        newItem.TargetState = owner.GetComponent<CharacterState>();
        newItem.TargetMovement = owner.GetComponent<CharacterMovement>();
        newItem.TargetHealth = owner;
        newItem.transform.name = "HUD Item Additional HP: " + owner.transform.name;
        newItem.transform.SetParent(this.transform, false);
        listOfHUDAdditionalHP.Add(newItem);

    }

    /// <summary>
    /// Remove character Additional HP Hud
    /// </summary>
    /// <param name="owner"></param>
    public void RemoveHUDAdditionalHealth(CharacterHealth owner)
    {
        FloatingHUDItemHP hud = listOfHUDAdditionalHP.Find(n => n.TargetHealth == owner);
        if (hud != null)
        {
            listOfHUDAdditionalHP.Remove(hud);
            Destroy(hud.gameObject);
        }
    }

    /// <summary>
    /// Add turret HP Hud
    /// </summary>
    /// <param name="turretHealth"></param>
    public void AddHUDTurretHealth(TurretHealth turretHealth)
    {
        FloatingHUDItemHP newItem;
        // Reuses the character HP prefab. TargetHealth points at the owning character's health,
        // and OverrideHealth holds the turret's own health.
        newItem = Instantiate(HUDItemHPPrefab).GetComponent<FloatingHUDItemHP>();

        newItem.VisibilityCheker = turretHealth.GetComponent<VisibilityChecker>();
        newItem.TargetTeam = turretHealth.OwnerTeam;
        newItem.TargetState = turretHealth.OwnerState;
        // Movement is read from the owner's state object, because the turret component itself
        // provides only team, state and health references.
        newItem.TargetMovement = turretHealth.OwnerState.GetComponent<CharacterMovement>();
        newItem.TargetHealth = turretHealth.OwnerHealth;
        newItem.OverrideHealth = turretHealth;
        newItem.transform.name = "HUD Item Turret HP: " + turretHealth.OwnerState.transform.name;
        newItem.transform.SetParent(this.transform, false);
        listOfHUDTurretlHP.Add(newItem);
    }

    /// <summary>
    /// Remove turret HP Hud
    /// </summary>
    /// <param name="turretHealth"></param>
    public void RemoveHUDTurretHealth(TurretHealth turretHealth)
    {
        // Matches on OverrideHealth, the turret's own health. Two turrets with the same owner can
        // then be removed separately, which a match on TargetHealth would not allow.
        FloatingHUDItemHP hud = listOfHUDTurretlHP.Find(n => n.OverrideHealth == turretHealth);
        if (hud != null)
        {
            listOfHUDTurretlHP.Remove(hud);
            Destroy(hud.gameObject);
        }
    }

    /// <summary>
    /// Add character nickname HUD
    /// </summary>
    /// <param name="owner"></param>
    public void AddHUDCharacterName(CharacterName owner)
    {
        FloatingHUDItemNickName newItem;
        newItem = Instantiate(HUDItemNickNamePrefab).GetComponent<FloatingHUDItemNickName>();

        newItem.VisibilityCheker = owner.GetComponent<VisibilityChecker>();
        newItem.TargetTeam = owner.GetComponent<CharacterTeam>();
        newItem.TargetState = owner.GetComponent<CharacterState>();
        newItem.TargetMovement = owner.GetComponent<CharacterMovement>();
        newItem.TargetName = owner;
        // The nickname is copied once at creation time.
        newItem.NickName = owner.Nickname;
        newItem.transform.name = "HUD Item Nickname: " + owner.transform.name;
        newItem.transform.SetParent(this.transform, false);
        listOfNickName.Add(newItem);

    }

    /// <summary>
    /// Remove character nickname HUD
    /// </summary>
    /// <param name="owner"></param>
    public void RemoveHUDCharacterName(CharacterName owner)
    {
        FloatingHUDItemNickName hud = listOfNickName.Find(n => n.TargetName == owner);
        if (hud != null)
        {
            listOfNickName.Remove(hud);
            Destroy(hud.gameObject);
        }
    }

    /// <summary>
    /// Add turret nickname HUD
    /// </summary>
    /// <param name="turretName"></param>
    public void AddHUDTurretCharacterName(TurretName turretName)
    {
        FloatingHUDItemNickName newItem;
        newItem = Instantiate(HUDItemNickNamePrefab).GetComponent<FloatingHUDItemNickName>();

        newItem.VisibilityCheker = turretName.GetComponent<VisibilityChecker>();
        // Team, state, movement and nickname all come from the owning character's name component,
        // so the label reads like that character's own.
        newItem.TargetTeam = turretName.OwnerName.GetComponent<CharacterTeam>();
        newItem.TargetState = turretName.OwnerName.GetComponent<CharacterState>();
        newItem.TargetMovement = turretName.OwnerName.GetComponent<CharacterMovement>();
        newItem.TargetName = turretName.OwnerName;
        newItem.NickName = turretName.OwnerName.Nickname;
        newItem.transform.name = "HUD Item Turret Nickname: " + turretName.OwnerName.transform.name;
        newItem.transform.SetParent(this.transform, false);
        listOfTurretNickName.Add(newItem);

    }

    /// <summary>
    /// Remove turret nickname HUD
    /// </summary>
    /// <param name="turretName"></param>
    public void RemoveHUDTurretCharacterName(TurretName turretName)
    {
        // Matches by owner name, not by the turret. If two turrets share an owner, this removes
        // whichever of their labels was added first.
        FloatingHUDItemNickName hud = listOfTurretNickName.Find(n => n.TargetName == turretName.OwnerName);
        if (hud != null)
        {
            listOfTurretNickName.Remove(hud);
            Destroy(hud.gameObject);
        }
    }

    /// <summary>
    /// Add character level HUD
    /// </summary>
    /// <param name="owner"></param>
    public void AddHUDLevel(CharacterStat owner)
    {
        FloatingHUDItemLevel newItem;
        newItem = Instantiate(HUDItemLevelPrefab).GetComponent<FloatingHUDItemLevel>();

        newItem.VisibilityCheker = owner.GetComponent<VisibilityChecker>();
        newItem.TargetTeam = owner.GetComponent<CharacterTeam>();
        newItem.TargetState = owner.GetComponent<CharacterState>();
        newItem.TargetMovement = owner.GetComponent<CharacterMovement>();
        newItem.TargetStat = owner;
        newItem.transform.name = "HUD Item Level: " + owner.transform.name;
        newItem.transform.SetParent(this.transform, false);
        listOfLevel.Add(newItem);
        
    }

    /// <summary>
    /// Remove character level HUD
    /// </summary>
    /// <param name="owner"></param>
    public void RemoveHUDLevel(CharacterStat owner)
    {
        // Matches on the stat component that was passed to AddHUDLevel.
        FloatingHUDItemLevel hud = listOfLevel.Find(n => n.TargetStat == owner);
        if (hud != null)
        {
            listOfLevel.Remove(hud);
            Destroy(hud.gameObject);
        }
    }

    /// <summary>
    /// Add character star HUD
    /// </summary>
    /// <param name="owner"></param>
    public void AddHUDStar(CharacterScore owner)
    {
        FloatingHUDItemStar newItem;
        newItem = Instantiate(HUDItemStarPrefab).GetComponent<FloatingHUDItemStar>();

        newItem.VisibilityCheker = owner.GetComponent<VisibilityChecker>();
        newItem.TargetTeam = owner.GetComponent<CharacterTeam>();
        newItem.TargetState = owner.GetComponent<CharacterState>();
        newItem.TargetMovement = owner.GetComponent<CharacterMovement>();
        newItem.TargetScore = owner;
        newItem.transform.name = "HUD Item Star: " + owner.transform.name;
        newItem.transform.SetParent(this.transform, false);
        listOfStar.Add(newItem);

    }

    /// <summary>
    /// Remove character star HUD
    /// </summary>
    /// <param name="owner"></param>
    public void RemoveHUDStar(CharacterScore owner)
    {
        // Matches on the score component that was passed to AddHUDStar.
        FloatingHUDItemStar hud = listOfStar.Find(n => n.TargetScore == owner);
        if (hud != null)
        {
            listOfStar.Remove(hud);
            Destroy(hud.gameObject);
        }
    }

    /// <summary>
    /// Add damage HUD
    /// </summary>
    /// <param name="target"></param>
    /// <param name="value"></param>
    /// <param name="isCritical"></param>
    /// <param name="isHeadShot"></param>
    public void AddHUDDamage(Transform target, int value, bool isCritical, bool isHeadShot)
    {
        // Uses the first label in list order whose IsInPool is false. If none qualifies, no number
        // appears and the call continues silently.
        foreach (FloatingHUDDamage item in listOfDamage)
        {
            if (!item.IsInPool)
            {
                item.SetValue(target, FloatingHUDDamageType.NUMBER, value);
                break;
            }
        }
        
        // At most one extra text label follows the number. For example, a headshot that is also
        // critical shows the number plus one CRITICAL_HEADSHOT label, not separate HEADSHOT and
        // CRITICAL labels. The extra label passes 0 as its value.
        if(isHeadShot & isCritical)
        {
            foreach (FloatingHUDDamage item in listOfDamage)
            {
                if (!item.IsInPool)
                {
                    item.SetValue(target, FloatingHUDDamageType.CRITICAL_HEADSHOT, 0);
                    break;
                }
            }
        }
        else if (isHeadShot)
        {
            // The search starts again from the head of the list. It depends on the previous
            // SetValue changing that label's state, or it could pick the same label again.
            foreach (FloatingHUDDamage item in listOfDamage)
            {
                if (!item.IsInPool)
                {
                    item.SetValue(target, FloatingHUDDamageType.HEADSHOT, 0);
                    break;
                }
            }
        }
        else if (isCritical)
        {
            foreach (FloatingHUDDamage item in listOfDamage)
            {
                if (!item.IsInPool)
                {
                    item.SetValue(target, FloatingHUDDamageType.CRITICAL, 0);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Add evade HUD
    /// </summary>
    /// <param name="target"></param>
    public void AddHUDEvade(Transform target)
    {
        // Shares the same 25 labels with damage numbers, under the same first-available rule.
        foreach (FloatingHUDDamage item in listOfDamage)
        {
            if (!item.IsInPool)
            {
                item.SetValue(target, FloatingHUDDamageType.MISS, 0);
                break;
            }
        }
    }

    #endregion

}
