/*
 * Turns local input into movement, aim rotation, reloads, jumps and skill use for the owning
 * client's player character. Update and FixedUpdate both return early unless the client is
 * connected, owns the view, has character index 0 and is not in the ending phase of a team
 * deathmatch. Update then handles rotation and button presses, while FixedUpdate sends the
 * movement vector. Rotation angles build up in fields exposed through the two public properties.
 */
using UnityEngine;

using UnityStandardAssets.CrossPlatformInput;
using ExitGames.Client.Photon;
using Sirenix.OdinInspector;
using Facebook.Unity;

public class CharacterControl : MonoBehaviour
{
    private static string horizontalText = "Horizontal";
    private static string verticalText = "Vertical";
    private static string aimHorizontalText = "Aim Horizontal";
    private static string aimVerticalText = "Aim Vertical";
    private static string reloadText = "Reload";
    private static string jumpText = "Jump";
    private static string activeSkill1Text = "Active Skill 1";
    private static string activeSkill2Text = "Active Skill 2";

    private Vector3 moveVector;

    /// <summary>
    /// Yaw in degrees, kept within 0 to 360; the pitch below is kept within -30 to 55.
    /// </summary>
    [ReadOnly, SerializeField]
    private float horizontalRotationAngle;
    [SerializeField, ReadOnly]
    private float verticalRotationAngle;

    private CharacterMovement characterMovement;
    private CharacterInventory characterInventory;
    private CharacterState characterState;
    private PhotonView photonView;

    public float HorizontalRotationAngle
    {
        get
        {
            return this.horizontalRotationAngle;
        }
    }
    public float VerticalRotationAngle
    {
        get
        {
            return this.verticalRotationAngle;
        }
    }

    private CameraModeSelector cameraModeSelector;

    private void Awake()
    {
        this.characterMovement = GetComponent<CharacterMovement>();
        this.characterInventory = GetComponent<CharacterInventory>();
        this.characterState = GetComponent<CharacterState>();
        this.photonView = GetComponent<PhotonView>();

        this.cameraModeSelector = CameraModeSelector.Instance;

    }
    private void Start()
    {
        if (!PhotonNetwork.connected)
        {
            return;
        }

        if (!this.photonView.isMine)
        {
            return;
        }
    }
    private void Update()
    {
        if (!PhotonNetwork.connected)
        {
            return;
        }

        if (!this.photonView.isMine)
        {
            return;
        }
        if (this.characterState.characterIndex != 0)
        {
            return;
        }
        // During the ending phase of a team deathmatch all input is ignored, and FixedUpdate skips
        // movement for the same reason.
        if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH && TimeController.Instance.timerMode == TimeController.TimerModeType.ENDING)
        {
            return;
        }
        this.CheckInputRotation();
        this.CheckInputReloadWeapon();
        this.CheckInputSkill();
        this.CheckInputJump();
    }
    private void FixedUpdate()
    {
        if (!PhotonNetwork.connected)
        {
            return;
        }

        if (!this.photonView.isMine)
        {
            return;
        }
        if (this.characterState.characterIndex != 0)
        {
            return;
        }
        if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH && TimeController.Instance.timerMode == TimeController.TimerModeType.ENDING)
        {
            return;
        }
        // Movement runs on the physics step, while aim and button reads stay in Update.
        this.CheckInputMove();
    }

    private void CheckInputMove()
    {
        if (this.characterState.CurrentState == CharacterStateType.ALIVE)
        {
            float horizontal = CrossPlatformInputManager.GetAxis(CharacterControl.horizontalText);
            float vertical = CrossPlatformInputManager.GetAxis(CharacterControl.verticalText);
            // Input is mapped into world space along the character's facing, so vertical input
            // moves forward and horizontal input strafes.
            this.moveVector = vertical * this.transform.forward + horizontal * this.transform.right;
        }
        else
        {
            // Any state other than ALIVE still sends a zero vector, so the character stops.
            this.moveVector = Vector3.zero;
        }

        this.characterMovement.MoveByControl(this.moveVector);
    }
    private void CheckInputRotation()
    {
        float aimHorizontal = CrossPlatformInputManager.GetAxis(CharacterControl.aimHorizontalText);
        float aimVertical = CrossPlatformInputManager.GetAxis(CharacterControl.aimVerticalText);

        // While scoped in with a sniper weapon, aim speed is halved; in either case the option
        // speed is floored at 0.1. With speed 2 and full stick that is 2 degrees per frame, or 1
        // when scoped.
        if (this.characterInventory.CurrentWeapon != null 
            && this.characterInventory.CurrentWeapon.IsSniperWeapon 
            && this.cameraModeSelector.CurrentCameraMode == CameraModeType.FPS_DOWN_SIGHT)
        {
            this.horizontalRotationAngle += Mathf.Max(OptionManager.Instance.HorizontalAimSpeed, 0.1f) / 2f * aimHorizontal;
            // Repeat wraps the yaw, so 361 becomes 1.
            this.horizontalRotationAngle = Mathf.Repeat(this.horizontalRotationAngle, 360f);

            // Subtracting means positive vertical input lowers the angle; the clamp keeps pitch
            // between -30 and 55.
            this.verticalRotationAngle -= Mathf.Max(OptionManager.Instance.VerticalAimSpeed, 0.1f) / 2f * aimVertical;
            this.verticalRotationAngle = Mathf.Clamp(this.verticalRotationAngle, -30f, 55f);
        }
        else
        {

            this.horizontalRotationAngle += Mathf.Max(OptionManager.Instance.HorizontalAimSpeed, 0.1f) * aimHorizontal;
            this.horizontalRotationAngle = Mathf.Repeat(this.horizontalRotationAngle, 360f);

            this.verticalRotationAngle -= Mathf.Max(OptionManager.Instance.VerticalAimSpeed, 0.1f) * aimVertical;
            this.verticalRotationAngle = Mathf.Clamp(this.verticalRotationAngle, -30f, 55f);
        }

        if (this.characterState.CurrentState == CharacterStateType.RESPAWNING)
        {
            // While respawning, the yaw is forced to face the world origin, overriding input.
            this.horizontalRotationAngle = Quaternion.LookRotation(Vector3.zero - this.transform.position).eulerAngles.y;
        }

        // Rotation is applied in both respawn states and ALIVE, so a respawning character turns
        // even though it cannot move.
        if (this.characterState.CurrentState == CharacterStateType.RESPAWNING || this.characterState.CurrentState == CharacterStateType.RESPAWNED || this.characterState.CurrentState == CharacterStateType.ALIVE)
        {
            this.characterMovement.RotateByControl(this.horizontalRotationAngle);
        }
    }
    private void CheckInputReloadWeapon()
    {
        if (this.characterState.CurrentState != CharacterStateType.ALIVE)
        {
            return;
        }
        // Reload fires only on the frame the button goes down.
        if (CrossPlatformInputManager.GetButtonDown(CharacterControl.reloadText))
        {
            this.characterInventory.ReloadWeapon(false);
        }
    }
    private void CheckInputJump()
    {
        if (this.characterState.CurrentState != CharacterStateType.ALIVE)
        {
            return;
        }
        if (CrossPlatformInputManager.GetButtonDown(CharacterControl.jumpText))
        {
            this.characterMovement.Jump(Vector3.zero);
        }
    }
    private void CheckInputSkill()
    {
        if (this.characterState.CurrentState != CharacterStateType.ALIVE)
        {
            return;
        }
        if (CrossPlatformInputManager.GetButtonDown(CharacterControl.activeSkill1Text))
        {
            // The skill buttons map to slots 0 and 1, and both can fire in the same frame.
            this.characterInventory.UseActiveSkill(0);
        }
        if (CrossPlatformInputManager.GetButtonDown(CharacterControl.activeSkill2Text))
        {
            this.characterInventory.UseActiveSkill(1);
        }
    }
}
