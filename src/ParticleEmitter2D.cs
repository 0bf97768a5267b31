/*
 * Spawns 2D particles from prefab copies over time and keeps them in a list; each Particle2D is
 * given a reference to this emitter. Init arms the timers and, when pre-simulation applies, spawns
 * particles that are already part-way through their lives. Update then spawns particleMultiplier
 * particles each time the randomized spawn delay passes, until duration or particleLimit ends the
 * run. Complete either only stops spawning (indestructible, not forced) or marks the emitter
 * complete, after which Update destroys the GameObject once its particle list is empty. With smart
 * set, disabling clears all particles and enabling runs Init again.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleEmitter2D : MonoBehaviour
{
    // Object Origin
    public SpreadShapeType originSpreadType;
    /// <summary>
    /// Drawn as a wire sphere in OnDrawGizmos when the spread type is circular; originSpreadArea is
    /// drawn as a wire box when it is rectangular.
    /// </summary>
    public float originSpreadRadius;
    public Vector2 originSpreadArea = Vector2.zero;
    public float depthOffset;
    public float depthOffsetVariance;

    // Sprite Stuff
    public List<Sprite> sprites = new List<Sprite>();

    // Movement
    public float initialDirection;   // Particle spawn direction in degrees (0-359)
    public float directionalRange;    // Directional movement range in degrees (0-360)
    public float force;               // Initial force applied to acceleration
    public float forceVariance;       // Variance for initial force
    public float resistance;          // Anti-acceleration
    public float resistanceVariance;  // Variance for anti-acceleration

    // Gravity
    public float gravity;             // Downward gravity
    public float gravityDirection = 180f; // Gravity direction in degrees
    public Vector3 torque = Vector3.zero; // Additional X,Y,Z rotational acceleration
    public Vector3 torqueVariance = Vector3.zero; // Variance for initial torque

    // Gravity Point
    public bool gravityPoint;
    public Vector2 gravityPointOffset = Vector2.zero;

    // Colors
    public float colorVariance;
    public Color startColor = Color.white;
    public Color midColor = Color.white;
    public Color endColor = Color.white;
    public Vector2 colorStartDelay = Vector2.zero; // Minimum and maximum start delay for each color transition
    public Vector2 colorEndDelay = Vector2.zero;

    // Scale
    public float scaleVariance;
    public Vector2 startScale = Vector2.one;
    public Vector2 midScale = Vector2.one;
    public Vector2 endScale = Vector2.one;
    public Vector2 scaleStartDelay = Vector2.zero; // Minimum and maximum start delay for each scale transition
    public Vector2 scaleEndDelay = Vector2.zero;

    // Timing
    public float particleDelay = 0.01f;
    public float particleDelayVariance;
    public float particleLifetime = 0.01f;
    public float particleLifetimeVariance;
    /// <summary>
    /// Zero or less means no time limit, just as a particleLimit of zero or less means no count
    /// limit. Pre-simulation only runs when both are unlimited.
    /// </summary>
    public float duration;
    public int particleLimit;
    /// <summary>
    /// Seconds of emission simulated at Init. Init(true) uses particleLifetime +
    /// particleLifetimeVariance instead when this is zero or less.
    /// </summary>
    public float preSimulate;
    /// <summary>
    /// Particles spawned per spawn tick. _particleCount counts ticks rather than particles, so
    /// particleLimit caps the number of ticks.
    /// </summary>
    public int particleMultiplier = 1;

    // Misc.
    public bool indestructible;
    public bool notAffectedByLight;
    public bool autoInit;
    /// <summary>
    /// Sets smart in Awake; with smart set, OnDisable clears all particles and OnEnable calls Init.
    /// </summary>
    public bool autoSmart;
    public bool followCamera;

    // Properties
    private WorldObject _worldObject;
    public WorldObject worldObject { get { return _worldObject; } }

    private Character _character;
    public Character character { get { return _character; } }

    private CharacterPart _characterPart;
    public CharacterPart characterPart { get { return _characterPart; } }

    private bool _smart;
    public bool smart { get { return _smart; } set { _smart = value; } }

    // Fields
    private bool _started;
    private bool _inited;
    private float _startTimestamp;
    private float _spawnTimestamp;
    private float _spawnDelay;
    private List<Particle2D> _particles = new List<Particle2D>();
    private int _particleCount;
    private bool _complete;
    public List<Particle2D> particles { get { return _particles; } }

    #region Unity Functions
    private void Awake()
    {
        _worldObject = GetComponent<WorldObject>();
        _character = GetComponent<Character>();
        _characterPart = GetComponent<CharacterPart>();

        if (autoSmart)
            _smart = true;
    }

    // Use this for initialization
    private void Start()
    {
        if (autoInit)
            Init();

        // _started is set after any auto-init. OnEnable on first activation runs before Start, so
        // Enable and Disable only act from here on.
        _started = true;
    }

    // Update is called once per frame
    private void Update()
    {
        // Nothing happens until Init. The same holds after Stop, or after an unforced Complete on
        // an indestructible emitter, since both clear _inited.
        if (!_inited)
            return;
        if (_complete)
        {
            // A completed emitter spawns no more and waits for its particle list to empty before
            // destroying its GameObject.
            if (_particles.Count <= 0)
                Destroy(gameObject);
            return;
        }

        if ((Game.Session.Lifetime(true) - _spawnTimestamp) >= _spawnDelay)
        {
            for (int i = 0; i < particleMultiplier; i++)
                SpawnParticle();

            _spawnTimestamp = Game.Session.Lifetime(true);
            _spawnDelay = particleDelay + Random.Range(-particleDelayVariance / 2f, particleDelayVariance / 2f);
            _particleCount++;
        }

        if (duration > 0 && (Game.Session.Lifetime(true) - _startTimestamp) >= duration)
            Complete();
        if (particleLimit > 0 && _particleCount >= particleLimit)
            Complete();
    }

    private void OnDisable()
    {
        Disable();
    }

    private void OnEnable()
    {
        Enable();
    }

    private void OnDestroy()
    {
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(1f, 0.75f, 0.8f, 0.75f); // Pink

        if (originSpreadType == SpreadShapeType.CIRCULAR)
            Gizmos.DrawWireSphere(transform.position, originSpreadRadius);
        else if (originSpreadType == SpreadShapeType.RECTANGULAR)
            Gizmos.DrawWireCube(transform.position, originSpreadArea);

        if (gravityPoint)
            Gizmos.DrawWireSphere(transform.position + (Vector3)gravityPointOffset, 0.05f);
    }
    #endregion

    #region Inits
    // Initialize
    public void Init(bool forcePreSim = false)
    {
        // Repeated calls are ignored while initialized. After Stop clears _inited, Init restarts
        // the timestamps and the count.
        if (_inited)
            return;

        _inited = true;

        _startTimestamp = Game.Session.Lifetime(true);
        _spawnTimestamp = _startTimestamp;
        _particleCount = 0;

        // Particle Pre-Simulations, Used as Smoke Trails
        float extraSim = preSimulate;
        if (forcePreSim)
        {
            if (preSimulate <= 0)
                extraSim = particleLifetime + particleLifetimeVariance;
        }

        // Pre-simulation counts down from extraSim. Each step subtracts a random delay and spawns
        // a particle only if the remaining time is shorter than its lifetime, so it would still be
        // alive now. Example: extraSim 1, delay 0.3 and lifetime 0.5 leave 0.7, 0.4, 0.1 and -0.2,
        // so particles spawn at 0.4 and 0.1 only.
        if (duration <= 0 && particleLimit <= 0 && extraSim > 0 && particleDelay > 0)
        {
            float simForward = extraSim;
            while (simForward > 0)
            {
                float curDelay = particleDelay + Random.Range(-particleDelayVariance / 2f, particleDelayVariance / 2f);
                simForward -= curDelay;
                if (simForward > 0)
                {
                    float curLifetime = particleLifetime + Random.Range(-particleLifetimeVariance / 2f, particleLifetimeVariance / 2f);
                    if (simForward < curLifetime)
                    {
                        for (int i = 0; i < particleMultiplier; i++)
                            SpawnParticle(curLifetime, simForward);

                        _particleCount++;
                    }
                }
            }

            // The overshoot below zero becomes the first live spawn delay, so live spawning keeps
            // the simulated spacing; in the example that is 0.2.
            _spawnDelay = Mathf.Abs(simForward);
        }
        else
            _spawnDelay = particleDelay + Random.Range(-particleDelayVariance / 2f, particleDelayVariance / 2f);
    }
    #endregion

    #region Spawn Particle
    private void SpawnParticle(float lifetime = 0, float preSim = 0)
    {
        // The alternate prefab is used when notAffectedByLight is set.
        Particle2D newParticle = !notAffectedByLight ? Instantiate(Game.Session.prefabLibrary.particle) : Instantiate(Game.Session.prefabLibrary.particleAlt);
        newParticle.particleEmitter = this;
        // Live spawns pass zero for lifetime and pre-sim; Init passes real values only during
        // pre-simulation.
        newParticle.particleLifetime = lifetime;
        newParticle.preSimulate = preSim;

        _particles.Add(newParticle);
    }
    #endregion

    #region Refreshers
    /// <summary>
    /// Draws a new spawn delay and, if asked, restarts the interval from now. It is ignored before
    /// Init or after Complete.
    /// </summary>
    public void RefreshSpawnDelay(bool timestamp = false)
    {
        if (!_inited || _complete)
            return;

        if (timestamp)
            _spawnTimestamp = Game.Session.Lifetime(true);

        _spawnDelay = particleDelay + Random.Range(-particleDelayVariance / 2f, particleDelayVariance / 2f);
    }
    #endregion

    #region Stop / Complete
    public void Stop()
    {
        if (!_inited || _complete)
            return;

        // Stop only halts spawning. Existing particles stay, and Init can start the emitter again.
        _inited = false;
    }

    public void Complete(bool force = false)
    {
        if (!_inited || _complete)
            return;

        // An indestructible emitter, unless forced, only stops the way Stop does and is never
        // destroyed by Update.
        if (indestructible && !force)
            _inited = false;
        else
            _complete = true;
    }
    #endregion

    #region Color / Alpha
    public void SetColors(Color color)
    {
        // Each of the three colors takes the new color, with its own previous alpha passed back
        // in.
        startColor = ColorUtils.ColorAlpha(color, startColor.a);
        midColor = ColorUtils.ColorAlpha(color, midColor.a);
        endColor = ColorUtils.ColorAlpha(color, endColor.a);
    }

    public void SetAlphas(float startAlpha, float midAlpha, float endAlpha)
    {
        startColor = ColorUtils.ColorAlpha(startColor, startAlpha);
        midColor = ColorUtils.ColorAlpha(midColor, midAlpha);
        endColor = ColorUtils.ColorAlpha(endColor, endAlpha);
    }
    #endregion

    #region Enable / Disable
    public void Disable()
    {
        // Acts only after Start and when smart. It stops spawning, destroys every tracked particle
        // GameObject and resets the count.
        if (!_started || !_smart)
            return;

        Stop();

        for (int i = 0; i < _particles.Count; i++)
            Destroy(_particles[i].gameObject);
        _particles.Clear();

        _particleCount = 0;
    }

    public void Enable()
    {
        if (!_started || !_smart)
            return;

        // Init runs again here because Disable's call to Stop cleared _inited.
        Init();
    }
    #endregion
}
