/*
 * Holds a character's level and the combat stats derived from it, with the level mirrored in the
 * owner's Photon player properties under a per-character index. On Photon instantiation it reads
 * the level from instantiation data slot 3 and the character id from slot 0, publishes the level
 * if this client owns the object, and computes stats from the balance table. Other clients keep
 * their cached level current through property-change callbacks. OnNeedRefreshHUD only raises the
 * IsDirty flag.
 */
using System.Linq;
using ExitGames.Client.Photon;
using Sirenix.OdinInspector;
using UnityEngine;

public class CharacterStat : Photon.PunBehaviour
{
    [ReadOnly]
    [SerializeField]
    private int level;

    private bool isDirty = false;

    [ReadOnly]
    public int attackDamage = 0;
    [ReadOnly]
    public float attackSpeed = 0;
    [ReadOnly]
    public float attackRange = 0;
    [ReadOnly]
    public float criticalChance = 0;

    private CharacterHealth characterHealth = null;
    private CharacterInventory characterInventory = null;
    private CharacterState characterState = null;

    private bool isInited = false;

    /// <summary>
    /// A level of 0 counts as not yet loaded and is read lazily from the owner's player properties;
    /// the setter writes both the field and the property.
    /// </summary>
    public int Level
    {
        get
        {
            if (level == 0)
            {
                level = photonView.owner.GetLevel(characterState.characterIndex);
            }
            return level;
        }
        set
        {
            level = value;
            photonView.owner.SetLevel(characterState.characterIndex, level);
        }
    }

    public bool IsDirty
    {
        get
        {
            return isDirty;
        }

        set
        {
            isDirty = value;
        }
    }

    void Awake()
    {
        characterHealth = GetComponent<CharacterHealth>();
        characterInventory = GetComponent<CharacterInventory>();
        characterState = GetComponent<CharacterState>();
    }

    public override void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        InstationLogic(info);
        characterInventory.InstationLogic(info);
        
        UIViewFloatingHUD uiViewFloatingHUD = UIViewFloatingHUD.Instance;
        if (uiViewFloatingHUD != null)
        {
            uiViewFloatingHUD.AddHUDLevel(this);
        }
        OnNeedRefreshHUD();
    }

    void OnDestroy()
    {
        UIViewFloatingHUD uiViewFloatingHUD = UIViewFloatingHUD.Instance;
        if (uiViewFloatingHUD != null)
        {
            uiViewFloatingHUD.RemoveHUDLevel(this);
        }
    }

    /// <summary>
    /// Both this class and CharacterState call this from their OnPhotonInstantiate, so the isInited
    /// guard makes the data be read once.
    /// </summary>
    public void InstationLogic(PhotonMessageInfo info)
    {
        if (isInited)
        {
            return;
        }
        isInited = true;
        level = (int)photonView.instantiationData[3];
        if (photonView.isMine)
        {
            photonView.owner.SetLevel(characterState.characterIndex, level);
        }

        string characterId = (string)photonView.instantiationData[0];
        LoadStats(characterId);
    }

    /// <summary>
    /// Only the owner computes stats; First throws if the id has no entry in the balance table.
    /// </summary>
    public void LoadStats(string characterId)
    {
        if (!photonView.isMine)
        {
            return;
        }
        CharacterModel characterData = ServerNetworkManager.Instance.BalanceInfo.CharacterList.First(n => n.Id == characterId);

        // Each stat is base plus weight times (level - 1): with BaseHp 100, HpWeight 20 and level
        // 3, BaseMaxHP is 100 + 20 × 2 = 140, and level 1 yields the bare base values. Damage is
        // truncated to int.
        characterHealth.BaseMaxHP = characterData.BaseHp + characterData.HpWeight * (level - 1);
        characterHealth.MaxHP = (int)characterHealth.BaseMaxHP;
        // Additional HP capacity is a flat 100 regardless of level.
        characterHealth.MaxAdditionalHP = 100;

        attackDamage = (int)(characterData.BaseAtk + characterData.AtkWeight * (level - 1));
        attackSpeed = characterData.BaseAtkSpeed + characterData.AtkSpeedWeight * (level - 1);
        attackRange = characterData.BaseRange + characterData.RangeWeight * (level - 1);
        criticalChance = characterData.BaseCritical + characterData.CriticalWeight * (level - 1);
    }

    public void OnNeedRefreshHUD()
    {
        isDirty = true;
    }

    public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        PhotonPlayer targetPlayer = playerAndUpdatedProps[0] as PhotonPlayer;
        Hashtable updatedProps = playerAndUpdatedProps[1] as Hashtable;

        if(targetPlayer == null || updatedProps == null)
        {
            return;
        }

        if (photonView.owner == targetPlayer)
        {
            // Properties belong to the player, so the key carries the character index, e.g.
            // "character_level2" for index 2.
            if (updatedProps.ContainsKey("character_level" + characterState.characterIndex))
            {
                level = photonView.owner.GetLevel(characterState.characterIndex);
            }
        }
    }
}
