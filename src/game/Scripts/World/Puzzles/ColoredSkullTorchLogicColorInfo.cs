/*
 * Serializable settings for one color: two liftable definitions, emitter sprites and alpha, and
 * glow and spread colors.
 */
using UnityEngine;

[System.Serializable]
public struct ColoredSkullTorchLogicColorInfo
{
    public LiftableDefinition liftableDefinitionOne;
    public LiftableDefinition liftableDefinitionTwo;

    public Sprite[] emitterSprites;
    public float emitterAlpha;

    public Color glowColor;
    public Color spreadColor;
}
