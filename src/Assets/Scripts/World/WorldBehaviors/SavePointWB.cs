/*
 * A save point that the player first activates and can later use to save again or to warp between
 * activated save points. Interacting plays a grab animation, and its step event either activates
 * the point or resaves. Activation adds warpIndex to the player's warpIndexes, saves the current
 * scene and plays the activation cutscene. The alternate interaction clears the warp lists and
 * starts cutsceneWarp. WarpOptions then fills the lists and shows the options, and
 * OnDialogOptionSelected indexes the same lists, so WarpOptions has to run between those two
 * calls. Refresh sets the prompt labels and pulse effects from the player's warp data.
 */
using UnityEngine;

public class SavePointWB : WorldBehavior
{	
	//--------------------------------------------------------------------------
	// PROPERTIES
	//--------------------------------------------------------------------------
	
	public FadePulseGroupFX eyesPulseGroup;
	public FadePulseGroupFX glowPulseGroup;
	public ParticleEmitter2D ballEmitter;
	public ParticleEmitter2D ringEmitter;

	public Cutscene cutsceneActivateTutorial;
	public Cutscene cutsceneActivate;
	public Cutscene cutsceneSave;
	public Cutscene cutsceneWarp;
	public Cutscene cutsceneWarpConfirm;
	public Cutscene cutsceneWarpCancel;

	public WarpPadWB warpPad;
	public int warpIndex;
	public string[] warpScenes;
	public string[] warpDisplayNames;

	public LocalState warpDisableLocalState;
	
	public AudioClipVolPit sfxActivate;
	public AudioClipVolPit sfxSave;
	
	/// <summary>
	/// Parallel to _warpDisplayNames, so the chosen dialog option index is also the index of the
	/// scene to warp to.
	/// </summary>
	private System.Collections.Generic.List<string> _warpScenes = new System.Collections.Generic.List<string>();
	private System.Collections.Generic.List<string> _warpDisplayNames = new System.Collections.Generic.List<string>();
	private int _selectedDialogOption;

	/// <summary>
	/// Guards the one-time check done on the first Update.
	/// </summary>
	private bool _initialUpdate;

	private const string GLOBAL_FLAG_TUTORIAL_COMPLETE = "tutorial_complete";

	//--------------------------------------------------------------------------
	// PRIVATE METHODS
	//--------------------------------------------------------------------------

	protected override void OnStart()
	{
		// WarpOptions and ForceRefresh are registered under these names so they can be invoked by
		// name as actions; each ends by clearing executingAction.
		actionList.Add(ACTION_NAME_WARP_OPTIONS, WarpOptions);
		actionList.Add(ACTION_NAME_FORCE_REFRESH, ForceRefresh);

		Refresh();
	}

	private void Update()
	{
		// On the first frame, Refresh runs again if the warp-disabling state is on, which leaves
		// no WARP prompt for an activated point.
		if(!_initialUpdate)
		{
			_initialUpdate = true;

			if(warpDisableLocalState != null && warpDisableLocalState.state == LocalState.STATE_ON)
				Refresh();
		}
	}
	
	protected override void OnCharacterInteract(Character character)
	{
		character.FaceTowards(transform.position, true, true);
		character.AnimationTrigger(GRAB_ANIM_TRIGGER, true, false);
		
		// The handler unsubscribes itself, so each interaction reacts to only one animation step.
		character.AnimationStepEvent += OnAnimationStepEvent;
	}

	private void OnAnimationStepEvent(Character character)
	{
		character.AnimationStepEvent -= OnAnimationStepEvent;
		
		// Not yet in warpIndexes means this is the first activation; otherwise the point only
		// resaves.
		if(!Game.Session.Player.warpIndexes.Contains(warpIndex))
		{
			Game.Session.Player.warpIndexes.Add(warpIndex);
			// Passing true makes Refresh activate the pulse groups with 1 instead of 0.
			Refresh(true);

			// save point activated
			Game.Session.Player.saveScene = Game.Session.World.GetCurrentSceneName();
			Game.Persistence.SaveGame();

			ballEmitter.Init(false);
			ringEmitter.Init(false);

			// The tutorial variant of the activation cutscene plays while the tutorial-complete
			// flag is still unset.
			if(Game.Session.Player.GetGlobalFlag(GLOBAL_FLAG_TUTORIAL_COMPLETE) == GameFlag.VALUE_NOT_SET)
				Game.Session.Cutscenes.StartCutscene(cutsceneActivateTutorial);
			else
				Game.Session.Cutscenes.StartCutscene(cutsceneActivate);

			Game.Session.Audio.Play(AudioCategory.SOUND, sfxActivate);
		}
		else
		{
			// save point resaved
			
			Game.Session.Player.saveScene = Game.Session.World.GetCurrentSceneName();
			Game.Persistence.SaveGame();

			ballEmitter.Init(false);
			ringEmitter.Init(false);
			
			Game.Session.Cutscenes.StartCutscene(cutsceneSave);
			
			Game.Session.Audio.Play(AudioCategory.SOUND, sfxSave);
		}		
	}

	protected override void OnCharacterAltInteract(Character character)
	{
		// Warping needs this point activated, at least one other activated point, the tutorial
		// flag set and the disabling state not on; otherwise the alternate interaction does
		// nothing.
		if(!Game.Session.Player.warpIndexes.Contains(warpIndex) ||
			Game.Session.Player.warpIndexes.Count <= 1 ||
			Game.Session.Player.GetGlobalFlag(GLOBAL_FLAG_TUTORIAL_COMPLETE) == GameFlag.VALUE_NOT_SET ||
			(warpDisableLocalState != null && warpDisableLocalState.state == LocalState.STATE_ON))
		{
			return;
		}

		character.FaceTowards(transform.position, true, true);

		_warpScenes.Clear();
		_warpDisplayNames.Clear();
		_selectedDialogOption = 0;

		Game.Session.Cutscenes.StartCutscene(cutsceneWarp);
	}
	
	private void WarpOptions()
	{
		// Keeps every activated index except this point's own. For example, with 3 warpScenes,
		// warpIndexes {0, 2} and warpIndex 2, only scene 0 is offered. warpDisplayNames needs at
		// least as many entries as warpScenes.
		for(int i = 0; i < warpScenes.Length; i++)
		{
			if(Game.Session.Player.warpIndexes.Contains(i) && i != warpIndex)
			{
				_warpScenes.Add(warpScenes[i]);
				_warpDisplayNames.Add(warpDisplayNames[i]);
			}
		}
		
		// The dialog gets its own copy of the display-name list.
		Game.Session.gameCanvas.dialogContainer.ShowDialogOptions(0, new System.Collections.Generic.List<string>(_warpDisplayNames), true);
		Game.Session.gameCanvas.dialogContainer.UiDialogOptionSelectedEvent += OnDialogOptionSelected;
	}
	
	private void OnDialogOptionSelected()
	{
		Game.Session.gameCanvas.dialogContainer.UiDialogOptionSelectedEvent -= OnDialogOptionSelected;
		
		// The index is clamped to between -1 and the last warp scene, and a negative value means
		// cancel. With 2 scenes, any index above 1 becomes 1.
		_selectedDialogOption = Mathf.Clamp(Game.Session.gameCanvas.dialogContainer.dialogOptions.activeOptionIndex, -1, _warpScenes.Count - 1);
		
		if(_selectedDialogOption >= 0)
		{
			Game.Session.Player.ClearFollowCharacters(true);
			// The destination is set on the warp pad before the confirm branch starts.
			warpPad.destinationSceneName = _warpScenes[_selectedDialogOption];
			
			Game.Session.Cutscenes.StartBranch(cutsceneWarpConfirm);
		}
		else
		{
			Game.Session.Cutscenes.StartBranch(cutsceneWarpCancel);
		}
		
		executingAction = false;
	}

	private void Refresh(bool anim = false)
	{
		// An unactivated point offers only ACTIVATE, and its pulse groups are left as they are.
		if(!Game.Session.Player.warpIndexes.Contains(warpIndex))
		{
			worldObject.interactionName = PROMPT_LABEL_ACTIVATE;
			worldObject.altInteractionName = null;
		}
		else
		{
			worldObject.interactionName = PROMPT_LABEL_SAVE;

			if(Game.Session.Player.warpIndexes.Count > 1 &&
				Game.Session.Player.GetGlobalFlag(GLOBAL_FLAG_TUTORIAL_COMPLETE) >= 0 &&
				(warpDisableLocalState == null || warpDisableLocalState.state == LocalState.STATE_OFF))
			{
				worldObject.altInteractionName = PROMPT_LABEL_WARP;
			}
			else
			{
				worldObject.altInteractionName = null;
			}

			eyesPulseGroup.Activate(anim ? 1 : 0);
			glowPulseGroup.Activate(anim ? 1 : 0);
		}
	}

	private void ForceRefresh()
	{
		Refresh();
		executingAction = false;
	}
	
	public void CharacterArrival(Character character)
	{
		// Places the character at the primary spawn point, facing east and south.
		character.transform.position = GetSpawnPosition();
		character.SetHorizontalDirection(WorldDirection.EAST, true);
		character.SetVerticalDirection(WorldDirection.SOUTH);
	}
	
	//--------------------------------------------------------------------------
	// PUBLIC METHODS
	//--------------------------------------------------------------------------
	
	public Vector3 GetSpawnPosition(bool secondary = false)
	{
		// For a point at (10, 5, 0), the spawn is (9.5, 4.5, 0), and the secondary spawn is (9,
		// 4.75, 0).
		Vector3 offset = new Vector3(-0.5f, -0.5f, 0);

		if(secondary)
			offset += new Vector3(-0.5f, 0.25f, 0);

		return transform.position + offset;
	}

	//--------------------------------------------------------------------------

	private const string ACTION_NAME_WARP_OPTIONS = "warp_options";
	private const string ACTION_NAME_FORCE_REFRESH = "force_refresh";
	private const string GRAB_ANIM_TRIGGER = "grab";

	private const string PROMPT_LABEL_ACTIVATE = "ACTIVATE";
	private const string PROMPT_LABEL_SAVE = "SAVE";
	private const string PROMPT_LABEL_WARP = "WARP";
}
