/*
 * Positions and switches the minimap blip for one tracked character, relative to the object
 * followed by CameraTargetTrack. Each LateUpdate waits until Photon is connected and the local
 * player's TagObject exists, then caches the local CharacterTeam. After that, CheckPosition
 * projects the target into blip coordinates and sets isVisible. CheckBlipIcon then uses isVisible,
 * team and the target's CurrentState to switch on at most one of the four blip RectTransforms.
 * CheckPosition must run first because CheckBlipIcon reads the isVisible it sets.
 * TargetCharacterState and TargetCharacterTeam are assigned from outside, and while the state is
 * null the blip stays hidden.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class BlipHUDItem : MonoBehaviour
{
    /// <summary>
    /// World-space radius around the camera target inside which the blip is shown; it also sets the
    /// map scale together with uiElementSize.
    /// </summary>
    [SerializeField]
    [ReadOnly] private float visibleDistance = 25f;
    /// <summary>
    /// UI offset, in local units, that a target exactly at visibleDistance would reach.
    /// </summary>
    [ReadOnly]
    [SerializeField]
    private float uiElementSize = 360f;
    
    private CharacterState targetCharacterState = null;
    private CharacterTeam targetCharacterTeam= null;
    private CharacterTeam local0thCharacterTeam = null;
    private CharacterStateType characterStateType = CharacterStateType.NONE;
    private bool isInSameTeamOfLocal0thCharacter = false;
    private bool isVisible = false;

    [SerializeField]
    RectTransform enemyBlip;
    [SerializeField]
    RectTransform deadEnemyBlip;
    [SerializeField]
    RectTransform allyBlip;
    [SerializeField]
    RectTransform deadAllyBlip;
    
    private CameraTargetTrack cameraTargetTrack;

    public CharacterState TargetCharacterState
    {
        get { return targetCharacterState; }
        set { targetCharacterState = value; }
    }
    
    public CharacterTeam TargetCharacterTeam
    {
        get { return targetCharacterTeam; }
        set { targetCharacterTeam = value; }
    }

    public float VisibleDistance
    {
        get{ return visibleDistance; }
        set{ visibleDistance = value; }
    }

    public float UIElementSize
    {
        get{ return uiElementSize; }
        set{ uiElementSize = value; }
    }

    private void Awake()
    {
        // Cached once here; CheckPosition dereferences it every frame, so an instance must exist
        // by the time the blip updates.
        cameraTargetTrack = CameraTargetTrack.Instance;
    }

    private void LateUpdate()
    {
        if (!PhotonNetwork.connected)
        {
            return;
        }

        if (PhotonNetwork.player == null)
        {
            return;
        }

        if (PhotonNetwork.player.TagObject == null)
        {
            return;
        }

        // Retried every frame while null, because the TagObject character may not exist yet; once
        // found, it is never looked up again.
        if (local0thCharacterTeam == null)
        {
            // map minimap 설정보다 캐릭터 생성이 늦으면 발생하는 문제.
            local0thCharacterTeam = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterTeam>();
        }
        
        //Check if close of far enough, maybe object died
        CheckPosition();
        //Update Blip according to states
        CheckBlipIcon();
    }

    private void CheckBlipIcon()
    {
        // In team deathmatch, allies are matched by Team value, and NONE on either side counts as
        // not the same team. In other modes only reference equality counts, which is true only for
        // the local character's own component.
        if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
        {
            if (targetCharacterTeam != null && targetCharacterTeam.Team != CharacterTeamType.NONE &&
                local0thCharacterTeam != null && local0thCharacterTeam.Team != CharacterTeamType.NONE)
            {
                if (local0thCharacterTeam.Team == targetCharacterTeam.Team)
                {
                    isInSameTeamOfLocal0thCharacter = true;
                }
                else
                {
                    isInSameTeamOfLocal0thCharacter = false;
                }
            }
            else
            {
                isInSameTeamOfLocal0thCharacter = false;
            }
        }
        else //!TEAM_DEATHMATCH
        {
            if (targetCharacterTeam == local0thCharacterTeam)
            {
                isInSameTeamOfLocal0thCharacter = true;
            }
            else
            {
                isInSameTeamOfLocal0thCharacter = false;
            }
        }

        // A missing state becomes NONE, which the branches below draw the same way as ALIVE.
        if (targetCharacterState == null)
        {
            characterStateType = CharacterStateType.NONE;
        }
        else
        {
            characterStateType = targetCharacterState.CurrentState;
        }
        
        
        if (!isVisible)
        {
            enemyBlip.gameObject.SetActive(false);
            deadEnemyBlip.gameObject.SetActive(false);
            allyBlip.gameObject.SetActive(false);
            deadAllyBlip.gameObject.SetActive(false);
            return;
        }

        //For 0th character
        if (local0thCharacterTeam == targetCharacterTeam)
        {
            enemyBlip.gameObject.SetActive(false);
            deadEnemyBlip.gameObject.SetActive(false);
            allyBlip.gameObject.SetActive(false);
            deadAllyBlip.gameObject.SetActive(false);
            return;
        }
        
        //Local 0th character
        if (isInSameTeamOfLocal0thCharacter)
        {
            if (characterStateType == CharacterStateType.ALIVE)
            {
                allyBlip.gameObject.SetActive(true);
                deadAllyBlip.gameObject.SetActive(false);
            }
            else if (characterStateType == CharacterStateType.DYING || characterStateType == CharacterStateType.DEAD)
            {
                allyBlip.gameObject.SetActive(false);
                deadAllyBlip.gameObject.SetActive(true);
            }
            else
            {
                allyBlip.gameObject.SetActive(true);
                deadAllyBlip.gameObject.SetActive(false);
            }
            enemyBlip.gameObject.SetActive(false);
            deadEnemyBlip.gameObject.SetActive(false);
        }
        else
        {
            if (characterStateType == CharacterStateType.ALIVE)
            {
                enemyBlip.gameObject.SetActive(true);
                deadEnemyBlip.gameObject.SetActive(false);
            }
            else if (characterStateType == CharacterStateType.DYING || characterStateType == CharacterStateType.DEAD)
            {
                enemyBlip.gameObject.SetActive(false);
                deadEnemyBlip.gameObject.SetActive(true);
            }
            else
            {
                enemyBlip.gameObject.SetActive(true);
                deadEnemyBlip.gameObject.SetActive(false);
            }
            allyBlip.gameObject.SetActive(false);
            deadAllyBlip.gameObject.SetActive(false);
        }
        
    }

    void CheckPosition()
    {
        if (targetCharacterState != null)
        {
            // The strict less-than hides a target at exactly the range. With visibleDistance 0
            // nothing passes, so the division below is never reached.
            if (Vector3.Distance(targetCharacterState.transform.position, cameraTargetTrack.transform.position) < visibleDistance)
            {
                //Calculate blip position on the fly
                Vector3 pos = cameraTargetTrack.transform.InverseTransformPoint(targetCharacterState.transform.position);
                // Local x and z map to UI x and y, scaled by uiElementSize / visibleDistance. With
                // the defaults that is 360 / 25 = 14.4, so a target 10 units straight ahead lands
                // at y = 144.
                transform.localPosition = new Vector3(
                    pos.x * (uiElementSize / visibleDistance), 
                    pos.z * (uiElementSize / visibleDistance), 0);
                isVisible = true;
            }
            else
            {
                isVisible = false;
            }
            
        }
        else
        {
            isVisible = false;
        }
    }
}
