using UnityEngine;

/// <summary>
/// Sits on a "skin_" prefab and holds a character's materials: its own look and the ghost looks
/// shown to allies and enemies.
/// </summary>
public class Skin : MonoBehaviour
{
    public Material material;
    public Material ghostAllyMaterial;
    public Material ghostEnemyMaterial;
}
