/*
 * Receives an animation event and passes it on to the skill selection view's
 * FinishShowingAnimation.
 */
using UnityEngine;

public class UIAnimationEventReceiver : MonoBehaviour
{
    [SerializeField] UIViewSkillSelection uIiiewSkillSelection;

    public void FinishCardShowingAnimation()
    {
        uIiiewSkillSelection.FinishShowingAnimation();
    }
}
