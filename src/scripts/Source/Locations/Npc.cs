/*
 * Binds a scene object to a character fetched by its definition and, while active, places it,
 * subscribes to its interaction, pause and destroy events, and runs linked AI behaviors each frame
 * in priority order. Activation happens at Start or on a clock minute tick, gated by a condition
 * list and an optional daily timeframe; Deactivate undoes the subscriptions and disables the
 * behaviors. Named flags record whether the character has joined in or should leave. AI pausing
 * tracks paused time so aiLifetime leaves it out.
 */
using System.Collections.Generic;
using UnityEngine;

public class Npc : MonoBehaviour
{
    private const string NPC_FLAG_IN = "in";
    private const string NPC_FLAG_OUT = "out";

    public delegate void NpcDelegate();
    public event NpcDelegate NpcReadyEvent;

    public CharacterDefinition characterDefinition;

    public List<GameCondition> conditions = new List<GameCondition>();
    public List<GameConditionsActions> interactions = new List<GameConditionsActions>();

    public bool randomDirection;
    public WorldDirection horizontalDirection = WorldDirection.EAST;
    public WorldDirection verticalDirection = WorldDirection.SOUTH;
    /// <summary>
    /// Facing chosen at the last Activate, reused when unpausing to restore the preferred
    /// direction.
    /// </summary>
    private WorldDirection _horizontalDir = WorldDirection.EAST;
    private WorldDirection _verticalDir = WorldDirection.SOUTH;
    public bool directionPreferred;
    public bool directionFocus;

    public SpreadShapeType spawnSpreadType;
    public float spawnSpreadRadius;
    public Vector2 spawnSpreadArea;

    public bool existTimeframe;
    public int inTimeMins;
    public bool inSetFlag;
    public int outTimeMins;
    public bool outSetFlag;

    public bool noEmittersAllowed;

    /// <summary>
    /// Used instead of the spread position when Activate is called with inSpawn true, as the
    /// minute-tick activation does.
    /// </summary>
    public Vector2 inSpawnPosition;
    public float inSpawnAlpha;
    public WorldDirection inSpawnHorizontalDir = WorldDirection.EAST;
    public WorldDirection inSpawnVerticalDir = WorldDirection.SOUTH;

    public bool invertConditionsCheck;
    public bool orCheck;

    private Character _character;
    public Character character
    {
        get
        {
            return _character;
        }
    }

    private bool _active;

    private int _aiPriorityIndex;
    public int aiPriorityIndex
    {
        get { return _aiPriorityIndex; }
        set { _aiPriorityIndex = value; }
    }

    private bool _aiPaused;
    private float _aiPausedTimestamp;
    private float _aiTotalPausedTime;
    public float aiLifetime
    {
        // Session lifetime minus all finished pauses and the current pause so far; lifetime 100,
        // total paused 10 and paused since 95 give 85.
        get { return Game.Session.Lifetime(true) - _aiTotalPausedTime - (_aiPaused ? Game.Session.Lifetime(true) - _aiPausedTimestamp : 0f); }
    }
    public bool aiPaused
    {
        get { return _aiPaused; }
    }

    private List<ArtificialIntelligence> _aiBehaviors = new List<ArtificialIntelligence>();
    private List<string> _flags = new List<string>();

    void Start()
    {
        _character = Game.Session.Characters.GetCharacter(characterDefinition);

        if (noEmittersAllowed)
        {
            ParticleEmitter2D particleEmitter = _character.gameObject.GetComponent<ParticleEmitter2D>();
            if (particleEmitter != null)
            {
                Destroy(particleEmitter);
            }
        }

        if (existTimeframe)
        {
            if (Game.Session.Clock.IsWithinDayMinuteTimeframe(inTimeMins, outTimeMins, 0))
            {
                Activate(false);
            }
        }
        else
        {
            Activate(false);
        }

        // Raised whether or not activation succeeded.
        if (NpcReadyEvent != null)
        {
            NpcReadyEvent();
        }

        // Subscribed even without a timeframe; OnClockMinuteTick returns early in that case and
        // OnDestroy removes the handler.
        Game.Session.Clock.MinuteTickEvent += OnClockMinuteTick;
    }

    void Update()
    {
        // While the character follows, this NPC's behaviors do not run.
        if (_active && character.isFollowing)
        {
            return;
        }

        if (!_active || _aiPaused)
        {
            return;
        }

        // Execute AI
        _aiPriorityIndex = 0;
        for (int i = _aiBehaviors.Count - 1; i >= 0; i--)
        {
            _aiBehaviors[i].UpdateAI();
        }
    }

    void OnClockMinuteTick()
    {
        if (!existTimeframe || character.isFollowing)
        {
            return;
        }

        int minsElapsed = Game.Session.Clock.DayMinutesElapsed();
        bool within = Game.Session.Clock.IsWithinDayMinuteTimeframe(inTimeMins, outTimeMins, 0);
        // Joining happens only on the exact minute equal to inTimeMins, so a later tick inside the
        // window does not activate. Activate can still refuse because of the conditions, so the in
        // flag is set only when it succeeded.
        if (inSetFlag && !_active && minsElapsed == inTimeMins && within)
        {
            // Exist if controlled by flags and it's the right time to join in.
            Activate(true);
            if (_active)
            {
                SetFlag(NPC_FLAG_IN, true);
            }
        }
        else if (outSetFlag && _active && !within && !IsFlagSet(NPC_FLAG_IN) && !IsFlagSet(NPC_FLAG_OUT))
        {
            // Stop existing if it's no longer the right times and there is no NPC_FLAG_IN
            // (Caught in a conversation and conversation is running overtime?).
            SetFlag(NPC_FLAG_OUT, true);
        }
    }

    public void Activate(bool inSpawn)
    {
        bool cond = Game.Session.Logic.IsConditionListMet(conditions, orCheck);
        // Inverting means the NPC appears only when the condition list fails.
        if (invertConditionsCheck)
        {
            cond = !cond;
        }
        // A call while already active returns here, which keeps the event subscriptions below from
        // being added twice.
        if (!cond || _active)
        {
            return;
        }

        Vector3 spawnPosition = transform.position;
        if (spawnSpreadType != SpreadShapeType.NONE)
        {
            // Up to 20 random candidates inside the spread shape are tried, each checked with a
            // 0.25 radius overlap against layer mask 1, which is layer 0 only; once the counter
            // reaches zero the position falls back to the NPC's own position.
            int overlapChecks = 20;
            do
            {
                spawnPosition = transform.position;
                if (spawnSpreadType == SpreadShapeType.CIRCULAR)
                {
                    // Normalizing a random vector gives a direction, scaled by a random distance
                    // up to spawnSpreadRadius.
                    spawnPosition += (new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0)).normalized * Random.Range(0, spawnSpreadRadius);
                }
                else if (spawnSpreadType == SpreadShapeType.RECTANGULAR)
                {
                    spawnPosition += new Vector3(Random.Range(-spawnSpreadArea.x / 2, spawnSpreadArea.x / 2), Random.Range(-spawnSpreadArea.y / 2, spawnSpreadArea.y / 2), 0f);
                }

                overlapChecks--;
            }
            while (PhysicsUtils.ListContainsSolidCollier(Physics2D.OverlapCircleAll(spawnPosition, 0.25f, 1)) && overlapChecks > 0);

            if (overlapChecks <= 0)
            {
                spawnPosition = transform.position;
            }
        }

        if (!randomDirection)
        {
            _horizontalDir = horizontalDirection;
            _verticalDir = verticalDirection;
        }
        else
        {
            // Each axis is an independent coin flip at 0.5.
            _horizontalDir = Random.Range(0f, 1f) >= 0.5f ? WorldDirection.EAST : WorldDirection.WEST;
            _verticalDir = Random.Range(0f, 1f) >= 0.5 ? WorldDirection.NORTH : WorldDirection.SOUTH;
        }

        // A following character keeps its position and facing; only direction focus and the
        // subscriptions change.
        if (!_character.isFollowing)
        {
            if (!inSpawn)
            {
                _character.transform.position = spawnPosition;
                _character.SetHorizontalDirection(_horizontalDir, true);
                _character.SetVerticalDirection(_verticalDir);
            }
            else
            {
                _character.transform.position = inSpawnPosition;
                _character.SetHorizontalDirection(inSpawnHorizontalDir, true);
                _character.SetVerticalDirection(inSpawnVerticalDir);
                _character.FadeAlpha(inSpawnAlpha, 0f, DG.Tweening.Ease.Linear);
            }
        }

        _character.directionFocused = directionFocus;

        _character.PlayerInteractEvent += OnPlayerInteract;
        _character.CharacterPauseEvent += OnCharacterPause;
        _character.CharacterDestroyEvent += OnCharacterDestroy;
        Game.Session.GamePauseEvent += OnGamePause;
        Game.Session.GameUnpauseEvent += OnGameUnpause;

        _active = true;
    }

    public void Deactivate(bool removeCharacter)
    {
        if (!_active)
        {
            return;
        }

        // Unpausing first closes the pause time and restores facing; behaviors are then disabled
        // with Disable(true), whereas PauseAi uses Disable(false).
        UnpauseAi();
        
        for (int i = 0; i < _aiBehaviors.Count; i++)
        {
            _aiBehaviors[i].Disable(true);
        }
        // Clearing lets the in and out flags be set again after the next activation.
        _flags.Clear();

        _character.PlayerInteractEvent -= OnPlayerInteract;
        _character.CharacterPauseEvent -= OnCharacterPause;
        _character.CharacterDestroyEvent -= OnCharacterDestroy;
        Game.Session.GamePauseEvent -= OnGamePause;
        Game.Session.GameUnpauseEvent -= OnGameUnpause;

        if (removeCharacter)
        {
            // Only on request; OnCharacterDestroy and OnDestroy pass false.
            Game.Session.Characters.RemoveCharacter(characterDefinition);
        }

        _active = false;
    }

    public void LinkAiBehavior(ArtificialIntelligence aiBehavior)
    {
        // Already in the list?
        if (_aiBehaviors.Contains(aiBehavior))
        {
            return;
        }

        // Insert according to priority index.
        if (_aiBehaviors.Count > 0)
        {
            // Keeps the list sorted by ascending priorityIndex. For priorities [1,2,2,3], a new 2
            // matches the first 2 at index 1 and is inserted at index 2, after that first equal
            // entry; a new 5 reaches the last index and is appended; a new 0 goes to index 0.
            for (int i = 0; i < _aiBehaviors.Count; i++)
            {
                if (aiBehavior.priorityIndex < _aiBehaviors[i].priorityIndex)
                {
                    _aiBehaviors.Insert(i, aiBehavior);
                    break;
                }
                else if (aiBehavior.priorityIndex == _aiBehaviors[i].priorityIndex || i == _aiBehaviors.Count - 1)
                {
                    _aiBehaviors.Insert(i + 1, aiBehavior);
                    break;
                }
            }
        }
        else
        {
            _aiBehaviors.Add(aiBehavior);
        }
    }

    public void UnlinkAiBehavior(ArtificialIntelligence aiBehavior)
    {
        // Not in the list?
        if (!_aiBehaviors.Contains(aiBehavior))
        {
            return;
        }

        _aiBehaviors.Remove(aiBehavior);
    }

    public void SetFlag(string flagName, bool setFlag)
    {
        // Each flag name is stored at most once; setting an existing flag or clearing a missing
        // one does nothing.
        if (setFlag && !_flags.Contains(flagName))
        {
            _flags.Add(flagName);
        }
        else if (!setFlag && _flags.Contains(flagName))
        {
            _flags.Remove(flagName);
        }
    }

    public bool IsFlagSet(string flagName)
    {
        return _flags.Contains(flagName);
    }

    void OnPlayerInteract()
    {
        // Run interaction action list from instance or character definition.
        if (!Game.Session.Logic.ExecuteConditionsActionsList(characterDefinition.preInteractions))
        {
            if (!Game.Session.Logic.ExecuteConditionsActionsList(interactions))
            {
                Game.Session.Logic.ExecuteConditionsActionsList(characterDefinition.postInteractions);
            }
        }
    }

    void OnCharacterPause()
    {
        // Character pause events pause the AI only while the whole session is paused; unpausing
        // comes from the game unpause event or from Deactivate.
        if (Game.Session.paused)
        {
            PauseAi();
        }
    }

    void OnCharacterDestroy()
    {
        Deactivate(false);
    }

    void PauseAi()
    {
        if (_aiPaused)
        {
            return;
        }

        _aiPaused = true;
        // Read by aiLifetime and UnpauseAi to measure this pause.
        _aiPausedTimestamp = Game.Session.Lifetime(true);
        
        for (int i = 0; i < _aiBehaviors.Count; i++)
        {
            _aiBehaviors[i].Disable(false);
        }
    }

    void UnpauseAi()
    {
        if (!_aiPaused)
        {
            return;
        }

        _aiPaused = false;
        _aiTotalPausedTime += Game.Session.Lifetime(true) - _aiPausedTimestamp;

        if (directionPreferred && !character.isFollowing)
        {
            // Facing is left as it is while the inventory targets this character as gift recipient
            // with slots chosen.
            if (Game.Session.Inventory.targetGiftRecipient != _character || Game.Session.Inventory.targetGiftSlotIndexes.Count == 0)
            {
                // Restore preferred direction.
				_character.SetHorizontalDirection(_horizontalDir, false);
                _character.SetVerticalDirection(_verticalDir);
            }
        }
    }

    void OnGamePause()
    {
    }

    void OnGameUnpause()
    {
        UnpauseAi();
    }

    void OnDestroy()
    {
        // Deactivate returns at once when not active.
        Deactivate(false);

		Game.Session.Clock.MinuteTickEvent -= OnClockMinuteTick;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.5f, 0f, 0.5f, 0.5f);
        Gizmos.DrawWireSphere(transform.position, 0.25f);
        if (existTimeframe)
        {
            // Marks the in-spawn position used by timed arrivals.
            Gizmos.DrawWireSphere(inSpawnPosition, 0.125f);
        }
    }
}
