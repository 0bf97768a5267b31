/*
 * Shows a carried torch's flame only while its liftable plot holds it. OnStart sets the emitter's
 * sprites and fade alphas, then subscribes to the plot's lift and plot events, which hide or show
 * the inner torch and light spread; Destructor unsubscribes both handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColoredCarryTorchWB : WorldBehavior {
	public WorldObject innerTorch;
	public ParticleEmitter2D emitter;
	public WorldObject lightSpread;

	public LiftablePlotWB liftablePlot;
	public Sprite[] emitterSprites;
	public float emitterAlpha;

	protected override void OnStart() {
		emitter.sprites = new List<Sprite>(emitterSprites);
		// Alphas go 0, emitterAlpha, 0, so particles fade in and back out.
		emitter.SetAlphas(0.0f, emitterAlpha, 0.0f);

		liftablePlot.LiftableLiftedEvent += OnLiftableLifted;
		liftablePlot.LiftablePlottedEvent += OnLiftablePlotted; 
	}

	protected override void OnCharacterInteract(Character character) {}

	void OnLiftableLifted() {
		innerTorch.gameObject.SetActive(false);
		lightSpread.gameObject.SetActive(false);
	}

	void OnLiftablePlotted() {
		innerTorch.gameObject.SetActive(true);
		lightSpread.gameObject.SetActive(true);
	}

	protected override void Destructor() {
		liftablePlot.LiftableLiftedEvent -= OnLiftableLifted;
		liftablePlot.LiftablePlottedEvent -= OnLiftablePlotted;
	}
}
