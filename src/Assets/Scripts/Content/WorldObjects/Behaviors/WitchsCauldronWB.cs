/*
 * Registers a "cook" action that plays a scripted scene of about 15.5 seconds, ending when the
 * last result fade (14.5s plus 1s) finishes. The recipe comes from localStateRecipe's state and
 * sets the ingredient and result sprites and the particle sprites. The fire and lights switch on,
 * then one DOTween sequence drops the ingredients in, ramps the bubble and magic particles, shakes
 * and squashes the pot and pops the result out. Timed callbacks start and swap emitters along the
 * way. CookAnimationComplete puts every object back in its starting pose and clears
 * executingAction.
 */
using DG.Tweening;
using UnityEngine;

public class WitchsCauldronWB : WorldBehavior
{
    private const string ACTION_NAME_COOK = "cook";
    /// <summary>
    /// Ingredients fall from OUT to IN, and the result rises from IN to OUT.
    /// </summary>
    private const float ITEM_Y_POS_OUT = 1.50f;
    private const float ITEM_Y_POS_IN = 0.25f;

    public WorldObject pot;
    public ParticleEmitter2D fireEmitter;
    public ParticleEmitter2D bubbleEmitter;
    public ParticleEmitter2D magicEmitter;
    public ParticleEmitter2D poofEmitter;
    public WorldLightFX lightGlow;
    public WorldLightFX lightSpread;
    public WorldObject[] itemIngredients;
    public WorldObject itemResult;
    public LocalState localStateRecipe;
    public WitchsCauldronWBRecipeInfo[] recipes;
    public MusicEmitter musicEmitterFire;
    public AudioClipVolPit sfxWaterDrop;
    public AudioClipVolPit sfxBoil;

    /// <summary>
    /// Killed before each new cook and on destruction.
    /// </summary>
    private Sequence _cookSequence;

    protected override void OnStart()
    {
        actionList.Add(ACTION_NAME_COOK, CookAnimation);

        // Lights start hidden at alpha 0; CookAnimation restores origAlpha.
        lightGlow.lightOn = false;
        lightSpread.lightOn = false;
        lightGlow.spriteRenderer.color = ColorUtils.ColorAlpha(lightGlow.spriteRenderer.color, 0);
        lightSpread.spriteRenderer.color = ColorUtils.ColorAlpha(lightSpread.spriteRenderer.color, 0);
    }

    public void CookAnimation()
    {
        TweenUtils.KillSequence(_cookSequence);

        // localStateRecipe.state must be a valid index into recipes.
        WitchsCauldronWBRecipeInfo currentRecipe = recipes[localStateRecipe.state];
        Game.Session.Localization.hotString = currentRecipe.resultItem.itemName;
        magicEmitter.sprites = new System.Collections.Generic.List<Sprite>(currentRecipe.emitterSprites);
        poofEmitter.sprites = new System.Collections.Generic.List<Sprite>(currentRecipe.emitterSprites);
        // Slots beyond the recipe's ingredient count get a null sprite, so they still animate but
        // show nothing. With 2 ingredients and 3 slots, slot 2 is blank.
        for (int i = 0; i < itemIngredients.Length; i++)
        {
            if (currentRecipe.ingredients.Length > i)
            {
                itemIngredients[i].spriteRenderer.sprite = currentRecipe.ingredients[i].uiSprite;
            }
            else
            {
                itemIngredients[i].spriteRenderer.sprite = null;
            }
        }
        itemResult.spriteRenderer.sprite = currentRecipe.resultItem.uiSprite;

        fireEmitter.Init(false);
        bubbleEmitter.Init(false);
        Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchLit, false);
        musicEmitterFire.Activate(false);
        lightGlow.lightOn = true;
        lightSpread.lightOn = true;
        lightGlow.spriteRenderer.color = ColorUtils.ColorAlpha(lightGlow.spriteRenderer.color, lightGlow.origAlpha);
        lightSpread.spriteRenderer.color = ColorUtils.ColorAlpha(lightSpread.spriteRenderer.color, lightSpread.origAlpha);

        _cookSequence = DOTween.Sequence();
        _cookSequence.OnComplete(CookAnimationComplete);
        // Ingredient i starts at 1.5 + 0.5i, falls for 1s and fades out at +0.9, just before
        // landing. For i = 2 it starts at 2.5s, fades at 3.4s and lands at 3.5s.
        for (int i = 0; i < itemIngredients.Length; i++)
        {
            _cookSequence.Insert(1.5f + 0.5f * i, itemIngredients[i].spriteRenderer.DOFade(1, 0.25f).SetEase(Ease.Linear));
            _cookSequence.Insert(1.5f + 0.5f * i + 0.9f, itemIngredients[i].spriteRenderer.DOFade(0, 0.1f).SetEase(Ease.Linear));
            _cookSequence.Insert(1.5f + 0.5f * i, itemIngredients[i].transform.DOLocalMoveY(ITEM_Y_POS_IN, 1).SetEase(Ease.InSine));
            _cookSequence.Insert(1.5f + 0.5f * i, itemIngredients[i].transform.DOLocalRotate(new Vector3(0, 0, UnityEngine.Random.Range(-90f, 90f)), 1).SetEase(Ease.InSine));
            if (currentRecipe.ingredients.Length > i)
            {
                // Only real ingredients play the drop sound, at the moment they fade out.
                _cookSequence.InsertCallback(2.4f + 0.5f * i, PlayWaterDropSound);
            }
        }
        // From 5s to 10s both emitters ramp linearly to shorter delays, more force and a wider
        // spread.
        _cookSequence.Insert(5f, DOTween.To(() => bubbleEmitter.particleDelay, x => bubbleEmitter.particleDelay = x, 0.025f, 5).SetEase(Ease.Linear));
        _cookSequence.Insert(5f, DOTween.To(() => bubbleEmitter.force, x => bubbleEmitter.force = x, 0.32f, 5).SetEase(Ease.Linear));
        _cookSequence.Insert(5f, DOTween.To(() => bubbleEmitter.originSpreadArea, x => bubbleEmitter.originSpreadArea = x, new Vector2(0.7f, 0), 5).SetEase(Ease.Linear));
        _cookSequence.Insert(5f, DOTween.To(() => magicEmitter.particleDelay, x => magicEmitter.particleDelay = x, 0.05f, 5).SetEase(Ease.Linear));
        _cookSequence.Insert(5f, DOTween.To(() => magicEmitter.force, x => magicEmitter.force = x, 0.32f, 5).SetEase(Ease.Linear));
        _cookSequence.Insert(5f, DOTween.To(() => magicEmitter.originSpreadArea, x => magicEmitter.originSpreadArea = x, new Vector2(0.7f, 0), 5).SetEase(Ease.Linear));
        // Three shakes of rising strength follow one another over 4–6s, 6–8s and 8–12s.
        _cookSequence.Insert(4f, pot.transform.DOShakePosition(2, 0.005f, 25, 100f, false, false).SetEase(Ease.Linear));
        _cookSequence.Insert(6f, pot.transform.DOShakePosition(2, 0.0125f, 25, 100f, false, false).SetEase(Ease.Linear));
        _cookSequence.Insert(8f, pot.transform.DOShakePosition(4, 0.02f, 25, 100f, false, false).SetEase(Ease.Linear));
        // From 9s to 12s the pot turns red and squashes. At 12s it snaps back to white, stretches,
        // then settles through smaller squashes to scale one by 12.75s.
        _cookSequence.Insert(9f, pot.spriteRenderer.DOColor(new Color(1, 0.5f, 0.5f), 3).SetEase(Ease.OutCubic));
        _cookSequence.Insert(9f, pot.transform.DOScale(new Vector3(1.25f, 0.875f, 1f), 3).SetEase(Ease.OutCubic));
        _cookSequence.Insert(12, pot.spriteRenderer.DOColor(Color.white, 0.15f).SetEase(Ease.Linear));
        _cookSequence.Insert(12f, pot.transform.DOScale(new Vector3(0.75f, 1.5f, 1f), 0.25f).SetEase(Ease.OutCubic));
        _cookSequence.Insert(12.25f, pot.transform.DOScale(new Vector3(1.25f, 0.875f, 1f), 0.2f).SetEase(Ease.InOutSine));
        _cookSequence.Insert(12.45f, pot.transform.DOScale(new Vector3(0.9375f, 1.125f, 1f), 0.15f).SetEase(Ease.InOutSine));
        _cookSequence.Insert(12.6f, pot.transform.DOScale(new Vector3(1.0625f, 0.96875f, 1f), 0.1f).SetEase(Ease.InOutSine));
        _cookSequence.Insert(12.7f, pot.transform.DOScale(Vector3.one, 0.05f).SetEase(Ease.InSine));
        // The result appears at 12s with the pop, rises to OUT by 13s and fades from 14s.
        _cookSequence.Insert(12, itemResult.spriteRenderer.DOFade(1, 0.1f).SetEase(Ease.Linear));
        _cookSequence.Insert(12, itemResult.transform.DOLocalMoveY(ITEM_Y_POS_OUT, 1).SetEase(Ease.OutSine));
        _cookSequence.Insert(14, itemResult.spriteRenderer.DOFade(0, 0.5f).SetEase(Ease.Linear));
        _cookSequence.Insert(14.5f, itemResult.spriteRenderer.DOFade(0, 1f).SetEase(Ease.Linear));
        // Magic particles start at 5s, together with their ramps. The poof starts at 11.9s, just
        // ahead of the pop at 12s.
        _cookSequence.InsertCallback(.75f, PlayBoilSound);
        _cookSequence.InsertCallback(5f, InitMagicEmitter);
        _cookSequence.InsertCallback(11.9f, InitPoofEmitter);
        _cookSequence.Play();
    }

    private void InitMagicEmitter()
    {
        magicEmitter.Init(false);
    }

    private void InitPoofEmitter()
    {
        // Puts both emitters back to calmer settings after the 5–10s ramps. Bubbles continue at
        // this rate until CookAnimationComplete, while magic stops here.
        bubbleEmitter.particleDelay = 0.1f;
        bubbleEmitter.force = 0.25f;
        bubbleEmitter.originSpreadArea = new Vector2(0.5f, 0);
        magicEmitter.particleDelay = 0.1f;
        magicEmitter.force = 0.25f;
        magicEmitter.originSpreadArea = new Vector2(0.5f, 0);
        magicEmitter.Stop();
        poofEmitter.Init(false);
    }

    private void CookAnimationComplete()
    {
        // Runs as the sequence's own OnComplete, so the reference is released before the reset.
        TweenUtils.KillSequence(_cookSequence);
        // Returns each slot to its start: blank, hidden, raised to OUT and unrotated, ready for
        // the next cook.
        for (int i = 0; i < itemIngredients.Length; i++)
        {
            itemIngredients[i].spriteRenderer.sprite = null;
            itemIngredients[i].spriteRenderer.color = ColorUtils.ColorAlpha(itemIngredients[i].spriteRenderer.color, 0);
            itemIngredients[i].transform.localPosition = new Vector3(0, ITEM_Y_POS_OUT, 0);
            itemIngredients[i].transform.localEulerAngles = Vector3.zero;
        }
        itemResult.spriteRenderer.sprite = null;
        itemResult.spriteRenderer.color = ColorUtils.ColorAlpha(itemResult.spriteRenderer.color, 0);
        itemResult.transform.localPosition = new Vector3(0, ITEM_Y_POS_IN, 0);

        fireEmitter.Stop();
        bubbleEmitter.Stop();
        poofEmitter.Stop();
        Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchExtinguished, false);
        musicEmitterFire.Deactivate();
        lightGlow.lightOn = false;
        lightSpread.lightOn = false;
        lightGlow.spriteRenderer.color = ColorUtils.ColorAlpha(lightGlow.spriteRenderer.color, 0);
        lightSpread.spriteRenderer.color = ColorUtils.ColorAlpha(lightSpread.spriteRenderer.color, 0);

        // Ends the cook action.
        executingAction = false;
    }

    protected void PlayWaterDropSound()
    {
        Game.Session.Audio.Play(AudioCategory.SOUND, sfxWaterDrop, false);
    }

    protected void PlayBoilSound()
    {
        Game.Session.Audio.Play(AudioCategory.SOUND, sfxBoil, false);
    }

    protected override void Destructor()
    {
        // Stops the cook sequence together with the object.
        TweenUtils.KillSequence(_cookSequence);
    }
}
