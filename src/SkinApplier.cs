using UnityEngine;

/// <summary>
/// Dresses a character model that is only shown (the lobby's hero, a dropped figure) in a
/// character's skin: the "part_" renderers of that character are shown and the others hidden, and
/// the skin's material replaces the "character" materials.
/// </summary>
public class SkinApplier : MonoBehaviour
{
    private Skin currentSkin = null;

    /// <summary>
    /// "character_005_jumper" loads "skin_005_jumper" and shows "part_005_jumper". High quality
    /// skins with all bones, for the large models of the lobby; otherwise one bone per vertex.
    /// </summary>
    public void ApplySkin(string characterId, bool isHighQuality)
    {
        string skinId = "skin" + characterId.Substring(9);
        GameObject skinPrefab = Resources.Load<GameObject>(skinId);
        Skin skin = skinPrefab != null ? skinPrefab.GetComponent<Skin>() : null;
        if (skin == null)
        {
            Debug.LogWarning("SkinApplier.ApplySkin: no skin " + skinId);
            return;
        }

        currentSkin = skin;
        string partId = "part" + characterId.Substring(9);

        foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
        {
            if (renderer.name.Contains("part_"))
            {
                bool isOwnPart = renderer.name.Contains(partId);
                renderer.gameObject.SetActive(isOwnPart);
                if (!isOwnPart)
                {
                    continue;
                }

                Material[] newMaterials = new Material[renderer.sharedMaterials.Length];
                for (int i = 0; i < renderer.sharedMaterials.Length; i++)
                {
                    Material original = renderer.sharedMaterials[i];
                    newMaterials[i] = original == null || original.name.Contains("character") ? currentSkin.material : original;
                }
                renderer.sharedMaterials = newMaterials;
            }
            else
            {
                renderer.sharedMaterial = currentSkin.material;
            }

            if (renderer is SkinnedMeshRenderer)
            {
                (renderer as SkinnedMeshRenderer).quality = isHighQuality ? SkinQuality.Auto : SkinQuality.Bone1;
            }
        }
    }

    /// <summary>
    /// Draws the character's renderers with another shader, e.g. a locked hero as a silhouette. Each
    /// renderer gets its own material copy, so the skin's shared material is left as it is.
    /// </summary>
    public void ChangeShader(string characterId, Shader shader)
    {
        string partId = "part" + characterId.Substring(9);

        foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
        {
            if (renderer.name.Contains("part_") && !renderer.name.Contains(partId))
            {
                continue;
            }

            Material material = renderer.material;
            if (material != null)
            {
                material.shader = shader;
            }
        }
    }
}
