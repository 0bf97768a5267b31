using DG.Tweening;

public class WaterValveWB : WorldBehavior
{
	//1 - Animate Grabbing Valve
	private const string GRAB_ANIM_TRIGGER = "grab";
	
	//
	public WorldObject			valveWheel;
	/// <summary>
	/// Played with pitch randomised within 0.1 of its set pitch.
	/// </summary>
	public AudioClipVolPit 		sfxValveTurn;
	/// <summary>
	/// Checked after each turn finishes; once its scene flag is set, the valve stays
	/// non-interactive.
	/// </summary>
	public WaterValveLogic		disableLogic;
	
	//
	public delegate void WaterValveWBDelegate(WaterValveWB waterValve);
	/// <summary>
	/// Raised as soon as the turn starts, not when the rotation finishes.
	/// </summary>
	public event WaterValveWBDelegate	WaterValveTurnedEvent;
	private Sequence					_valveSequence;
	
	//
	//Unity Functions
	//
	protected override void OnStart() //init
	{
	}
	
	//
	//World Object Action/Event Functions. These function call on actions sent from the cutscene, also events such as a player interacting, reaching, etc.
	//
	
	//2 - Fires when a character interacts with the water valve
	protected override void OnCharacterInteract(Character character)
	{
		//Disable input
		canInteract = false;

		//Player Face Valve
		character.FaceTowards(this.transform.position);
		character.AnimationTrigger(GRAB_ANIM_TRIGGER);
		
		//Turn the wheel circle
		TweenUtils.KillSequence(_valveSequence);
		// The wheel turns from 0.25s to 0.75s; input returns only on completion, so turns cannot
		// overlap.
		_valveSequence = DOTween.Sequence().OnComplete(OnTurnAnimationComplete); 
		
		//Rotate 90 degrees counterclockwise
		_valveSequence.Insert (0.25f, valveWheel.transform.DOLocalRotate( new UnityEngine.Vector3(0,0,90.0f), 0.5f, RotateMode.LocalAxisAdd).SetEase(Ease.InOutSine) );
		
		//Play animation
		_valveSequence.Play();
		
		//Play sound
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxValveTurn.clip, sfxValveTurn.volume, UnityEngine.Random.Range(sfxValveTurn.pitch - 0.1f, sfxValveTurn.pitch + 0.1f));
		
		//Dispatch event when valve is turned
		if(WaterValveTurnedEvent != null) WaterValveTurnedEvent(this);		
	}
	
	//
	private void OnTurnAnimationComplete()
	{
		//Allow interacting again unless the disable flag is set
		if(!(Game.Session.Player.IsSceneFlagSet(disableLogic.sceneName, disableLogic.sceneFlagName))) canInteract = true;
	}

	//
	//Destructor
	//
	protected override void Destructor()
	{
		TweenUtils.KillSequence(_valveSequence);
	}
}
