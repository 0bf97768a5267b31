/*
 * Fades a sprite to 25% alpha while the player stands behind it and back to full alpha otherwise.
 * Update tests the player's position against this object's sprite or, if byChild is set, a child's
 * sprite. It starts a 0.25 s alpha tween only when the result changes.
 */
using UnityEngine;
using UnityEngine.Assertions;
using DG.Tweening;

public class ObscurantWB : WorldBehavior
{
    public WorldObject byChild;

    private bool _unobscureable;
    private bool _unobscured;
    private Tweener _obscureTweener;

    /// <summary>
    /// Setting this false makes every later check come out false, so the sprite returns to opaque;
    /// OnStart turns it on.
    /// </summary>
    public bool unobscureable
    {
        get
        {
            return _unobscureable;
        }
        set
        {
            _unobscureable = value;
        }
    }

    protected override void OnStart ()
    {
        _unobscureable = true;
    }

    private void Update()
    {
        bool unobscureable = false;

        if (_unobscureable)
        {
            // Behind means the player's y is above the object's; for example, with a sprite 2
            // units wide and 3 tall, the player must be within 0.8 horizontally and less than 5.25
            // above.
            if (transform.position.y < Game.Session.playerAvatar.transform.position.y)
            {
                if (byChild == null)
                {
                    if (Mathf.Abs(transform.position.x - Game.Session.playerAvatar.transform.position.x) < (worldObject.spriteRenderer.bounds.size.x * 0.4f))
                    {
                        if ((Game.Session.playerAvatar.transform.position.y - transform.position.y) < (worldObject.spriteRenderer.bounds.size.y * 1.75f))
                        {
                            unobscureable = true;
                        }
                    }
                }

                if (byChild != null)
                {
                    if (Mathf.Abs((transform.position.x + byChild.transform.localPosition.x) - Game.Session.playerAvatar.transform.position.x) < (byChild.spriteRenderer.bounds.size.x * 0.4f))
                    {
                        // The child's local y is added along with an extra 10% of itself, and the
                        // player must be within 90% of the child's height of that point.
                        if (Mathf.Abs((transform.position.y + byChild.transform.localPosition.y + byChild.transform.localPosition.y * 0.1f) - Game.Session.playerAvatar.transform.position.y) < (byChild.spriteRenderer.bounds.size.y * 0.9f))
                        {
                            unobscureable = true;
                        }
                    }
                }
            }
        }

        if (_unobscured != unobscureable)
        {
            _unobscured = unobscureable;

            TweenUtils.KillTweener(_obscureTweener, false);
            _obscureTweener = DOTween.To(
                () => worldObject.spriteRenderer.color,
                x => worldObject.spriteRenderer.color = x,
                ColorUtils.ColorAlpha(worldObject.spriteRenderer.color, _unobscured ? 0.25f : 1f),
                0.25f
            )
            .SetEase(Ease.Linear);
        }
    }

    protected override void Destructor ()
    {
        TweenUtils.KillTweener(_obscureTweener, false);
    }
}
