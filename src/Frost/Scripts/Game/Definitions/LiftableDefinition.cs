/*
 * Holds how a liftable object looks once lifted: its sprites (alternate and flipped ones too),
 * scale, emitter sprites and alpha, and light colors.
 */
using System.Collections.Generic;
using UnityEngine;

public class LiftableDefinition : Definition
{
	public string liftableName;
	public bool hasFlippedSprites;
	public Sprite liftedSprite;
	public Sprite liftedSpriteAlt;
	public Sprite liftedSpriteFlipped;
	public Sprite liftedSpriteAltFlipped;
	/// <summary>
	/// Defaults to 1, so the lifted sprite keeps its size unless this is set.
	/// </summary>
	public float liftedScale = 1f;
	public bool emitterOn;
	public List<Sprite> emitterSprites = new List<Sprite>();
	public float emitterAlpha;
	public bool lightsOn;
	public Color spreadColor;
	public Color glowColor;
	public LiftablePlotAnimationType plotAnimationType;
}
