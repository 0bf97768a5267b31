/*
 * Runs at most one cutscene at a time as a set of concurrent CutsceneBranch objects, starting with
 * the cutscene itself and growing as branches start others. StartCutscene records background music
 * volumes, opens the dialog UI and creates the root branch once that UI reports it is active.
 * Update polls every live branch each frame, and branches report back through EndBranch,
 * IsBranchComplete and UseCharacter/UseNpc, which pause characters for the cutscene. When no
 * branches remain the lists are cleared and OnCutsceneComplete fades out cutscene music and resets
 * camera, collider and UI.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CutsceneManager
{
	public delegate void CutsceneDelegate();
	public event CutsceneDelegate CutsceneEndingEvent;

    private Cutscene _activeCutscene;
    private Dictionary<Cutscene, CutsceneBranch> _activeBranches = new Dictionary<Cutscene, CutsceneBranch>();
    private List<Cutscene> _completeBranches = new List<Cutscene>();
    private List<CharacterDefinition> _usedCharacterDefs = new List<CharacterDefinition>();
    private List<Npc> _usedNpcs = new List<Npc>();
	private Dictionary<AudioLink, float> _backgroundMusic = new Dictionary<AudioLink, float>();
	private Dictionary<AudioClip, AudioLink> _cutsceneMusic = new Dictionary<AudioClip, AudioLink>();
	private List<int> _optionSelections = new List<int>();
	/// <summary>
	/// Settable only from outside; CutsceneEndingEvent fires at the end only if this was set during
	/// the cutscene, and it is reset on start and on completion.
	/// </summary>
	private bool _earnedBadge;

	public Dictionary<AudioLink, float> backgroundMusic
	{
		get { return _backgroundMusic; }
	}

	public Dictionary<AudioClip, AudioLink> cutsceneMusic
	{
		get { return _cutsceneMusic; }
	}

	public List<int> optionSelections
	{
		get { return _optionSelections; }
	}

	public bool earnedBadge
	{
		set { _earnedBadge = value; }
	}
	
	public void Update()
	{
		// While the canvas is locked no branch checks run.
		if (!IsCutsceneActive() || Game.Session.gameCanvas.locked)
		{
			return;
		}

		// Keys are copied first because branch updates can add branches through BRANCH_START or
		// remove them through EndBranch; new branches are first updated next frame.
		List<Cutscene> cachedKeys = new List<Cutscene>(_activeBranches.Keys);

		//Dictionary can be modified during Update.
		foreach (Cutscene cutscene in cachedKeys)
		{
			_activeBranches[cutscene].Update();
		}

		if (_activeBranches.Count == 0 &&
            _earnedBadge &&
            CutsceneEndingEvent != null)
        {
            CutsceneEndingEvent();
        }

		// Clearing _activeCutscene makes IsCutsceneActive false, so this shutdown runs once; the
		// completion of the animation from DialogWith with no characters triggers
		// OnCutsceneComplete.
		if (_activeBranches.Count == 0)
		{
			_activeCutscene = null;
			_completeBranches.Clear();
            _usedCharacterDefs.Clear();
            _usedNpcs.Clear();

			Game.Session.gameCanvas.dialogContainer.UiAnimationCompleteEvent += OnCutsceneComplete;
			Game.Session.gameCanvas.dialogContainer.DialogWith(null, -1, null, -1);
		}
	}

	public void StartCutscene(Cutscene cutscene)
	{
		// Ignored while paused, while any cutscene runs, or for a cutscene without steps.
		if (Game.Session.paused || IsCutsceneActive() || cutscene.steps.Count == 0)
		{
			return;
		}

		_activeCutscene = cutscene;
        _activeBranches.Clear();
        _completeBranches.Clear();
        _usedCharacterDefs.Clear();
        _usedNpcs.Clear();
		_backgroundMusic.Clear();
		_cutsceneMusic.Clear();
		_optionSelections.Clear();
		_earnedBadge = false;

		// Original volumes are kept so BACKGROUND_MUSIC steps can scale from them.
		foreach (AudioLink audLink in Game.Session.World.backgroundMusic.Values)
		{
			_backgroundMusic.Add(audLink, audLink.currentVolume);
		}

		Game.Session.gameCanvas.UiActivatedEvent += OnCutsceneStarted;
		Game.Session.gameCanvas.ActivateUi(UiMode.DIALOG);
		
        Game.Session.playerAvatar.character.circleCollider.isTrigger = true;
    }

	private void OnCutsceneStarted()
	{
		Game.Session.gameCanvas.UiActivatedEvent -= OnCutsceneStarted;

		// The root branch is keyed by the cutscene itself and runs its first step inside the
		// constructor.
		_activeBranches.Add(_activeCutscene, new CutsceneBranch(_activeCutscene));
	}

	private void OnCutsceneComplete()
	{
		Game.Session.gameCanvas.dialogContainer.UiAnimationCompleteEvent -= OnCutsceneComplete;

		foreach (AudioLink audLink in _cutsceneMusic.Values)
		{
			audLink.FadeOut(0.0f);
		}

		_backgroundMusic.Clear();
		_cutsceneMusic.Clear();
		_optionSelections.Clear();
		_earnedBadge = false;

		if (!Game.Session.gameCamera.isPlayerTarget)
		{
			Game.Session.gameCamera.SetCameraTarget(null, 0.0f, Ease.Linear);
		}
		
        Game.Session.playerAvatar.character.circleCollider.isTrigger = false;

        Game.Session.gameCanvas.DeactivateUi();
	}

	public bool IsCutsceneActive(Cutscene cutscene = null)
	{
		if (cutscene == null)
		{
			return _activeCutscene != null;
		}

		return _activeCutscene == cutscene;
	}

	public bool IsBranchActive(Cutscene cutscene)
	{
		return IsCutsceneActive() && _activeBranches.ContainsKey(cutscene);
	}

	public bool IsBranchComplete(Cutscene cutscene)
	{
		return IsCutsceneActive() && _completeBranches.Contains(cutscene);
	}
	
	public bool HasActiveBranch()
	{
		return IsCutsceneActive() && _activeBranches.Count > 0;
	}
	
	public void StartBranch(Cutscene cutscene)
	{
		// Each branch runs at most once per cutscene, since completed branches stay listed until
		// the cutscene ends.
		if (IsBranchActive(cutscene) || IsBranchComplete(cutscene) || cutscene.steps.Count == 0)
		{
			return;
		}
		
		_activeBranches.Add(cutscene, new CutsceneBranch(cutscene));
	}

	public void EndBranch(Cutscene cutscene)
	{
		if (!IsBranchActive(cutscene))
		{
			return;
		}

		_activeBranches.Remove(cutscene);
		_completeBranches.Add(cutscene);
	}

    public void UseCharacter(CharacterDefinition characterDef)
    {
        if (!IsCutsceneActive() || characterDef == null || _usedCharacterDefs.Contains(characterDef))
        {
            return;
        }

        // The player's own character is recorded but never paused.
        if (Game.Session.Characters.IsCharacterInScene(characterDef) && characterDef != Game.Session.playerAvatar.character.definition)
        {
            Game.Session.Characters.GetCharacter(characterDef).AttemptCharacterPause();
        }

        _usedCharacterDefs.Add(characterDef);
    }

    public void UseNpc(Npc npc)
    {
        if (!IsCutsceneActive() || npc == null || _usedNpcs.Contains(npc))
        {
            return;
        }

        npc.character.AttemptCharacterPause();
        _usedNpcs.Add(npc);
    }
}
