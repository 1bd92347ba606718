/*
 * Plays MoveUp on targets up to the center index and MoveDown on those after it; with an odd count
 * the center element stays still. For example, with five targets, 0 and 1 move up, 2 stays, and 3
 * and 4 move down. With four targets, 0 and 1 move up and 2 and 3 move down.
 */
using UnityEngine;

public class GUISubmenuElementAnimationController : GUIGenericElementAnimationController
{
    public void MoveElements()
    {
        if (animationTargets.Length <= 1)
        {
            return;
        }
        bool oddAmount = animationTargets.Length % 2 == 0;
        int centerElement = Mathf.CeilToInt((float)animationTargets.Length / 2);
        centerElement--;

        for (int i = 0; i < animationTargets.Length; i++)
        {
            if (!oddAmount && i == centerElement)
            {
                continue;
            }
            animationTargets[i].Animator.Play(i <= centerElement ? "MoveUp" : "MoveDown");
        }
    }
}
