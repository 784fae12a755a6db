/*
 * A networked trap. It reads its owner's character index and its damage from instantiation data,
 * then tracks that owner's state and team. When a character stays inside its trigger and is in
 * line of sight, it checks that the character is not on the owner's team, not the owner and not
 * trapped, then arms once. It swaps the cat model, plays a sound, applies a slow and a bleed on
 * the victim's client, and flies the cat to the victim's head before being destroyed by its owning
 * client.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

public class CatBox : Photon.PunBehaviour
{
    /// <summary>
    /// Set only by Die. Once true, Update stops and later Die calls return early.
    /// </summary>
    private bool isDestroying;
    private int interactingLayer;
    protected int layerMaskForReachabilityCheck;
    /// <summary>
    /// Latches after the first valid victim, so every later OnTriggerStay call returns immediately.
    /// </summary>
    private bool isTouched;
    [SerializeField]
    private int damage;
    [SerializeField]
    private Transform catTransform;

    [SerializeField]
    private MeshRenderer cat1Renderer;

    [SerializeField]
    private MeshRenderer cat2Renderer;

    [SerializeField]
    private Transform boxTransform;

    [SerializeField]
    private AudioSource audioSource;
    
    private PhotonPlayer ownerPlayer;
    private int ownerCharacterIndex;
    [SerializeField, ReadOnly]
    private CharacterState ownerState;
    [SerializeField, ReadOnly]
    private CharacterTeam ownerTeam;
    protected string interactingLayerName = "Character";
    
    public bool IsDestroying
    {
        get
        {
            return this.isDestroying;
        }
    }

    public PhotonPlayer OwnerPlayer
    {
        get { return ownerPlayer; }
    }

    public int OwnerCharacterIndex
    {
        get { return ownerCharacterIndex; }
    }

    public CharacterState OwnerState
    {
        get { return ownerState; }
    }

    public CharacterTeam OwnerTeam
    {
        get { return ownerTeam; }
    }

    void Awake()
    {
        interactingLayer = LayerMask.NameToLayer(this.interactingLayerName);
        // Shifts bind before the bitwise ORs, so the three layer bits are combined first and then
        // inverted. The reachability ray therefore ignores Loot, Hitbox and Ignore Raycast.
        this.layerMaskForReachabilityCheck = ~(1 << LayerMask.NameToLayer("Loot") | 1 << LayerMask.NameToLayer("Hitbox") | 1 << LayerMask.NameToLayer("Ignore Raycast"));
        cat1Renderer.enabled = true;
        // cat1 is the idle look until a hit swaps to cat2.
        cat2Renderer.enabled = false;
    }

    void Update()
    {
        // PhotonView.isMine 체크
        if (!this.photonView.isMine) {
            return;
        }

        // 스킬파괴 실행 중인지 체크
        if (this.isDestroying) {
            return;
        }

        // 죽었는지 체크
        if (this.ownerState.CurrentState != CharacterStateType.ALIVE) {
            // Only the owning client reaches this, and Die removes the box on all clients.
            this.Die();
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (isTouched)
        {
            return;
        }

        if (other.gameObject.layer != this.interactingLayer)
        {
            return;
        }

        if (other.gameObject == null)
        {
            return;
        }

        // The ray goes from 0.25 above the box toward 1 unit above the character's pivot. It must
        // hit the character's own transform, so anything in between blocks the trap.
        if (!CheckReachable(transform.position, Vector3.up * 0.25f, other.transform, Vector3.up))
        {
            return;
        }

        CharacterState targetState = other.transform.GetComponent<CharacterState>();
        CharacterHealth health = other.transform.GetComponent<CharacterHealth>();
        CharacterTeam team = other.transform.GetComponent<CharacterTeam>();
        CharacterMovement movement = other.transform.GetComponent<CharacterMovement>();
        PhotonView view = other.transform.GetComponent<PhotonView>();

        if (targetState == null)
        {
            return;
        }

        // A NONE team skips the team check, so any other character can be hit.
        if (ownerTeam.Team != CharacterTeamType.NONE && ownerTeam.Team == team.Team)
        {
            return;
        }

        // Matching both the player and the character index identifies the character that placed
        // the box.
        if (view.owner == this.ownerPlayer && targetState.characterIndex == this.ownerCharacterIndex)
        {
            return;
        }

        // Returning here leaves isTouched false, so the box stays armed for another character.
        if (movement.IsTrapped)
        {
            return;
        }

        cat1Renderer.enabled = false;
        cat2Renderer.enabled = true;
        isTouched = true;

        audioSource.Play();

        // Damage is applied only on the client that owns the victim's view. Every client still
        // shows the swap and plays the sound.
        if (view.isMine)
        {
            // A zero-damage 3-second movement slow. The next call is a 3-second bleed that carries
            // damage.
            health.ReceiveAttack(ownerPlayer, ownerCharacterIndex, 0, 0, 0f, 0, Vector3.zero, Vector3.zero, CCType.CC_MOVEMENT_SLOW, 3.0f, AttackMethod.SKILL_CAT);
            health.ReceiveAttack(ownerPlayer, ownerCharacterIndex, 0, damage, 0f, 0, Vector3.zero, Vector3.zero, CCType.CC_DOT_BLEED, 3.0f, AttackMethod.SKILL_CAT);
        }

        StartCoroutine(MoveAndDieCoroutine(targetState, 3f));
    }

    public void CheckCount(int characterIndex, int allowedCount)
    {
        List<CatBox> catBoxes = new List<CatBox>();

        // Copies the target set to an array so the scan runs over a fixed snapshot.
        GameObject[] gameObjects = new List<GameObject>(PhotonNetwork.SendMonoMessageTargets).ToArray();

        foreach (GameObject gameObject in gameObjects)
        {
            if (gameObject.gameObject == null)
                continue;
            if (gameObject.GetComponent<CatBox>() == null)
                continue;

            catBoxes.Add(gameObject.GetComponent<CatBox>());
        }

        int count = 0;
        // Boxes with the same owner player and index are counted from the highest view ID down,
        // skipping this one. With allowedCount 2, the first match gets count 1 and survives, and
        // the second and later get 2 or more and are destroyed.
        foreach (CatBox catBox in catBoxes.OrderByDescending(n => n.photonView.viewID))
        {
            if (catBox == this)
                continue;
            if (catBox.OwnerPlayer != this.ownerPlayer)
                continue;
            if (catBox.OwnerCharacterIndex != this.ownerCharacterIndex)
                continue;

            count++;
            if (count >= allowedCount)
            {
                catBox.Die();
            }
        }
    }

    private IEnumerator MoveAndDieCoroutine(CharacterState target, float after)
    {
        float passed = 0f;
        while (passed < after)
        {
            passed += Time.deltaTime;

            if ((catTransform == null) || (target == null))
            {
                break;
            }

            if (target.CurrentState != CharacterStateType.ALIVE)
            {
                break;
            }

            // The lerp factor is the square root of the elapsed fraction. At 0.75 s of 3 s it is
            // 0.5, and it reaches 1 at the end, so the cat settles 1.85 above the target's pivot.
            catTransform.position = Vector3.Lerp(
                catTransform.position,
                target.transform.position + new Vector3(0f, 1.85f, 0f),
                Mathf.Pow(passed / after, 0.5f)
            );
            catTransform.transform.LookAt(
                target.transform.position + new Vector3(0f, 1.85f, 0f),
                Vector3.up
            );
            // Unity treats a plain value as waiting one frame.
            yield return -1;
        }

        // Reached on timeout or early when the target dies or either transform is gone. Only the
        // owner removes the box.
        if (photonView.isMine)
        {
            Die();
        }
    }

    public void Die()
    {
        if (isDestroying)
        {
            return;
        }

        isDestroying = true;
        PhotonNetwork.Destroy(gameObject);
    }

    public override void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        ownerPlayer = this.photonView.owner;

        // The spawner must pass an int index at slot 0 and an int damage at slot 1.
        ownerCharacterIndex = (int)this.photonView.instantiationData[0];
        ownerState = CharacterState.GetCharacterWithPlayerAndCharacterIndex(ownerPlayer, ownerCharacterIndex);
        ownerTeam = ownerState.GetComponent<CharacterTeam>();

        this.damage = (int)this.photonView.instantiationData[1];
    }
    
    public bool CheckReachable(Vector3 fromPosition, Vector3 fromOffset, Transform toTransform, Vector3 toOffset)
    {
        RaycastHit raycastHit;
        Vector3 normalized = (toTransform.position + toOffset - (fromPosition + fromOffset)).normalized;
        // The hit result is ignored. On a miss raycastHit.transform stays null, so the comparison
        // returns false.
        Physics.Raycast(fromPosition + fromOffset + normalized * 0.01f, normalized, out raycastHit, 100f, this.layerMaskForReachabilityCheck);
        
        if (raycastHit.transform == toTransform)
        {
            return true;
        }

        return false;
    }
}
