/*
 * Spawns and tracks the collectible beads of one play area. Start scatters the intended numbers of
 * experience, HP and armor beads over the main radius and the sub-zones. It then runs a refill
 * loop chosen by gameplay mode, which also places large beads on fixed spawn points one slot at a
 * time. Small-bead counts rise in AddBeadAroundPosition and slot flags are set in the loops, and
 * both are undone only in RemoveBead, which Bead calls on pickup or expiry.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

using QuickPool;
using System.Linq;

public class BeadZone : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened zone.
    /// </summary>
    public static BeadZone Insatance;

    [SerializeField]
    private float radius = 70f;
    [SerializeField]
    private float subRadius = 16f;
    [SerializeField]
    private List<Transform> subZoneList;
    
    [TitleAttribute("Small Beads")]
    [SerializeField]
    private int intendedCountOfBeadExp = 100;
    [SerializeField]
    private int intendedCountOfBeadHP = 30;
    [SerializeField]
    private int intendedCountOfBeadArmor = 70;
    /// <summary>
    /// Live counts of small beads, raised on each successful spawn and lowered in RemoveBead;
    /// refills aim for the intended counts.
    /// </summary>
    private int currentCountOfBeadExp = 0;
    private int currentCountOfBeadHP = 0;
    private int currentCountOfBeadArmor = 0;
    [SerializeField]
    private Transform beadExpPrefab;
    [SerializeField]
    private Transform beadHPPrefab;
    [SerializeField]
    private Transform beadArmorPrefab;

    [TitleAttribute("Large Beads")]
    [SerializeField]
    private int lastBeadZoneIndex = 0;
    [SerializeField]
    private List<Transform> largeBeadSpawnPoints;
    [SerializeField]
    private List<Transform> largeBeadPrefabs;

    /// <summary>
    /// Ground layer index; a scattered bead spawns only where the downward ray first hits this
    /// layer.
    /// </summary>
    private int layerToUse = 0;

    /// <summary>
    /// One flag per large spawn point, set when a large bead is placed there and cleared in
    /// RemoveBead through the bead's Index.
    /// </summary>
    private List<bool> largeBeadSpawnPointsOccupations = new List<bool>();
    
    private void Awake()
    {
        layerToUse = LayerMask.NameToLayer("Ground");
        Insatance = this;
    }

    public void Start()
    {
        SupplyBeads(beadExpPrefab, intendedCountOfBeadExp);
        SupplyBeads(beadHPPrefab, intendedCountOfBeadHP);
        SupplyBeads(beadArmorPrefab, intendedCountOfBeadArmor);

        // Must be filled before either coroutine starts, since both index it with
        // lastBeadZoneIndex.
        for (int i = 0; i < largeBeadSpawnPoints.Count; ++i)
        {
            largeBeadSpawnPointsOccupations.Add(false);
        }

        if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
        {
            StartCoroutine(AddBeadTeamModeCoroutine());
        }
        else
        {
            StartCoroutine(AddBeadIOModeCoroutine());
        }
    }
    
    IEnumerator AddBeadIOModeCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(25f);

            // Each refill adds at most a quarter of the target: with 100 intended and 60 live
            // experience beads, min(40, 25) adds 25. At or above the target the amount is zero or
            // negative and nothing spawns, and failed raycasts can leave a refill short.
            SupplyBeads(
                beadExpPrefab,
                Mathf.Min(intendedCountOfBeadExp - currentCountOfBeadExp, intendedCountOfBeadExp / 4));

            SupplyBeads(
                beadHPPrefab,
                Mathf.Min(intendedCountOfBeadHP - currentCountOfBeadHP, intendedCountOfBeadHP / 4));

            SupplyBeads(
                beadArmorPrefab,
                Mathf.Min(intendedCountOfBeadArmor - currentCountOfBeadArmor, intendedCountOfBeadArmor / 4));

            // An occupied slot is retried on the next tick without advancing, so one uncollected
            // large bead holds up every later slot.
            if (!largeBeadSpawnPointsOccupations[lastBeadZoneIndex])
            {
                int typeToUse = Random.Range(0, largeBeadPrefabs.Count);
                if (typeToUse == 0)
                {
                    // Falls back to prefab 1 when no released, non-elite character is below the
                    // maximum level, the same filter the debris id list in
                    // AddLargeBeadAroundPosition draws from.
                    if (ServerNetworkManager.Instance.BalanceInfo.CharacterList.Where(n => n.IsReleased
                            && n.RankType != CharacterType.ELITE
                            && ServerNetworkManager.Instance.GetCharacterLevellWithId(n.Id) < ServerNetworkManager.Instance.BalanceInfo.MaxCharacterLevel).Count() == 0)
                    {
                        typeToUse = 1;
                    }
                }

                this.AddLargeBeadAroundPosition(transform.position, largeBeadSpawnPoints[lastBeadZoneIndex], largeBeadPrefabs[typeToUse], lastBeadZoneIndex);
                largeBeadSpawnPointsOccupations[lastBeadZoneIndex] = true;
                lastBeadZoneIndex++;
                if (lastBeadZoneIndex == largeBeadSpawnPoints.Count)
                {
                    lastBeadZoneIndex = 0;
                }
            }
        }
    }

    /// <summary>
    /// Team mode skips small-bead refills and spawns only large beads, prefab 0 at point 0 (prefab
    /// 1 when no character qualifies) and prefab 1 elsewhere.
    /// </summary>
    IEnumerator AddBeadTeamModeCoroutine()
    {
        while (true)
        {
            // Ticks every 15 seconds, against 25 in the other mode.
            yield return new WaitForSeconds(15f);
            
            if (!largeBeadSpawnPointsOccupations[lastBeadZoneIndex])
            {
                int typeToUse = 0;

                // The short-circuit skips the character query for every slot but 0.
                if (this.lastBeadZoneIndex != 0 || ServerNetworkManager.Instance.BalanceInfo.CharacterList.Where(n => n.IsReleased
                        && n.RankType != CharacterType.ELITE
                        && ServerNetworkManager.Instance.GetCharacterLevellWithId(n.Id) < ServerNetworkManager.Instance.BalanceInfo.MaxCharacterLevel).Count() == 0)
                {
                    typeToUse = 1;
                }

                this.AddLargeBeadAroundPosition(transform.position, largeBeadSpawnPoints[lastBeadZoneIndex], largeBeadPrefabs[typeToUse], lastBeadZoneIndex);
                largeBeadSpawnPointsOccupations[lastBeadZoneIndex] = true;
                lastBeadZoneIndex++;
                if (lastBeadZoneIndex == largeBeadSpawnPoints.Count)
                {
                    lastBeadZoneIndex = 0;
                }
            }
        }
    }

    /// <summary>
    /// Drops beads within 3 units of a death point that expire after 15 seconds; while alive they
    /// count toward the live totals and shrink the next refill.
    /// </summary>
    public void AddBeadOnCharacterDeath(Vector3 position, int numberOfBeadExp, int numberOfBeadHP, int numberOfBeadArmor)
    {
        AddBeadAroundPosition(position, 3f, beadExpPrefab, numberOfBeadExp, true);
        AddBeadAroundPosition(position, 3f, beadHPPrefab, numberOfBeadHP, true);
        AddBeadAroundPosition(position, 3f, beadArmorPrefab, numberOfBeadArmor, true);
    }

    private void SupplyBeads(Transform targetPrefab, int numberToCreate, bool destroyAutomatically = false)
    {
        for (int i = 0; i < numberToCreate; ++i)
        {
            // Picks one of ten buckets: with three sub-zones each gets 10% of beads and the main
            // radius 70%, and sub-zones past the tenth are never chosen.
            int zoneToCreate = Random.Range(0, 10);
            if (zoneToCreate < subZoneList.Count)
            {
                AddBeadAroundPosition(subZoneList[zoneToCreate].position, subRadius, targetPrefab, 1, destroyAutomatically);
            }
            else
            {
                AddBeadAroundPosition(this.transform.position, radius, targetPrefab, 1, destroyAutomatically);
            }
        }
    }

    public void AddBeadAroundPosition(Vector3 position, float radiusToUse, Transform targetPrefab, int numberToCreate, bool destroyAutomatically = false)
    {
        // Each bead is a single attempt, so numberToCreate is an upper bound rather than a
        // guaranteed count.
        for (int i = 0; i < numberToCreate; ++i)
        {
            RaycastHit hitInfo;
            // Samples a point in a square of half-width radiusToUse, not a circle, starts 1 unit
            // above it and casts 100 units straight down against all layers.
            if (Physics.Raycast(position + new Vector3(Random.Range(-1f * radiusToUse, radiusToUse), 0, Random.Range(-1f * radiusToUse, radiusToUse)) + Vector3.up * 1f, Vector3.up * -1f, out hitInfo, 100f, -1))
            {
                // A first hit on anything but Ground, such as a prop or a character, drops this
                // attempt.
                if (hitInfo.transform.gameObject.layer == layerToUse)
                {
                    Bead spawned = PoolsManager.Spawn(targetPrefab.gameObject, hitInfo.point, Quaternion.Euler(0, 0,0)).GetComponent<Bead>();

                    // Large types are not counted here; their slots are tracked by occupation
                    // flags instead.
                    if (spawned.BeadType == BeadType.HP)
                    {
                        ++currentCountOfBeadHP;
                    }
                    else if (spawned.BeadType == BeadType.ARMOR)
                    {
                        ++currentCountOfBeadArmor;
                    }
                    else if (spawned.BeadType == BeadType.EXP)
                    {
                        ++currentCountOfBeadExp;
                    }

                    spawned.ParentZone = this;
                  
                    if (destroyAutomatically)
                    {
                        spawned.DieAfter(15f);
                    }
                }
            }
        }
    }

    public void AddLargeBeadAroundPosition(Vector3 position, Transform spawnPosition, Transform targetPrefab, int indexToSet)
    {
        // Places the bead exactly at the spawn point transform, with no ground raycast.
        Bead spawned = PoolsManager.Spawn(targetPrefab.gameObject, spawnPosition.position, Quaternion.Euler(0, 0, 0)).GetComponent<Bead>();
        spawned.ParentZone = this;
        if (spawned.BeadType == BeadType.LARGE_DEBRIS)
        {
            // A debris bead shows a random released, non-elite character still below the maximum
            // level.
            List<string> idList = ServerNetworkManager.Instance.BalanceInfo.CharacterList.Where(n => n.IsReleased
                            && n.RankType != CharacterType.ELITE
                            && ServerNetworkManager.Instance.GetCharacterLevellWithId(n.Id) < ServerNetworkManager.Instance.BalanceInfo.MaxCharacterLevel).Select(n => n.Id).ToList();
            string idToUse = idList[UnityEngine.Random.Range(0, idList.Count)];
            spawned.SetVisualForLargeDebris(idToUse);
        }
        // Stores the slot so RemoveBead can clear the matching occupation flag.
        spawned.Index = indexToSet;
    }

    /// <summary>
    /// Any type other than HP, armor or experience is treated as large, so it must carry a valid
    /// Index.
    /// </summary>
    public void RemoveBead(Bead target)
    {
        if (target.BeadType == BeadType.HP)
        {
            --currentCountOfBeadHP;
        }
        else if (target.BeadType == BeadType.ARMOR)
        {
            --currentCountOfBeadArmor;
        }
        else if (target.BeadType == BeadType.EXP)
        {
            --currentCountOfBeadExp;
        }
        else 
        {
            largeBeadSpawnPointsOccupations[target.Index] = false;
        }

        // Hands the object back to PoolsManager instead of destroying it.
        PoolsManager.Despawn(target.gameObject);
    }
}
