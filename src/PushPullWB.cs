/*
 * Lets a character drag an object along one axis while holding the alternate interact button. Grab
 * attaches a character and picks the axis from where that character stands relative to a band of
 * horizontalHeight around the collider's center. FixedUpdate then copies the character's velocity
 * onto a rigidbody whose constraints leave only that axis free. Update plays drag audio while the
 * object moves and releases the grab on several conditions; Release saves the position, which
 * OnStart restores.
 */
using UnityEngine;

public class PushPullWB : WorldBehavior
{
    private const string _ANIM_TRIGGER = "";

    //------------------------
    // Editor Fields
    //------------------------
    public Collider2D solidCollider;
    public float horizontalHeight;
    public float movementSpeedScaler;
    public AudioClipVolPit sfxDrag;

    //------------------------
    // Data members
    //------------------------
    private bool _locked;
    private Rigidbody2D _rigidBody;
    private bool _isGrabbed;
    private Character _grabCharacter;
    private Vector3 _grabCharacterDelta;
    private Vector3 _lastPosition;
    private AudioLink _dragAudioLink;
    private float _lastAudioCheck;

    //------------------------
    // Properties Methods
    //------------------------
    public bool locked
    {
        set
        {
            _locked = value;
        }
    }

    //------------------------
    // Interface Methods
    //------------------------
    protected override void OnStart()
    {
        // Set up the rigidbody
        _rigidBody = gameObject.AddComponent<Rigidbody2D>();
        _rigidBody.mass = 1f;
        _rigidBody.gravityScale = _rigidBody.angularDrag = _rigidBody.drag = 0f;
        // Frozen on both axes until grabbed, so collisions can't shove the object while it is
        // idle.
        _rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezePositionX;

        // We might override data
        _lastAudioCheck = -1f;
        if (worldObject.playerData.state > 0)
        {
            transform.position = worldObject.playerData.position;
        }
    }

    private void Update()
    {
        if (!_isGrabbed)
        {
            return;
        }
        // Every 0.025 s of session lifetime, the drag sound is set to full volume if the object
        // moved at least 0.01 units since the last check, and silenced otherwise.
        if (Game.Session.Lifetime(true) - _lastAudioCheck >= 0.025f)
        {
            _lastAudioCheck = Game.Session.Lifetime(true);
            if (Vector3.Distance(transform.position, _lastPosition) >= 0.01f)
            {
                _dragAudioLink.VolumeTo(sfxDrag.volume, 0f);
            }
            else
            {
                _dragAudioLink.VolumeTo(0f, 0f);
            }
            _lastPosition = transform.position;
        }

        // For the player, leaving the band while locked to horizontal movement (1), or entering it
        // while locked to vertical movement (-1), ends the grab, since the object's free axis no
        // longer matches the side the player stands on.
        if (_grabCharacter == Game.Session.playerAvatar.character)
        {
            // To release the push pull
            if (Game.Session.playerAvatar.moveDirectionLock == 1 && (_grabCharacter.transform.position.y <= solidCollider.bounds.center.y - horizontalHeight / 2f || _grabCharacter.transform.position.y >= solidCollider.bounds.center.y + horizontalHeight / 2f))
            {
                Release();
            }
            else if (Game.Session.playerAvatar.moveDirectionLock == -1 && (_grabCharacter.transform.position.y > solidCollider.bounds.center.y - horizontalHeight / 2f) && _grabCharacter.transform.position.y < solidCollider.bounds.center.y + horizontalHeight / 2f)
            {
                Release();
            }
        }

        // Leaving the object's trigger or letting go of AltInteract also ends the grab; Release
        // returns early if an earlier check already ended it.
        if (!worldObject.IsCharacterInTrigger(_grabCharacter))
        {
            Release();
        }

        Game.Session.gameCanvas.statusContainer.ShowInputPrompts(null, "RELEASE", null, null);
        if (Game.Input.GetButtonUp("AltInteract"))
        {
            Release();
        }
    }

    private void FixedUpdate()
    {
        if (!_isGrabbed)
        {
            return;
        }

        // Only the unfrozen axis takes the copied velocity, so the object follows the character
        // along one line.
        _rigidBody.velocity = _grabCharacter.rigidBody.velocity;
    }

    protected override void OnCharacterAltInteract(Character character)
    {
        if (_locked)
        {
            return;
        }

        Grab(character);
    }

    private void Grab(Character character)
    {
        if (_isGrabbed)
        {
            return;
        }
        _isGrabbed = true;
        canInteract = false;

        _grabCharacter = character;
        _grabCharacterDelta = transform.position - _grabCharacter.transform.position;

        _grabCharacter.FaceTowards(transform.position, true, true);
        _grabCharacter.directionLocked = true;
        // The character moves at movementSpeedScaler times 1.5 while dragging; Release restores 1.
        _grabCharacter.movementSpeedScaler = movementSpeedScaler * 1.5f;
        _rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;

        if (_grabCharacter == Game.Session.playerAvatar.character)
        {
            // Example: collider center y 5 and horizontalHeight 2 give a band from 4 to 6; a
            // player at y 5.5 is beside the object and drags it horizontally, while one at y 7
            // drags it vertically.
            if (_grabCharacter.transform.position.y > solidCollider.bounds.center.y - horizontalHeight / 2f && _grabCharacter.transform.position.y < solidCollider.bounds.center.y + horizontalHeight / 2f)
            {
                _rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionY;
                Game.Session.playerAvatar.moveDirectionLock = 1;
            }
            else
            {
                _rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX;
                Game.Session.playerAvatar.moveDirectionLock = -1;
            }
        }

        _grabCharacter.AnimationBool("lifting", true);

        // start dragging audio
        _lastAudioCheck = Game.Session.Lifetime(true);
        _lastPosition = transform.position;
        // Starts the drag clip at volume 0; Update raises it only once movement is detected.
        _dragAudioLink = Game.Session.Audio.Play(AudioCategory.SOUND, sfxDrag.clip, 0f, sfxDrag.pitch, false, true);
    }

    private void Release()
    {
        if (!_isGrabbed)
        {
            return;
        }
        _isGrabbed = false;
        canInteract = true;

        _grabCharacter.directionLocked = false;
        _grabCharacter.movementSpeedScaler = 1f;
        _rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezePositionX;

        if (_grabCharacter == Game.Session.playerAvatar.character)
        {
            Game.Session.playerAvatar.moveDirectionLock = 0;
        }

        _grabCharacter.AnimationBool("lifting", false);

        // OnStart reads state 1 and this final position to place the object on reload.
        worldObject.playerData.UpdateState(1, transform.position);

        _dragAudioLink.FadeOut(0f);
        _dragAudioLink = null;
    }

    protected override void Destructor()
    {
        Release();
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0.5f, 0f, 0.5f, 0.5f);
        if (solidCollider != null)
        {
            // Draws the band as a vertical line of length horizontalHeight through the collider's
            // center.
            Gizmos.DrawLine(solidCollider.bounds.center + (Vector3.down * (horizontalHeight / 2f)), solidCollider.bounds.center + (Vector3.up * (horizontalHeight / 2f)));
        }
    }
}
