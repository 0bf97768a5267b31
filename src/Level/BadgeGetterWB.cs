/*
 * Shows a newly earned badge popping up above the player character. OnStart places the object at
 * the character, loads the player's last badge and waits for the character's next animation step.
 * That step pops the inner badge up, starts a gentle float and then waits for the dialog
 * container's UI animation to finish, which shrinks and fades the badge and destroys the object.
 * Each handler unsubscribes itself so it runs once, and Destructor removes any subscriptions left
 * and kills both sequences.
 */
using CC;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine;

public class BadgeGetterWB : WorldBehavior {
    private const string ACTION_NAME_FADE_AWAY = "fade_away";
    
    public WorldObject badge;
    public WorldObject badgeInner;

    private BadgeDefinition _badgeDefinition;
    private Sequence _floatSequence;
    private Sequence _badgeSequence;

    protected override void OnStart() {
        transform.position = Game.Session.playerAvatar.character.transform.position;
        
        _badgeDefinition = Game.Session.Player.GetLastBadgePlayerData(true).badgeDefinition;

        badgeInner.spriteRenderer.sprite = _badgeDefinition.badgeSprite;
        
        Game.Session.playerAvatar.character.AnimationStepEvent += OnAnimationStep;
    }
    
    private void OnAnimationStep(Character character) {
        // Unsubscribed first, so only the first animation step triggers the pop-up.
        Game.Session.playerAvatar.character.AnimationStepEvent -= OnAnimationStep;
        
        TweenUtils.KillSequence(_badgeSequence, false, true);
        _badgeSequence = DOTween.Sequence().OnComplete(OnBadgeAnimationComplete);
        // Trophies rise to local y 1.0 and other badge types to 1.375, with an OutBack overshoot,
        // while the sprite fades in over the first 0.25 s.
        _badgeSequence.Insert(0, badgeInner.transform.DOLocalMoveY(_badgeDefinition.badgeType == BadgeType.TROPHY ? 1.0f : 1.375f, 0.5f).SetEase(Ease.OutBack));
        _badgeSequence.Insert(0, badgeInner.transform.DOScale(_badgeDefinition.badgeType == BadgeType.TROPHY ? 0.9f : 0.9f, 0.5f).SetEase(Ease.OutBack));
        _badgeSequence.Insert(0, badgeInner.spriteRenderer.DOFade(1, 0.25f).SetEase(Ease.Linear));
        _badgeSequence.Play();

        TweenUtils.KillSequence(_floatSequence, false, true);
        // A yoyo loop bobs the outer badge to local y 0.1 and back, 2 s each way, separately from
        // the inner badge's pop and fade.
        _floatSequence = DOTween.Sequence().SetLoops(-1, LoopType.Yoyo);
        _floatSequence.Insert(0, badge.transform.DOLocalMoveY(0.1f, 2.0f).SetEase(Ease.InOutSine));
        _floatSequence.Play();

        // Subscribed only once the pop has started, so a dialog animation that finishes earlier
        // cannot trigger the fade.
        Game.Session.gameCanvas.dialogContainer.UiAnimationCompleteEvent += OnUiAnimationComplete;
    }

    private void OnBadgeAnimationComplete() {
    }

    private void OnUiAnimationComplete() {
        Game.Session.gameCanvas.dialogContainer.UiAnimationCompleteEvent -= OnUiAnimationComplete;

        TweenUtils.KillSequence(_badgeSequence, false, true);
        _badgeSequence = DOTween.Sequence().OnComplete(OnFadeAnimationComplete);
        _badgeSequence.Insert(0, badgeInner.transform.DOScale(new Vector3(0.25f, 0.25f, 1.0f), 0.375f).SetEase(Ease.InBack));
        // The fade starts halfway through the 0.375 s shrink, so both end together at 0.375 s.
        _badgeSequence.Insert(0.1875f, badgeInner.spriteRenderer.DOFade(0, 0.1875f).SetEase(Ease.Linear));
        _badgeSequence.Play();
    }

    private void OnFadeAnimationComplete() {
        Destroy(gameObject);
    }

    protected override void Destructor() {
        Game.Session.playerAvatar.character.AnimationStepEvent -= OnAnimationStep;
        Game.Session.gameCanvas.dialogContainer.UiAnimationCompleteEvent -= OnUiAnimationComplete;
        TweenUtils.KillSequence(_floatSequence, false, true);
        TweenUtils.KillSequence(_badgeSequence, false, true);
    }
}
