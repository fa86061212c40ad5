/*
 * DOTween-based SpriteRenderer extensions that animate color, alpha and position; each builds a
 * self-killing sequence and returns at once while the animation plays on.
 */
using DG.Tweening;
using UnityEngine;

public static class SpriteHelpers
{
    public static void Highlight(this SpriteRenderer sprite, float time = 0.4f, float phase = 0.5f)
    {
        Sequence mySequence = DOTween.Sequence().SetAutoKill();
        // Both steps last time*phase, so the defaults give 0.2 s up to full white, then 0.2 s down
        // to half grey; the whole flash takes 2*time*phase.
        mySequence.Append(DOTween.To(() => sprite.color, x => sprite.color = x, new Color(1, 1, 1, 1), time*phase))
            .Append(DOTween.To(() => sprite.color, x => sprite.color = x, new Color(0.5f, 0.5f, 0.5f, 1), time*phase));
    }

    public static void HighlightToZero(this SpriteRenderer sprite, float time = 0.4f)
    {
        Sequence mySequence = DOTween.Sequence().SetAutoKill();
        mySequence.Append(DOTween.To(() => sprite.color, x => sprite.color = x, new Color(1, 1, 1, 0), time)
            .OnComplete(() => Object.Destroy(sprite.gameObject)));
    }


    public static void Appear(this SpriteRenderer sprite, float time =0.3f)
    {
        Sequence mySequence = DOTween.Sequence().SetAutoKill();
        // Alpha is snapped to 0 first so the fade always starts from invisible, and the color
        // turns white, dropping any tint; Disappear mirrors this from opaque.
        sprite.color = new Color(1, 1, 1, 0);
        mySequence.Append(DOTween.To(() => sprite.color, x => sprite.color = x, new Color(1, 1, 1, 1), time));
    }
    public static void Disappear(this SpriteRenderer sprite, float time = 0.3f)
    {
        Sequence mySequence =  DOTween.Sequence().SetAutoKill();
        sprite.color = new Color(1, 1, 1, 1);
        mySequence.Append(DOTween.To(() => sprite.color, x => sprite.color = x, new Color(1, 1, 1, 0), time));
    }

    public static void HiglightAndMove(this SpriteRenderer sprite, Vector3 pos)
    {
        Sequence mySequence = DOTween.Sequence().SetAutoKill();

        mySequence.Append(DOTween.To(() => sprite.color, x => sprite.color = x, new Color(1 ,1 ,1, 1), 0.1f))
            .Join(sprite.transform.DOMove(pos, 0.1f).SetEase(Ease.Linear));

    }
}
