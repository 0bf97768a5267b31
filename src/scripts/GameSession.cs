/*
 * Holds the managers and scene references of one play session and counts nested pauses. The
 * constructor builds every manager except World. InitGameplay adds World once a world scene exists
 * and then sets gameplayInited. Pause and Unpause keep a level counter. Only the first Pause and
 * the last Unpause change paused, pause or resume the audio and fire the events. Paused spans are
 * added up so that Lifetime can leave them out. Destructor tears down World if it exists, then
 * Inventory and Audio.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GameSession
{
    public delegate void GameSessionDelegate();

    public event GameSessionDelegate GamePauseEvent;
    public event GameSessionDelegate GameUnpauseEvent;

    #region Managers

    public PlayerManager Player { get; private set; }
    public ClockManager Clock { get; private set; }
    public AudioManager Audio { get; private set; }
    public LocalizationManager Localization { get; private set; }
    public CharacterManager Characters { get; private set; }
    public LogicManager Logic { get; private set; }
    public InventoryManager Inventory { get; private set; }
    public DialogManager Dialog { get; private set; }
    public CutsceneManager Cutscenes { get; private set; }
    public WorldManager World { get; private set; }

    #endregion

    #region References

    public GameHook hook;
    public GameCanvas gameCanvas;
    public TitleCanvas titleCanvas;
    public EventSystem eventSystem;
    public GameCamera gameCamera;
    public PlayerAvatar playerAvatar;
    public PrefabLibrary prefabLibrary;
    public SoundLibrary soundLibrary;

    #endregion

    #region Fields

    public bool paused = false;
    public bool gameplayInited = false;

    /// <summary>
    /// Number of outstanding Pause calls; paused is true exactly while this is above 0.
    /// </summary>
    int _pauseLevel = 0;
    float _startTime;
    float _pauseTimestamp;
    float _pausedTime = 0;

    #endregion

    public GameSession()
    {
        // Lifetime measures from this Time.time reading.
        _startTime = Time.time;

        Player = new PlayerManager();
        Clock = new ClockManager();
        Audio = new AudioManager();
        Localization = new LocalizationManager();
        Characters = new CharacterManager();
        Logic = new LogicManager();
        Inventory = new InventoryManager();
        Dialog = new DialogManager();
        Cutscenes = new CutsceneManager();
    }

    #region Methods

    // WorldManager hooks into this session and takes the active scene's name, so it is built once the first world scene is loaded
    // (the player has read the save already: GameHook)
    public void InitGameplay()
    {
        World = new WorldManager();

        gameplayInited = true;
    }

    // seconds since the session began; unless includePaused, the time spent paused is left out
    public float Lifetime(bool includePaused = false)
    {
        float lifetime = Time.time - _startTime;

        // Example: started at 10 s, now at 50 s, 8 s paused earlier and paused again since 45 s
        // gives 40 - (8 + 5) = 27.
        if (!includePaused)
            lifetime -= _pausedTime + (paused ? Time.time - _pauseTimestamp : 0);

        return lifetime;
    }

    public int Pause()
    {
        _pauseLevel++;

        // Only the outermost Pause records the timestamp, pauses the audio and raises
        // GamePauseEvent; nested calls only raise the level.
        if (_pauseLevel == 1)
        {
            paused = true;
            _pauseTimestamp = Time.time;

            Audio.Pause();

            if (GamePauseEvent != null)
                GamePauseEvent();
        }

        return _pauseLevel;
    }

    // releases the lock taken by Pause() (a level of 0 holds none); returns the caller's new level
    public int Unpause(int pauseLevel)
    {
        // A caller holding level 0, or a session that is not paused, changes nothing, so extra
        // Unpause calls cannot push the counter below 0.
        if (pauseLevel <= 0 || _pauseLevel <= 0)
            return 0;

        _pauseLevel--;

        if (_pauseLevel == 0)
        {
            paused = false;
            // Adds this paused span, so Lifetime subtracts it from then on.
            _pausedTime += Time.time - _pauseTimestamp;

            Audio.Unpause();

            if (GameUnpauseEvent != null)
                GameUnpauseEvent();
        }

        // Returns 0, so a caller that stores the result holds no lock, and calling Unpause again
        // with it does nothing.
        return 0;
    }

    public void Destructor()
    {
        // World is null until InitGameplay has run.
        if (World != null)
            World.Destructor();

        Inventory.Destructor();
        Audio.Destructor();
    }

    #endregion
}
