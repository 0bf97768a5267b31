using System.Collections.Generic;
using UnityEngine;

public class UiTitleMenu : MonoBehaviour
{
    public TitleCanvas titleCanvas;
    public CanvasGroup canvasGroup;
    public List<UiTitleMenuButton> menuButtons;
    public string newGameSceneName;
    public AudioClipVol sfxMenuMove;
    public AudioClipVol sfxMenuSelect;
    public AudioClipVol sfxMenuStartGame;
    private bool _isActive;
    private UiTitleMenuButton _activeMenuButton;

    public bool isActive
    {
        get { return _isActive; }
    }

    public UiTitleMenuButton activeMenuButton
    {
        set { _activeMenuButton = value; }
    }

    private void Start()
    {
        if (!Game.Persistence.ActiveSaveFile().started)
        {
            menuButtons[1].button.interactable = false;
        }
        Activate();
    }

    private void Update()
    {
        if (!_isActive || _activeMenuButton == null)
        {
            return;
        }
        titleCanvas.statusContainer.ShowInputPrompts(aText: "SELECT");
        if (Game.Input.GetButtonDown("UiInteract"))
        {
            switch (menuButtons.IndexOf(_activeMenuButton))
            {
                case 0:
                    if (!Game.Persistence.ActiveSaveFile().started)
                    {
                        LoadNewGame();
                        Game.Session.Audio.Play(AudioCategory.SOUND, sfxMenuStartGame.clip, sfxMenuStartGame.volume, 1f, false, false, 0f);
                    }
                    else
                    {
                        titleCanvas.ActivateUi(TitleUiMode.CONFIRM);
                    }
                    break;
                case 1:
                    titleCanvas.loadGameSceneName = !StringUtils.IsEmpty(Game.Persistence.ActiveSaveFile().saveScene) ? Game.Persistence.ActiveSaveFile().saveScene : newGameSceneName;
                    titleCanvas.ActivateUi(TitleUiMode.LOADGAME);
                    Game.Session.Audio.Play(AudioCategory.SOUND, sfxMenuStartGame.clip, sfxMenuStartGame.volume, 1f, false, false, 0f);
                    break;
                case 2:
                    titleCanvas.ActivateUi(TitleUiMode.OPTIONS);
                    break;
                case 3:
                    Application.Quit();
                    break;
            }
            Game.Session.Audio.Play(AudioCategory.SOUND, sfxMenuSelect.clip, sfxMenuSelect.volume, 1f, false, false, 0f);
        }
    }

    public void LoadNewGame()
    {
        Game.Persistence.ResetActiveSaveFile();
        Game.Persistence.ActiveSaveFile().started = true;
        Game.Persistence.Save();
        titleCanvas.loadGameSceneName = newGameSceneName;
        titleCanvas.ActivateUi(TitleUiMode.LOADGAME);
    }

    public void Activate()
    {
        if (_isActive)
        {
            return;
        }
        canvasGroup.interactable = true;
        if (_activeMenuButton == null)
        {
            if (!Game.Persistence.ActiveSaveFile().started)
            {
                _activeMenuButton = menuButtons[0];
            }
            else
            {
                _activeMenuButton = menuButtons[1];
            }
        }
        _activeMenuButton.button.Select();
        _isActive = true;
    }

    public void Deactivate()
    {
        if (!_isActive)
        {
            return;
        }
        Game.Session.eventSystem.SetSelectedGameObject(null);
        canvasGroup.interactable = false;
        _isActive = false;
    }
}
