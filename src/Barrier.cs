/*
 * Exposes the inspector-assigned health component of the character that owns this barrier.
 */
using UnityEngine;

public class Barrier : MonoBehaviour
{
    [SerializeField]
    private CharacterHealth ownerHealth;
    public CharacterHealth OwnerHealth
    {
        get
        {
            return ownerHealth;
        }
    }
}
