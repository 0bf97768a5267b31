/*
 * Drives a floor tile with three visual states kept in playerData.secondaryState. OnStart seeds
 * the state on first load and draws it without emitters. Swap advances the state at once but
 * defers the redraw, and Update performs it after the given delay, reinitialising both emitters
 * and playing the pop sound shifted by the given pitch offset.
 */
using UnityEngine;

public class FloorSwapperWB : WorldBehavior {
    public WorldObject lightInner;
    public WorldObject lightOuter;
    public WorldObject glow;
    public ParticleEmitter2D ringEmitter;
    public ParticleEmitter2D sparkEmitter;
    public int initialState;
    public AudioClipVolPit sfxPop;

    private bool _needsRefresh;
    private float _swapTimestamp;
    private float _refreshDelay;
    private float _pitchOffset;

    //
    // WORLD BEHAVIOR METHODS
    //
    protected override void OnStart() {
        // State 0 marks a tile never set up; moving it to 1 applies initialState only once, so
        // later loads keep the swapped state.
        if (worldObject.playerData.state == 0) {
            worldObject.playerData.UpdateState(1, transform.position);
            worldObject.playerData.secondaryState = initialState;
        }

        Refresh(false);
    }

    //
    // PRIVATE METHODS
    //
    private void Update() {
        // A delay of 0 redraws on the next Update, since the comparison uses >=.
        if (_needsRefresh && Game.Session.Lifetime(true) - _swapTimestamp >= _refreshDelay) {
            _needsRefresh = false;

            Refresh(true);

            Game.Session.Audio.Play(AudioCategory.SOUND, sfxPop.clip, sfxPop.volume, sfxPop.pitch + _pitchOffset);
        }
    }

    private void Refresh(bool initEmitters=false) {
        // Alpha per state for inner light, outer light and glow: 0 gives 1, 1, 0.2; 1 gives 0, 0,
        // 0; 2 gives 1, 0, 0.1. Other values leave colours unchanged.
        switch (worldObject.playerData.secondaryState) {
            case 0:
                lightInner.spriteRenderer.color = ColorUtils.ColorAlpha(lightInner.spriteRenderer.color, 1f);
                lightOuter.spriteRenderer.color = ColorUtils.ColorAlpha(lightOuter.spriteRenderer.color, 1f);
                glow.spriteRenderer.color = ColorUtils.ColorAlpha(glow.spriteRenderer.color, 0.2f);
                break;
            case 1:
                lightInner.spriteRenderer.color = ColorUtils.ColorAlpha(lightInner.spriteRenderer.color, 0f);
                lightOuter.spriteRenderer.color = ColorUtils.ColorAlpha(lightOuter.spriteRenderer.color, 0f);
                glow.spriteRenderer.color = ColorUtils.ColorAlpha(glow.spriteRenderer.color, 0f);
                break;
            case 2:
                lightInner.spriteRenderer.color = ColorUtils.ColorAlpha(lightInner.spriteRenderer.color, 1f);
                lightOuter.spriteRenderer.color = ColorUtils.ColorAlpha(lightOuter.spriteRenderer.color, 0f);
                glow.spriteRenderer.color = ColorUtils.ColorAlpha(glow.spriteRenderer.color, 0.1f);
                break;
        }

        if (initEmitters) {
            ringEmitter.Init(false);
            sparkEmitter.Init(false);
        }
    }

    public void Swap(float refreshDelay, float pitchOffset) {
        worldObject.playerData.secondaryState = MathUtils.Wrap(worldObject.playerData.secondaryState + 1, 0, 2);
        // A second Swap before the delay ends advances the state again but overwrites the
        // timestamp, delay and pitch, so only one redraw and one pop follow.
        _needsRefresh = true;
        _swapTimestamp = Game.Session.Lifetime(true);
        _refreshDelay = refreshDelay;
        _pitchOffset = pitchOffset;
    }

    protected override void Destructor() {
    }
}
