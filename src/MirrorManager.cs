/*
 * Holds the registered mirror characters and shows one at a time. Activating tweens the current
 * character's sprite alpha to 1 and its shadow alpha to 0.5. Deactivating fades every character
 * and shadow to 0 and moves to the next index. The next activation therefore shows the next
 * character in registration order. Characters add themselves in their own Start, so activation
 * needs at least one to have registered.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MirrorManager
{
    //
    // Fields
    //
    public List<MirrorCharacter> mirror_characters = new List<MirrorCharacter>();

    private int currentCharacterIndex;

    public bool isActive;

    //
    // Methods
    //
    public void activateMirrorCharacter(bool a_active)
    {

        //ACTIVATE MIRROR
        isActive = a_active;
        if (a_active)
        {
            // The sprite is captured once, but the shadow tween below re-reads
            // mirror_characters[currentCharacterIndex] on every tween step.
            var sprt = mirror_characters[currentCharacterIndex].anim.Sprite;
            DOTween.To(() => sprt.color, x => sprt.color = x, new Color(sprt.color.r, sprt.color.g, sprt.color.b, 1), 0.01f).SetEase(Ease.Linear);
            DOTween.To(() => mirror_characters[currentCharacterIndex].shadow.color, x => mirror_characters[currentCharacterIndex].shadow.color = x, new Color(mirror_characters[currentCharacterIndex].shadow.color.r, mirror_characters[currentCharacterIndex].shadow.color.g, mirror_characters[currentCharacterIndex].shadow.color.b, 0.5f), 0.01f).SetEase(Ease.Linear);
        }
        else
        {
            //DEACTIVATE MIRROR
            foreach (MirrorCharacter character in mirror_characters)
            {
                // Each iteration makes fresh locals, so each tween's lambdas capture that
                // character's own sprite and shadow.
                var sprt = character.anim.Sprite;
                DOTween.To(() => sprt.color, x => sprt.color = x, new Color(sprt.color.r, sprt.color.g, sprt.color.b, 0), 0.01f).SetEase(Ease.Linear);
                var shadow = character.shadow;
                DOTween.To(() => shadow.color, x => shadow.color = x, new Color(shadow.color.r, shadow.color.g, shadow.color.b, 0), 0.01f).SetEase(Ease.Linear);
            }
          
            // The index wraps cyclically; with 3 characters it goes 0, 1, 2, 0.
            currentCharacterIndex++;
            if (currentCharacterIndex == mirror_characters.Count)
            {
                currentCharacterIndex = 0;
            }
        }
    }
}
