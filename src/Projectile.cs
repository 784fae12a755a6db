/*
 * Base for pooled projectiles. Each frame UpdateTime advances lifePassed and calls UpdateVisual
 * until life seconds pass; then Die fires DieEvent once with the final position and returns the
 * object to the pool. Subclasses override movement, lifetime and death, and OnSpawn resets the
 * timer and trails for reuse.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public Action<Vector3> DieEvent;
    public float projectileSize = 1f;

    [SerializeField]
    protected float speed = 10f;
    public bool showHitEffect = true;

    [ReadOnly] public Transform Origin;

    /// <summary>
    /// Set by the spawner; left at 0, the projectile dies on its first update.
    /// </summary>
    [NonSerialized]
    public float life;
    protected float lifePassed;

    // 전송용.
    [NonSerialized]
    public Transform hitTransform;

    [NonSerialized]
    public Vector3 hitPosition;

    [NonSerialized]
    public Vector3 normalOfHit;

    [NonSerialized]
    public Vector3 intendedStopPosition;

    // 전송용. 캐릭터한테 쐈는지, 아니면 맵에서 기물한테 쐈는지 확인용.
    [NonSerialized]
    public int LayerOfHit;

    protected int layerOfCharacter;
    protected int layerOfHitbox;
    protected int layerMaskIgnoringBarrier;
    protected int layerMaskNormal;

    [SerializeField]
    protected Transform HitEffectPrefabOnDefault;

    [SerializeField]
    protected Transform HitEffectPrefabOnCharacter;

    public float Speed => speed;

    private CharacterInventory firingCharacter;
    public CharacterInventory FiringCharacter { get => firingCharacter; set => firingCharacter = value; }

    void Awake()
    {
        this.layerOfCharacter = LayerMask.NameToLayer("Character");
        this.layerOfHitbox = LayerMask.NameToLayer("Hitbox");
        // Each mask has every bit set except the named layers. This one also skips Barrier, while
        // the normal mask skips only Loot and Ignore Raycast.
        this.layerMaskIgnoringBarrier = ~(1 << LayerMask.NameToLayer("Barrier") | 1 << LayerMask.NameToLayer("Loot") | 1 << LayerMask.NameToLayer("Ignore Raycast"));
        this.layerMaskNormal = ~(1 << LayerMask.NameToLayer("Loot") | 1 << LayerMask.NameToLayer("Ignore Raycast"));
    }

    void Update()
    {
        UpdateTime();
    }

    protected virtual void Die()
    {
        if (this.DieEvent != null)
        {
            this.DieEvent(transform.position);
        }

        // Clearing the handler keeps a later Die from firing listeners twice.
        this.DieEvent = null;

        QuickPool.PoolsManager.Despawn(gameObject);
    }

    protected virtual void UpdateTime()
    {
        if (lifePassed < life)
        {
            UpdateVisual();
            lifePassed += Time.deltaTime;
        }
        else
        {
            Die();
        }
    }

    protected virtual void UpdateVisual()
    {
    }

    protected virtual void OnSpawn()
    {
        this.lifePassed = 0;

        // Trails are cleared so a reused projectile does not draw a streak from its previous
        // position.
        TrailRenderer[] trailList = GetComponentsInChildren<TrailRenderer>();

        foreach (TrailRenderer trail in trailList)
        {
            trail.Clear();
        }
    }
}
