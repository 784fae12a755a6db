/*
 * Switches the local player's view between third-person and aim-down-sight modes and drives a
 * separate first-person weapon model. SetCameraMode shows or hides the character's renderers,
 * hands the equipped weapon the first-person model's muzzles and eject point, and sets the field
 * of view. ChangeFPSWeapon chooses which model those references come from, and FireFPSWeapon plays
 * its animations. Update caches the local character's components from the Photon player's
 * TagObject once it exists; until then, mode changes skip the character steps.
 */
using System.Collections.Generic;
using UnityEngine;

using Sirenix.OdinInspector;

public class CameraModeSelector : MonoBehaviour
{
    public static CameraModeSelector Instance;

    /// <summary>
    /// Animation clip names played on the first-person weapon model.
    /// </summary>
    private static string fireText = "Fire";
    private static string readyText = "Ready";

    [System.Serializable]
    public class FPSWeaponReference
    {
        public string weaponId;
        public Transform visual;
        public List<Transform> muzzles;
        public Transform eject;
    }

    [SerializeField]
    private CameraModeType currentCameraMode;
    public CameraModeType CurrentCameraMode
    {
        get
        {
            return currentCameraMode;
        }
    }

    [TableListAttribute]
    [SerializeField]
    private List<FPSWeaponReference> fpsWeapons;
    /// <summary>
    /// Set by ChangeFPSWeapon and kept unchanged when an unknown id is requested.
    /// </summary>
    private Transform currentFPSWeapon;
    private Transform currentEject;
    private List<Transform> currentFPSWeaponMuzzles;

    private CharacterMovement targetMovement;
    private CharacterState targetState;

    public void SetCameraMode(CameraModeType value)
    {
        // Repeating the current mode does nothing, so Start's TPS call has no effect when the
        // serialized mode is already TPS.
        if (value == this.currentCameraMode)
        {
            return;
        }

        if (value == CameraModeType.FPS_DOWN_SIGHT)
        {
            if (this.targetState != null)
            {
                CharacterInventory characterInventory = this.targetState.GetComponent<CharacterInventory>();
                if (characterInventory.CurrentWeapon != null)
                {
                    // Aim-down-sight is refused, and the mode left unchanged, when the equipped
                    // weapon cannot be aimed down; with no weapon or no cached character the
                    // switch goes ahead.
                    if (!characterInventory.CurrentWeapon.IsDownSightable)
                    {
                        return;
                    }
                }
            }
        }

        if (value == CameraModeType.TPS)
        {
            if (this.targetState != null)
            {
                this.targetState.GetComponent<CharacterSkin>().ShowRenderers();
                if (this.targetState.GetComponent<CharacterInventory>().CurrentWeapon != null)
                {
                    // Clears the overrides that entering aim-down-sight set.
                    this.targetState.GetComponent<CharacterInventory>().CurrentWeapon.MuzzlesOverrided = null;
                    this.targetState.GetComponent<CharacterInventory>().CurrentWeapon.EjectPositionOverrided = null;
                }
            }

            if (this.currentFPSWeapon != null)
            {
                this.currentFPSWeapon.gameObject.SetActive(false);
            }

            Camera.main.fieldOfView = 60f;
        }
        else
        {
            if (value == CameraModeType.FPS_DOWN_SIGHT)
            {
                if (this.targetState != null)
                {
                    this.targetState.GetComponent<CharacterSkin>().HideRenderers();
                    if (this.targetState.GetComponent<CharacterInventory>().CurrentWeapon != null)
                    {
                        // Hands the first-person model's muzzles and eject point to the weapon;
                        // returning to TPS clears them.
                        this.targetState.GetComponent<CharacterInventory>().CurrentWeapon.MuzzlesOverrided = this.currentFPSWeaponMuzzles;
                        this.targetState.GetComponent<CharacterInventory>().CurrentWeapon.EjectPositionOverrided = this.currentEject;
                    }
                }

                // Non-sniper weapons show the first-person model and play Ready while keeping the
                // field of view; sniper weapons zoom to 20 degrees and leave the model as it was.
                if (this.targetState == null
                    || this.targetState.GetComponent<CharacterInventory>().CurrentWeapon == null
                    || !this.targetState.GetComponent<CharacterInventory>().CurrentWeapon.IsSniperWeapon)
                {
                    if (this.currentFPSWeapon != null)
                    {
                        this.currentFPSWeapon.gameObject.SetActive(true);
                    }

                    if (this.currentFPSWeapon != null && this.currentFPSWeapon.GetComponent<Animation>() != null)
                    {
                        this.currentFPSWeapon.GetComponent<Animation>().Play(CameraModeSelector.readyText);
                    }
                }
                else
                {
                    Camera.main.fieldOfView = 20f;
                }
            }
        }

        // Modes other than TPS and FPS_DOWN_SIGHT reach here with no visual change.
        this.currentCameraMode = value;
    }

    public void ChangeFPSWeapon(string id)
    {
        // Hides every model, the current one included; the new model stays hidden until the next
        // switch into aim-down-sight activates it.
        foreach (FPSWeaponReference tuple in this.fpsWeapons)
        {
            tuple.visual.gameObject.SetActive(false);
        }

        FPSWeaponReference weapon = this.fpsWeapons.Find(n => n.weaponId == id);
        if (weapon != null)
        {
            this.currentFPSWeapon = weapon.visual;
            this.currentFPSWeaponMuzzles = weapon.muzzles;
            this.currentEject = weapon.eject;
        }
    }

    public void FireFPSWeapon()
    {
        // Skips the Fire clip while any clip, Ready included, is still playing, so rapid calls do
        // not restart it.
        if (this.currentFPSWeapon != null && this.currentFPSWeapon.GetComponent<Animation>() != null && !this.currentFPSWeapon.GetComponent<Animation>().isPlaying)
        {
            this.currentFPSWeapon.GetComponent<Animation>().Play(CameraModeSelector.fireText);
        }
    }

    private void Awake()
    {
        Instance = this;
    }
	
    private void Start()
    {
        this.SetCameraMode(CameraModeType.TPS);
    }
	
    private void Update()
    {
        if (!PhotonNetwork.connected
            || PhotonNetwork.player == null
            || PhotonNetwork.player.TagObject == null)
        {
            return;
        }

        if (this.targetMovement == null)
        {
            // TagObject is cast to GameObject; each component is looked up only until it is found.
            this.targetMovement = (PhotonNetwork.player.TagObject as GameObject).GetComponent<CharacterMovement>();
        }

        if (this.targetState == null)
        {
            this.targetState = (PhotonNetwork.player.TagObject as GameObject).GetComponent<CharacterState>();
        }
    }
}
