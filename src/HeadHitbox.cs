using UnityEngine;

/// <summary>
/// Marks the head collider of a character; a ray that hits it hits the character that owns it.
/// </summary>
public class HeadHitbox : MonoBehaviour
{
    private Transform ownerTransform;

    public Transform OwnerTransform
    {
        get
        {
            if (ownerTransform == null)
            {
                CharacterState owner = GetComponentInParent<CharacterState>();
                ownerTransform = owner != null ? owner.transform : transform.root;
            }
            return ownerTransform;
        }
    }
}
