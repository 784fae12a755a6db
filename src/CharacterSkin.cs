/*
 * Picks a character's materials and renderer visibility every frame from its life state,
 * ownership, stealth and a visibility checker. ApplySkin derives skin and part ids from the
 * character id, loads the matching Skin prefab from Resources, keeps only the matching "part_"
 * meshes active and gives them the skin material. GhostMode later swaps those renderers, the
 * weapon renderers and skinRendererList between the skin's normal, ally-ghost and enemy-ghost
 * materials. ShowRenderers and HideRenderers toggle every child renderer except Barrier ones.
 * Cached flags make repeated calls with the same value return early, and GhostMode does nothing
 * until ApplySkin has set currentSkin.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterSkin : MonoBehaviour
{

    /// <summary>
    /// Renderers that take the whole skin material directly, in addition to the "part_" and
    /// "weapon_" renderers found by name under boneBase.
    /// </summary>
    [SerializeField]
    private List<Renderer> skinRendererList = null;

    /// <summary>
    /// Root searched, inactive children included, for "part_" and "weapon_" renderers by both
    /// ApplySkin and GhostMode.
    /// </summary>
    public Transform boneBase = null;
    private Skin currentSkin = null;

    /// <summary>
    /// Built by ApplySkin as "part" plus the id suffix, e.g. "part_005_jumper"; renderers whose
    /// name contains it stay active.
    /// </summary>
    private string currentPartId = "";
    private string currentSkinId = "";
    [SerializeField]
    private Transform shadow = null;

    private CharacterState characterState = null;
    private CharacterMovement characterMovement = null;
	private PhotonView photonView = null;
	private VisibilityChecker visibilityChecker = null;

    /// <summary>
    /// Last ghost flag applied by GhostMode; only a change of this flag makes it reassign
    /// materials.
    /// </summary>
    private bool currentGhostMode = false;

    /// <summary>
    /// Starts false, so a HideRenderers call before any ShowRenderers returns without touching
    /// renderers.
    /// </summary>
    private bool isShowingRenderers = false;

    void Awake()
    {
        characterState = GetComponent<CharacterState>();
        characterMovement = GetComponent<CharacterMovement>();
		photonView = GetComponent<PhotonView>();
		visibilityChecker = GetComponent<VisibilityChecker>();
    }

    /// <summary>
    /// Living characters get their look recomputed each frame; in any other state ghost materials
    /// are cleared and the shadow is hidden, while CharacterState's state handlers call
    /// ShowRenderers and HideRenderers.
    /// </summary>
    void Update()
    {
        if (characterState.CurrentState == CharacterStateType.ALIVE)
        {
            ResetGhostMode();
        }
        else
        {
            GhostMode(false, false);
            shadow.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Character index 0 owned by this client is never hidden and shows the ally ghost material
    /// while in stealth. Every other character is judged by the VisibilityChecker, with branches
    /// tested in order: no checker hides it; stealth inside scan range shows the enemy ghost;
    /// stealth outside scan range hides it; in range, not visible and inside the angle shows the
    /// enemy ghost; anything else shows the normal skin. The ALIVE checks guard renderer toggling
    /// when this is called from outside Update.
    /// </summary>
    public void ResetGhostMode()
    {
		if (photonView.isMine && characterState.characterIndex == 0)
        {
            if (characterMovement.IsInStealth)
            {
                GhostMode(true, true);
                if (characterState.CurrentState == CharacterStateType.ALIVE)
                {
                    ShowRenderers();
                }
                shadow.gameObject.SetActive(true);
            }
            else
            {
                GhostMode(false, true);
                if (characterState.CurrentState == CharacterStateType.ALIVE)
                {
                    ShowRenderers();
                }
                shadow.gameObject.SetActive(true);
            }
        }
        else
        {
			if (visibilityChecker == null)
			{
		        if (characterState.CurrentState == CharacterStateType.ALIVE)
		        {
		            HideRenderers();
		        }
		        shadow.gameObject.SetActive(false);
			}
			else if (visibilityChecker.IsWithinScanRange && characterMovement.IsInStealth)
            {
                GhostMode(true, false);
                if (characterState.CurrentState == CharacterStateType.ALIVE)
                {
                    ShowRenderers();
                }
                shadow.gameObject.SetActive(true);
            }
			else if (!visibilityChecker.IsWithinScanRange && characterMovement.IsInStealth)
            {
                if (characterState.CurrentState == CharacterStateType.ALIVE)
                {
                    HideRenderers();
                }
                shadow.gameObject.SetActive(false);
            }
			else if (visibilityChecker.IsWithinScanRange && !visibilityChecker.IsVisible && !visibilityChecker.IsOutsideOfAngle)
            {
                GhostMode(true, false);
                if (characterState.CurrentState == CharacterStateType.ALIVE)
                {
                    ShowRenderers();
                }
                shadow.gameObject.SetActive(true);
            }
            else
            {
                GhostMode(false, false);
                if (characterState.CurrentState == CharacterStateType.ALIVE)
                {
                    ShowRenderers();
                }
                shadow.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// isAlly picks the ghost variant and matters only when isGhost is true; the early return is
    /// keyed on the ghost flag alone.
    /// </summary>
    private void GhostMode(bool isGhost, bool isAlly)
    {
        if (currentGhostMode == isGhost || currentSkin == null)
        {
            return;    
        }
        currentGhostMode = isGhost;
        foreach (Renderer renderer in boneBase.GetComponentsInChildren<Renderer>(true))
        {
            if (renderer.name.Contains("part_"))
            {
                if (renderer.name.Contains(currentPartId))
                {
                    // Only material slots whose name contains "character" are swapped; other slots
                    // are copied unchanged, and the whole array is assigned back as a new array,
                    // the usual way to change a renderer's material slots.
                    Material[] newMaterials = new Material[renderer.sharedMaterials.Length];
                    for (int i = 0; i < renderer.sharedMaterials.Length; i++)
                    {
                        if (renderer.sharedMaterials[i].name.Contains("character"))
                        {
                            if (!isGhost)
                            {
                                newMaterials[i] = currentSkin.material;
                            }
                            else
                            {
                                if (isAlly)
                                {
                                    newMaterials[i] = currentSkin.ghostAllyMaterial;
                                }
                                else
                                {
                                    newMaterials[i] = currentSkin.ghostEnemyMaterial;
                                }
                            }
                        }
                        else
                        {
                            newMaterials[i] = renderer.sharedMaterials[i];
                        }
                    }
                    renderer.sharedMaterials = newMaterials;
                    renderer.gameObject.SetActive(true);
                }
                else
                {
                    // Parts belonging to other skins are deactivated so only the current part set
                    // shows.
                    renderer.gameObject.SetActive(false);
                }
            }
            else if (renderer.name.Contains("weapon_"))
            {
                // Weapon renderers are switched only here; ApplySkin does not touch them.
                if (!isGhost)
                {
                    renderer.sharedMaterial = currentSkin.material;
                }
                else
                {
                    if (isAlly)
                    {
                        renderer.sharedMaterial = currentSkin.ghostAllyMaterial;
                    }
                    else
                    {
                        renderer.sharedMaterial = currentSkin.ghostEnemyMaterial;
                    }
                }
            }
        }
        foreach (Renderer renderer in skinRendererList)
        {
            if (!isGhost)
            {
                renderer.sharedMaterial = currentSkin.material;
            }
            else
            {
                if (isAlly)
                {
                    renderer.sharedMaterial = currentSkin.ghostAllyMaterial;
                }
                else
                {
                    renderer.sharedMaterial = currentSkin.ghostEnemyMaterial;
                }
            }
        }
    }

    /// <summary>
    /// Substring(9) drops the nine letters of "character", so "character_005_jumper" yields skin id
    /// "skin_005_jumper" and part id "part_005_jumper". The default character returns early,
    /// keeping its materials and not changing currentSkin. An id with no matching resource makes
    /// Resources.Load return null and the GetComponent call throw.
    /// </summary>
    public void ApplySkin(string characterId)
    {
        if (characterId == "character_000_default")
        {
            return;
        }
        currentSkinId = "skin" + characterId.Substring(9);
        currentPartId = "part" + characterId.Substring(9);
        currentSkin = Resources.Load<GameObject>(currentSkinId).GetComponent<Skin>();
        
        foreach (Renderer renderer in boneBase.GetComponentsInChildren<Renderer>(true))
        {
            if (renderer.name.Contains("part_"))
            {
                if (renderer.name.Contains(currentPartId))
                {
                    Material[] newMaterials = new Material[renderer.sharedMaterials.Length];
                    for (int i = 0; i < renderer.sharedMaterials.Length; i++)
                    {
                        if (renderer.sharedMaterials[i].name.Contains("character"))
                        {
                            newMaterials[i] = currentSkin.material;
                        }
                        else
                        {
                            newMaterials[i] = renderer.sharedMaterials[i];
                        }
                    }
                    renderer.sharedMaterials = newMaterials;
                    renderer.gameObject.SetActive(true);
                }
                else
                {
                    renderer.gameObject.SetActive(false);
                }
            }
        }
            
        // Character index 0 on the owning client skins with SkinQuality.Auto; every other
        // character uses Bone1, one bone influence per vertex, which is cheaper to animate.
        foreach (Renderer renderer in skinRendererList)
        {
            renderer.sharedMaterial = currentSkin.material;
            if (renderer is SkinnedMeshRenderer)
            {
                if (photonView.isMine && characterState.characterIndex == 0)
                {
                    (renderer as SkinnedMeshRenderer).quality = SkinQuality.Auto;
                }
                else
                {
                    (renderer as SkinnedMeshRenderer).quality = SkinQuality.Bone1;
                }
            }
        }
    }

    /// <summary>
    /// Enables every renderer under this object, inactive ones included, except those on objects
    /// carrying a Barrier component.
    /// </summary>
    public void ShowRenderers()
    {
        if (isShowingRenderers)
        {
            return;
        }
        isShowingRenderers = true;
        Renderer[] allRenderers = GetComponentsInChildren<Renderer>(true);
        foreach (Renderer renderer in allRenderers)
        {
            if (renderer.GetComponent<Barrier>() == null)
            {
                renderer.enabled = true;
            }
        }
    }

    /// <summary>
    /// Disables the same set of renderers that ShowRenderers enables.
    /// </summary>
    public void HideRenderers()
    {
        if (!isShowingRenderers)
        {
            return;
        }
        isShowingRenderers = false;
        Renderer[] allRenderers = GetComponentsInChildren<Renderer>(true);
        foreach (Renderer renderer in allRenderers)
        {
            if (renderer.GetComponent<Barrier>() == null)
            {
                renderer.enabled = false;
            }
        }
    }
}
