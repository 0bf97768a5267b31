using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

// The persistent root of the boot scene: the session's objects are its children; it builds the session and drives the managers
public class GameHook : MonoBehaviour
{
    public bool isSteamBuild;

    public InitScene initScene;
    public DebugProfileDefinition debugProfile;

    public GameCanvas gameCanvas;
    public EventSystem eventSystem;
    public GameCamera gameCamera;
    public PlayerAvatar playerAvatar;
    public PrefabLibrary prefabLibrary;
    public SoundLibrary soundLibrary;

    public List<ItemDefinition> items = new List<ItemDefinition>();
    public List<CharacterDefinition> characters = new List<CharacterDefinition>();
    public List<BadgeDefinition> badges = new List<BadgeDefinition>();
    public List<InputDefinition> inputs = new List<InputDefinition>();

    string _bootSceneName;
    bool _saveRead;

    #region Unity callbacks

    void Awake()
    {
        _bootSceneName = SceneManager.GetActiveScene().name;

        DontDestroyOnLoad(gameObject);

        // the boot screen stays up until the first scene is in
        DontDestroyOnLoad(initScene.gameObject);
        DontDestroyOnLoad(initScene.initCanvas.gameObject);
        DontDestroyOnLoad(initScene.initCamera.gameObject);

        Game.Data = new GameData(items, characters, badges, inputs);

        Game.Persistence = new GamePersistence();
        Game.Persistence.Init(debugProfile);

        Game.Session = new GameSession();
        Game.Session.hook = this;
        Game.Session.gameCanvas = gameCanvas;
        Game.Session.eventSystem = eventSystem;
        Game.Session.gameCamera = gameCamera;
        Game.Session.playerAvatar = playerAvatar;
        Game.Session.prefabLibrary = prefabLibrary;
        Game.Session.soundLibrary = soundLibrary;

        // the play objects wait for the first world
        playerAvatar.gameObject.SetActive(false);

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void Start()
    {
        // the game canvas has awoken with the boot scene; it starts once the first world is current (Update)
        gameCanvas.gameObject.SetActive(false);
    }

    void Update()
    {
        GameSession session = Game.Session;
        if (session == null || session.hook != this)
            return;

        session.Audio.Update();
        session.Localization.Update();

        // the first world's objects read their saved data as they awake: the player takes the save once, as the title loads it
        if (!_saveRead && session.titleCanvas != null && session.titleCanvas.titleUiMode == TitleUiMode.LOADGAME)
        {
            session.Player.ReadSaveFile(Game.Persistence.ActiveSaveFile());
            _saveRead = true;
        }

        if (!session.gameplayInited)
            return;

        session.Player.Update();
        session.World.Update();
        session.Cutscenes.Update();

        if (session.World.current != null)
        {
            session.Clock.Update();

            if (!gameCanvas.gameObject.activeInHierarchy)
                gameCanvas.gameObject.SetActive(true);
        }
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    #endregion

    #region Methods

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (Game.Session == null || Game.Session.hook != this || scene.name == _bootSceneName)
            return;

        if (initScene != null)
        {
            initScene.Clear();
            initScene = null;
        }

        if (!Game.Session.gameplayInited)
        {
            // play begins before the world's Start reads the player data
            if (FindObjectOfType<World>() != null)
            {
                Game.Session.InitGameplay();

                playerAvatar.gameObject.SetActive(true);
            }
        }
        else if (FindObjectOfType<TitleCanvas>() != null)
        {
            ExitToTitle();
        }
    }

    // play has exited to the title: the session and its objects go, and the boot scene builds them anew
    void ExitToTitle()
    {
        Game.Session.Destructor();

        if (gameCanvas != null) Destroy(gameCanvas.gameObject);
        if (playerAvatar != null) Destroy(playerAvatar.gameObject);
        if (prefabLibrary != null) Destroy(prefabLibrary.gameObject);
        Destroy(gameObject);

        SceneManager.LoadScene(_bootSceneName);
    }

    #endregion
}
