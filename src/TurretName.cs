/*
 * Links a networked turret to the character that placed it and registers it with the floating HUD
 * so the owner's name can be shown above it. When Photon instantiates the object, the owning
 * player and a character index from the instantiation data are resolved to that character's state,
 * team and name components. The turret is removed from the HUD again when it is destroyed. The
 * getters expose these cached references and are unset until instantiation has run.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon;
using Sirenix.OdinInspector;

public class TurretName : PunBehaviour
{
    private PhotonPlayer ownerPlayer = null;
    public PhotonPlayer OwnerPlayer
    {
        get
        {
            return ownerPlayer;
        }
    }
    private int ownerCharacterIndex = 0;
    public int OwnerCharacterIndex
    {
        get
        {
            return ownerCharacterIndex;
        }
    }
    [SerializeField,ReadOnly] private CharacterState ownerState = null;
    public CharacterState OwnerState
    {
        get
        {
            return ownerState;
        }
    }
    [SerializeField, ReadOnly] private CharacterTeam ownerTeam = null;
    public CharacterTeam OwnerTeam
    {
        get
        {
            return ownerTeam;
        }
    }
    [SerializeField, ReadOnly] private CharacterName ownerName = null;
    public CharacterName OwnerName
    {
        get
        {
            return ownerName;
        }
    }

    public override void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        ownerPlayer = photonView.owner;
        // The first instantiation-data item must be a boxed int holding the owner's character
        // index; any other type makes this cast throw.
        ownerCharacterIndex = (int)photonView.instantiationData[0];
        ownerState = CharacterState.GetCharacterWithPlayerAndCharacterIndex(ownerPlayer, ownerCharacterIndex);
        ownerTeam = ownerState.GetComponent<CharacterTeam>();

        ownerName = ownerState.GetComponent<CharacterName>();

        // The HUD may not exist, for example in scenes without it, so registration is skipped
        // rather than failing.
        var hudController = UIViewFloatingHUD.Instance;
        if (hudController != null)
        {
            hudController.AddHUDTurretCharacterName(this);
        }

        // The name is flagged as changed after the HUD entry exists.
        ownerName.IsDirty = true;
    }

    private void OnDestroy()
    {
        var hudController = UIViewFloatingHUD.Instance;
        if (hudController != null)
        {
            hudController.RemoveHUDTurretCharacterName(this);
        }
    }
}
