/*
 * Animates one sprite particle spawned by a ParticleEmitter2D: Start samples every random value
 * once from the emitter's settings, fixes the spawn point, parent and sorting, and backdates the
 * birth time for pre-simulation. Refresh then computes position, rotation, color and scale as
 * closed-form functions of age, so no per-frame state builds up. When the normalized age reaches 1
 * the particle removes itself from the emitter's list and destroys its object. LateUpdate keeps
 * sorting in step with a character part the emitter may belong to.
 */
using UnityEngine;

public class Particle2D : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;

    // Source
    private ParticleEmitter2D _particleEmitter;
    /// <summary>
    /// Must be assigned before Start, which reads the emitter's settings at once.
    /// </summary>
    public ParticleEmitter2D particleEmitter
    {
        set { _particleEmitter = value; }
    }

    // Local
    private float _particleLifetime;
    /// <summary>
    /// Zero means Start draws a lifetime from the emitter; a nonzero value set beforehand is kept.
    /// </summary>
    public float particleLifetime
    {
        set { _particleLifetime = value; }
    }
    private float _preSimulate;
    /// <summary>
    /// Seconds of age the particle starts with; Start clamps it to the lifetime.
    /// </summary>
    public float preSimulate
    {
        set { _preSimulate = value; }
    }
    private float _birthTimestamp;
    /// <summary>
    /// _spawnSpread is the raw random offset, _spawnAdjusted the same offset possibly turned into
    /// emitter space, and _spawnOffset the depth push along the emitter's up axis.
    /// </summary>
    private Vector3 _spawnSpread;
    private Vector3 _spawnAdjusted;
    private Vector3 _spawnOffset;
    private Vector3 _startPosition;
    private Vector3 _direction;
    private float _force;
    private float _resistance;
    private Vector3 _torque;
    private Vector3 _gravityDirection;
    private Vector3 _gravityPoint;
    private Color _startColor;
    private Color _midColor;
    private Color _endColor;
    private Vector2 _startScale;
    private Vector2 _midScale;
    private Vector2 _endScale;

    void Start()
    {
        // Random spread.
        _spawnSpread = Vector3.zero;
        if (_particleEmitter.originSpreadType == SpreadShapeType.CIRCULAR)
        {
            _spawnSpread += (new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0)).normalized * Random.Range(0, _particleEmitter.originSpreadRadius);
        }
        else if (_particleEmitter.originSpreadType == SpreadShapeType.RECTANGULAR)
        {
            _spawnSpread += new Vector3(Random.Range(-_particleEmitter.originSpreadArea.x / 2, _particleEmitter.originSpreadArea.x / 2), Random.Range(-_particleEmitter.originSpreadArea.y / 2, _particleEmitter.originSpreadArea.y / 2), 0f);
        }

        // Adjust spawn if emitter is child of something else.
        _spawnAdjusted = Vector3.zero;
        if (_particleEmitter.originSpreadType != SpreadShapeType.NONE)
        {
            if (_particleEmitter.worldObject != null)
            {
                // A child world object without forced rotation, or a character part, turns the
                // offset by the emitter's transform so the spread rotates and scales with it.
                _spawnAdjusted += _particleEmitter.worldObject.isChild && !_particleEmitter.worldObject.shouldForceRotation
                    ? _particleEmitter.transform.TransformVector(_spawnSpread)
                    : _spawnSpread;
            }
            else if (_particleEmitter.characterPart != null)
            {
                _spawnAdjusted += _particleEmitter.transform.TransformVector(_spawnSpread);
            }
            else
            {
                _spawnAdjusted += _spawnSpread;
            }
        }

        // Depth offset.
        _spawnOffset = _particleEmitter.transform.TransformVector(Vector3.up) * (_particleEmitter.depthOffset + Random.Range(-_particleEmitter.depthOffsetVariance / 2, _particleEmitter.depthOffsetVariance / 2));

        // Position and parent.
        Vector3 globalPosition = _particleEmitter.transform.position + _spawnAdjusted;
        if (_particleEmitter.followCamera)
        {
            // Use global position instead to keep emitter stationary.
            globalPosition += Game.Session.gameCamera.transform.position + Game.Session.gameCamera.offsetVector;
        }
        this.transform.position = globalPosition + _spawnOffset;
        // Parenting after the world position is set keeps that world position; local rotation is
        // then zeroed so the particle starts aligned with the emitter.
        this.transform.SetParent(_particleEmitter.transform);
        this.transform.localEulerAngles = Vector3.zero;

        // Particle sprite.
        spriteRenderer.sprite = _particleEmitter.sprites[Random.Range(0, _particleEmitter.sprites.Count)];

        // Render matcher.
        if (_particleEmitter.worldObject != null)
        {
            spriteRenderer.sortingLayerName = _particleEmitter.worldObject.underLayer ? _particleEmitter.worldObject.spriteRenderer.sortingLayerName : "World";
            // A child world object without forced rotation shares its renderer's order; otherwise
            // order comes from the spawn position before the depth offset is added.
            spriteRenderer.sortingOrder = _particleEmitter.worldObject.isChild && !_particleEmitter.worldObject.shouldForceRotation ? _particleEmitter.worldObject.spriteRenderer.sortingOrder : World.GetSortOrderByPos(globalPosition);
        }
        else if (_particleEmitter.characterPart != null)
        {
            spriteRenderer.sortingLayerName = "World";
            spriteRenderer.sortingOrder = _particleEmitter.characterPart.spriteRenderer.sortingOrder;
        }
        else
        {
            spriteRenderer.sortingLayerName = "World";
            spriteRenderer.sortingOrder = World.GetSortOrderByPos(globalPosition);
        }

        // Particle lifetime.
        if (_particleLifetime == 0)
        {
            _particleLifetime = _particleEmitter.particleLifetime + Random.Range(-_particleEmitter.particleLifetimeVariance / 2, _particleEmitter.particleLifetimeVariance / 2);
        }

        // Pre-simulate.
        _preSimulate = Mathf.Clamp(_preSimulate, 0f, _particleLifetime);
        // Backdating the birth makes the particle appear already aged: lifetime 2 and preSimulate
        // 0.5 put it at 25 percent on its first Refresh, which Start calls at once in that case.
        _birthTimestamp = Game.Session.Lifetime(true) - _preSimulate;

        // Locals.
        _startPosition = transform.position;
        // Rotates the up vector by initialDirection plus or minus half of directionalRange, in
        // degrees about the back axis, then turns it into the emitter's space.
        _direction = _particleEmitter.transform.TransformVector(Quaternion.AngleAxis(_particleEmitter.initialDirection + Random.Range(-_particleEmitter.directionalRange / 2, _particleEmitter.directionalRange / 2), Vector3.back) * Vector3.up);
        _force = _particleEmitter.force + Random.Range(-_particleEmitter.forceVariance / 2, _particleEmitter.forceVariance / 2);
        _resistance = _particleEmitter.resistance + Random.Range(-_particleEmitter.resistanceVariance / 2, _particleEmitter.resistanceVariance / 2);
        // The factor 20 makes the setting degrees per second, since Refresh sets the Euler angles
        // to this value times age.
        _torque = (_particleEmitter.torque + new Vector3(Random.Range(-_particleEmitter.torqueVariance.x / 2, _particleEmitter.torqueVariance.x / 2), Random.Range(-_particleEmitter.torqueVariance.y / 2, _particleEmitter.torqueVariance.y / 2), Random.Range(-_particleEmitter.torqueVariance.z / 2, _particleEmitter.torqueVariance.z / 2))) * 20;
        _gravityDirection = _particleEmitter.transform.TransformVector(Quaternion.AngleAxis(_particleEmitter.gravityDirection, Vector3.back) * Vector3.up);
        _gravityPoint = _particleEmitter.transform.position + _particleEmitter.transform.TransformVector(_particleEmitter.gravityPointOffset);
        // One factor scales all four channels of each color, alpha included, and one offset is
        // added to both scale axes, so a particle's colors and scales vary together.
        float modColor = 1f + Random.Range(-_particleEmitter.colorVariance / 2, _particleEmitter.colorVariance / 2);
        float modScale = Random.Range(-_particleEmitter.scaleVariance / 2, _particleEmitter.scaleVariance / 2);
        _startColor = _particleEmitter.startColor * modColor;
        _midColor = _particleEmitter.midColor * modColor;
        _endColor = _particleEmitter.endColor * modColor;
        _startScale = new Vector2(_particleEmitter.startScale.x + modScale, _particleEmitter.startScale.y + modScale);
        _midScale = new Vector2(_particleEmitter.midScale.x + modScale, _particleEmitter.midScale.y + modScale);
        _endScale = new Vector2(_particleEmitter.endScale.x + modScale, _particleEmitter.endScale.y + modScale);
        spriteRenderer.color = _startColor;
        transform.localScale = new Vector3(_startScale.x, _startScale.y, 1f);

        if (_preSimulate > 0)
        {
            Refresh();
        }
    }

    void Update()
    {
        Refresh();
    }

    void LateUpdate()
    {
        // Reapplied every frame because the character part's order can change.
        if (_particleEmitter.characterPart != null)
        {
            spriteRenderer.sortingOrder = _particleEmitter.characterPart.spriteRenderer.sortingOrder;
        }
    }

    void Refresh()
    {
        float elapsed = Game.Session.Lifetime(true) - _birthTimestamp;
        // Normalized age: 0 at birth, 1 at end of life.
        float elapsedNorm = elapsed / _particleLifetime;

        if (elapsedNorm >= 1)
        {
            _particleEmitter.particles.Remove(this);
            Object.Destroy(gameObject);
        }
        else
        {
            // Position.
            Vector3 newPosition = _startPosition;
            if (_particleEmitter.characterPart != null)
            {
                // Character part emitters rebuild the base from the emitter's current position, so
                // particles travel with the moving part.
                newPosition = _particleEmitter.transform.position + _spawnAdjusted + _spawnOffset;
            }
            // Drift along the launch direction: force 2, resistance 1, lifetime 2 and age 1 give 2
            // × 1 − 1 × 0.25 = 1.75 units.
            newPosition += _direction * (_force * elapsed - _resistance * elapsedNorm * elapsedNorm);
            if (_particleEmitter.gravity > 0f)
            {
                if (_particleEmitter.gravityPoint)
                {
                    // Pulls a share of the remaining distance to the point that grows with squared
                    // normalized age; with gravity 1 the particle nears the point as its life
                    // ends.
                    newPosition += (_gravityPoint - newPosition) * (_particleEmitter.gravity * elapsedNorm * elapsedNorm);
                }
                else
                {
                    newPosition += _gravityDirection * (_particleEmitter.gravity * elapsedNorm * elapsedNorm);
                }
            }
            transform.position = newPosition;

            // Torque.
            Vector3 torque = _torque * elapsed;
            transform.localEulerAngles = torque;

            // Color over lifetime.
            Color newColor = Color.white;
            // colorStartDelay and colorEndDelay hold normalized ages: the start color before
            // start.x, a blend to mid until start.y, mid until end.x, a blend to end until end.y,
            // then the end color. With (0.2, 0.4) and (0.6, 0.8), age 0.3 is halfway between start
            // and mid.
            if (elapsedNorm < _particleEmitter.colorStartDelay.x)
            {
                newColor = _startColor;
            }
            else if (elapsedNorm < _particleEmitter.colorStartDelay.y)
            {
                newColor = Color.Lerp(_startColor, _midColor, Mathf.InverseLerp(_particleEmitter.colorStartDelay.x, _particleEmitter.colorStartDelay.y, elapsedNorm));
            }
            else if (elapsedNorm < _particleEmitter.colorEndDelay.x)
            {
                newColor = _midColor;
            }
            else if (elapsedNorm < _particleEmitter.colorEndDelay.y)
            {
                newColor = Color.Lerp(_midColor, _endColor, Mathf.InverseLerp(_particleEmitter.colorEndDelay.x, _particleEmitter.colorEndDelay.y, elapsedNorm));
            }
            else
            {
                newColor = _endColor;
            }
            spriteRenderer.color = newColor;

            // Scale over lifetime.
            Vector2 newScale = Vector2.one;
            // Scale follows the same five phases with its own thresholds.
            if (elapsedNorm < _particleEmitter.scaleStartDelay.x)
            {
                newScale = _startScale;
            }
            else if (elapsedNorm < _particleEmitter.scaleStartDelay.y)
            {
                newScale = Vector2.Lerp(_startScale, _midScale, Mathf.InverseLerp(_particleEmitter.scaleStartDelay.x, _particleEmitter.scaleStartDelay.y, elapsedNorm));
            }
            else if (elapsedNorm < _particleEmitter.scaleEndDelay.x)
            {
                newScale = _midScale;
            }
            else if (elapsedNorm < _particleEmitter.scaleEndDelay.y)
            {
                newScale = Vector2.Lerp(_midScale, _endScale, Mathf.InverseLerp(_particleEmitter.scaleEndDelay.x, _particleEmitter.scaleEndDelay.y, elapsedNorm));
            }
            else
            {
                newScale = _endScale;
            }
            transform.localScale = new Vector3(newScale.x, newScale.y, 1f);
        }
    }
}
