/*
 * Runs the title screen: music, a looping logo animation, a fade-in from black, a random credits
 * line and two debug labels. Submenus (options, confirm, load game) are a small state machine.
 * ActivateUi and DeactivateUi start a transition sequence and set _locked. UiActivated or
 * UiDeactivated runs when the sequence completes, hands control to the next part and clears the
 * lock. Calls made during a transition are refused.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TitleCanvas : MonoBehaviour
{
	public Image background;
	public Image logo;
	public Text credits;
	public Text controllerDebug;
	public Text versionDebug;

	public string[] creditsOptions;

	public UiTitleMenu menu;
	public UiOptionsContainer optionsContainer;
	public UiConfirmContainer confirmContainer;
	public UiStatusContainer statusContainer;

	public Image overlay;

	public AudioClip backgroundMusic;
	public float musicVolume;

	private TitleUiMode _titleUiMode;
	private bool _locked;

	public TitleUiMode titleUiMode
	{
		get { return _titleUiMode; }
	}

	public bool titleUiActive
	{
		get { return _titleUiMode != TitleUiMode.MENU; }
	}

	public bool locked
	{
		get { return _locked; }
	}

	private AudioLink _bgMusicLink;
	private string _loadGameSceneName;

	public string loadGameSceneName
	{
		set { _loadGameSceneName = value; }
	}

	private bool _controllerDebugShowing;
	private bool _versionDebugShowing;

	private void Start()
	{
		// Registers itself on the session so that other code can reach the title canvas.
		Game.Session.titleCanvas = this;
		Game.Session.gameCamera.camera.backgroundColor = Color.black;

		_bgMusicLink = Game.Session.Audio.Play(AudioCategory.MUSIC, backgroundMusic, musicVolume, 1f, false, false, 0f);

		// Bobs the logo up 40 units over 1.5s and back down, forever (-1 loops, Yoyo).
		_logoTweener = logo.rectTransform.DOAnchorPosY(logo.rectTransform.anchoredPosition.y + 40f, 1.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
		// A squash-and-stretch with shrinking size and durations, from 1.1/0.9 over 0.8s down to
		// 1/1 over 0.14s, then a 2.5s fade to full alpha; the whole sequence repeats forever.
		_logoSequence = DOTween.Sequence().SetLoops(-1);
		_logoSequence.Append(logo.rectTransform.DOScale(new Vector3(1.1f, 0.9f, 1f), 0.8f).SetEase(Ease.InOutSine));
		_logoSequence.Append(logo.rectTransform.DOScale(new Vector3(0.9f, 1.1f, 1f), 0.35f).SetEase(Ease.InOutSine));
		_logoSequence.Append(logo.rectTransform.DOScale(new Vector3(1.05f, 0.95f, 1f), 0.32f).SetEase(Ease.InOutSine));
		_logoSequence.Append(logo.rectTransform.DOScale(new Vector3(0.95f, 1.05f, 1f), 0.29f).SetEase(Ease.InOutSine));
		_logoSequence.Append(logo.rectTransform.DOScale(new Vector3(1.025f, 0.975f, 1f), 0.26f).SetEase(Ease.InOutSine));
		_logoSequence.Append(logo.rectTransform.DOScale(new Vector3(0.975f, 1.025f, 1f), 0.23f).SetEase(Ease.InOutSine));
		_logoSequence.Append(logo.rectTransform.DOScale(new Vector3(1.0125f, 0.9875f, 1f), 0.2f).SetEase(Ease.InOutSine));
		_logoSequence.Append(logo.rectTransform.DOScale(new Vector3(0.9875f, 1.0125f, 1f), 0.17f).SetEase(Ease.InOutSine));
		_logoSequence.Append(logo.rectTransform.DOScale(new Vector3(1f, 1f, 1f), 0.14f).SetEase(Ease.InOutSine));
		_logoSequence.Append(logo.DOFade(1f, 2.5f).SetEase(Ease.Linear));
		_logoSequence.Play();

		// The overlay starts fully opaque and fades to clear over 1s, so the screen fades in from
		// the overlay.
		overlay.color = overlay.color.ColorAlpha(1f);

		TweenUtils.KillSequence(_uiSequence, false, true);
		_uiSequence = DOTween.Sequence();
		_uiSequence.Insert(0f, overlay.DOFade(0f, 1f).SetEase(Ease.Linear));
		_uiSequence.Play();

		// Random.Range with ints excludes the maximum, so any index from 0 to Length-1 can be
		// chosen; creditsOptions must not be empty.
		credits.text = Game.Session.Localization.Localize(creditsOptions[Random.Range(0, creditsOptions.Length)]);
	}

	private void Update()
	{
		// Each debug label is shown or hidden by its color, not by enabling it; keys 0 and 9
		// toggle them.
		if (Input.GetKeyDown(KeyCode.Alpha0) || Input.GetKeyDown(KeyCode.Keypad0))
		{
			if (!_versionDebugShowing)
			{
				_versionDebugShowing = true;
				versionDebug.color = Color.white;
			}
			else
			{
				_versionDebugShowing = false;
				versionDebug.color = Color.clear;
			}
		}
		if (Input.GetKeyDown(KeyCode.Alpha9) || Input.GetKeyDown(KeyCode.Keypad9))
		{
			if (!_controllerDebugShowing)
			{
				_controllerDebugShowing = true;
				controllerDebug.color = Color.white;
			}
			else
			{
				_controllerDebugShowing = false;
				controllerDebug.color = Color.clear;
			}
		}
		// The controller name is updated on every press, even while the label is hidden.
		if (Game.Input.GetAnyButtonDown() || Game.Input.GetAnyNegativeButtonDown())
		{
			var controller = Game.Input.controllers.GetLastActiveController();
			if (controller != null)
			{
				controllerDebug.text = "Input: " + controller.name;
			}
		}
	}

	public bool ActivateUi(TitleUiMode mode)
	{
		// Refuses if a non-menu mode is already up, if mode is NONE, or if a transition is
		// running.
		if (titleUiActive || mode == TitleUiMode.NONE || _locked)
			 return false;

		menu.Deactivate();
		_titleUiMode = mode;
		// Stays locked until UiActivated runs when _uiSequence completes.
		_locked = true;

		TweenUtils.KillSequence(_uiSequence, true, true);
		_uiSequence = DOTween.Sequence().OnComplete(UiActivated);

		switch (_titleUiMode)
		{
			case TitleUiMode.OPTIONS:
				{
					optionsContainer.Refresh(false);
					optionsContainer.OpenAnimation(_uiSequence);
				}
				break;

			case TitleUiMode.LOADGAME:
				{
					// The overlay fades in over 2s, then a 1s tween at alpha 1 stretches the
					// sequence to 3s, so the scene loads 1s after the screen is fully covered.
					_uiSequence.Insert(0f, overlay.DOFade(1f, 2f).SetEase(Ease.InSine));
					_uiSequence.Insert(2f, overlay.DOFade(1f, 1f).SetEase(Ease.Linear));
					// The music fades out with the overlay, and the link is dropped because the
					// scene is about to change.
					_bgMusicLink.FadeOut(2f);
					_bgMusicLink = null;
				}
				break;

			case TitleUiMode.CONFIRM:
				{
					confirmContainer.OpenAnimation(_uiSequence);
				}
				break;
		}

		_uiSequence.Play();
		return true;
	}

	public void UiActivated()
	{
		switch (_titleUiMode)
		{
			case TitleUiMode.OPTIONS:
				{
					optionsContainer.Activate();
				}
				break;

			case TitleUiMode.LOADGAME:
				{
					// Needs loadGameSceneName to be set before ActivateUi(LOADGAME).
					SceneManager.LoadScene(_loadGameSceneName);
				}
				break;

			case TitleUiMode.CONFIRM:
				{
					confirmContainer.Activate();
				}
				break;
		}

		_locked = false;
	}

	public bool DeactivateUi()
	{
		// Only a non-menu mode can be closed, and only when no transition is running; LOADGAME has
		// no close case.
		if (!titleUiActive || _locked)
			 return false;

		TweenUtils.KillSequence(_uiSequence, false, true);
		_uiSequence = DOTween.Sequence().OnComplete(UiDeactivated);

		switch (_titleUiMode)
		{
			case TitleUiMode.OPTIONS:
				{
					optionsContainer.Deactivate();
					optionsContainer.CloseAnimation(_uiSequence);
				}
				break;

			case TitleUiMode.CONFIRM:
				{
					confirmContainer.Deactivate();
					confirmContainer.CloseAnimation(_uiSequence);
				}
				break;
		}

		_uiSequence.Play();
		// Stays locked until UiDeactivated runs.
		_locked = true;
		return true;
	}

	public void UiDeactivated()
	{
		// Options are saved when that screen closes. An accepted confirm starts a new game instead
		// of returning to the menu.
		switch (_titleUiMode)
		{
			case TitleUiMode.OPTIONS:
				{
					Game.Persistence.Save();
				}
				break;

			case TitleUiMode.CONFIRM:
				{
					if (confirmContainer.confirmed)
					{
						// Lock and mode are reset before LoadNewGame, so during that call
						// titleUiActive is false and ActivateUi is not blocked.
						_locked = false;
						_titleUiMode = TitleUiMode.MENU;
						menu.LoadNewGame();
						return;
					}
				}
				break;
		}

		_locked = false;
		_titleUiMode = TitleUiMode.MENU;
		menu.Activate();
	}

	private Tweener _logoTweener;
	private Sequence _logoSequence;
	private Sequence _uiSequence;

	/// <summary>
	/// Kills the looping logo tweens and any UI sequence so they stop running once the canvas is
	/// destroyed.
	/// </summary>
	private void OnDestroy()
	{
		TweenUtils.KillTweener(_logoTweener, false, true);
		TweenUtils.KillSequence(_logoSequence, false, true);
		TweenUtils.KillSequence(_uiSequence, false, true);
	}
}
