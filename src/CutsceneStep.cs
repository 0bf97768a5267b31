/*
 * Serializable description of one cutscene step: type decides which of the generic fields below
 * (characters, text, dialog options, movement, tweens, audio, world objects, UI) carry meaning,
 * and the last three fields hold its proceed settings.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Serializable so Unity stores steps inline in a Cutscene's steps list.
/// </summary>
[System.Serializable]
public class CutsceneStep : SubDefinition {
    //
    // FIELDS
    //
    public CutsceneStepType type;
    public List<Cutscene> branches=new List<Cutscene>();
    public Cutscene branch;
    public CharacterDefinition mainCharacterDefinition;
    public CharacterDefinition altCharacterDefinition;
    public int mainExpressionIndex;
    public int altExpressionIndex;
    public Npc mainNpc;
    public Npc altNpc;
    public int speaker;
    public string textContent;
    public List<CutsceneStepDialogOptionInfo> dialogOptions=new List<CutsceneStepDialogOptionInfo>();
    public int expressionIndex;
    public UiDialogBoxStyleType styleType;
    public Vector2 destinationPos;
    public bool boolValue;
    public bool boolValue2;
    public float movementSpeed;
    public string animationTrigger;
    public CutsceneTargetType targetType;
    public Transform transform;
    /// <summary>
    /// Starts as a new GameAction, so a fresh step holds no null action.
    /// </summary>
    public GameAction gameAction=new GameAction();
    public Ease easeType;
    public float animDuration;
    public WorldBehavior worldBehavior;
    public string stringValue;
    public float floatValue;
    public float floatValue2;
    public WorldObject worldObject;
    public string worldObjectName;
    public ItemDefinition itemDefinition;
    public AudioClip audioClip;
    public ParticleEmitter2D particleEmitter;
    /// <summary>
    /// Facing defaults to east and south until a step sets otherwise.
    /// </summary>
    public WorldDirection horizontalDirection=WorldDirection.EAST;
    public WorldDirection verticalDirection=WorldDirection.SOUTH;
    public BuildingWB building;
    public UiMode uiMode;
    public UiSpecial specialUi;

    //
    // PROCEED/ORCHECK
    //
    public CutsceneProceedType proceedType;
    public float duration;
    public bool orCheck;
}
