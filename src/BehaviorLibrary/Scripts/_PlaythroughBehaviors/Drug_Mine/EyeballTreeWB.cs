/*
 * Drives an eyeball tree whose eye slots empty as its persisted state rises and whose lids blink
 * at random intervals. Refresh mirrors the state into a global flag, the alternate "GIVE"
 * interaction and the visibility of each slot; it runs at start, as the "refresh" action, and
 * after every execution of the linked ConditionsActionsWB.
 */
using UnityEngine;
public class EyeballTreeWB : WorldBehavior
{
	// Constants.
	private const string ACTION_NAME_REFRESH = "refresh";
	
	// Public.
	public WorldObject[] eyeSlots;
	/// <summary>
	/// Lid sprite whose alpha is switched between 1 (closed) and 0 (open) to blink.
	/// </summary>
	public WorldObject eyeLids;
	public ConditionsActionsWB conditionsActions;
	public string globalFlag;
	
	private bool _lidsClosed;
	private float _blinkTimestamp;
	/// <summary>
	/// Seconds to wait before the next lid toggle: 0.2 s while closed, a random 0.5–3.5 s while
	/// open.
	/// </summary>
	private float _blinkDuration;
	
	
	// ----------------------------------------------
	// Init
	// ----------------------------------------------
	protected override void OnStart()
	{
		actionList.Add(ACTION_NAME_REFRESH, Refresh);
		_lidsClosed = false;
		_blinkTimestamp = Game.Session.Lifetime(true);
		_blinkDuration = Random.Range(0.5f, 3.5f);
		
		conditionsActions.ExecutedEvent += Refresh;
		// Applies the loaded state at once instead of waiting for the first action.
		Refresh();
	}
	
	private void Update()
	{
		if (Game.Session.Lifetime(true) - _blinkTimestamp >= _blinkDuration)
		{
			if (!_lidsClosed)
			{
				eyeLids.spriteRenderer.color = ColorUtils.ColorAlpha(eyeLids.spriteRenderer.color, 1f);
				_blinkDuration = 0.2f;
			}
			else
			{
				eyeLids.spriteRenderer.color = ColorUtils.ColorAlpha(eyeLids.spriteRenderer.color, 0f);
				_blinkDuration = Random.Range(0.5f, 3.5f);
			}
			
			_lidsClosed = !_lidsClosed;
			_blinkTimestamp = Game.Session.Lifetime(true);
		}
	}
	
	
	// ----------------------------------------------
	// Flavour
	// ----------------------------------------------
	private void Refresh()
	{
		Game.Session.Player.SetGlobalFlag(globalFlag, worldObject.playerData.state);
		
		// "GIVE" is offered only for states 1 to 4; any other state clears it.
		if (worldObject.playerData.state >= 1 && worldObject.playerData.state <= 4)
			conditionsActions.worldObject.altInteractionName = "GIVE";
		else
			conditionsActions.worldObject.altInteractionName = string.Empty;
		
		for (int a = 0; a < eyeSlots.Length; a++)
		{
			// Slot a is hidden when state - 1 > a: state 3 hides slots 0 and 1 and shows the rest,
			// while states 0 and 1 show every slot.
			if (worldObject.playerData.state - 1 > a)
				eyeSlots[a].spriteRenderer.color = ColorUtils.ColorAlpha(eyeSlots[a].spriteRenderer.color, 0f);
			else
				eyeSlots[a].spriteRenderer.color = ColorUtils.ColorAlpha(eyeSlots[a].spriteRenderer.color, 1f);
		}
		
		// Clears the flag so the behaviour can accept its next action.
		executingAction = false;
	}
	
	
	// ----------------------------------------------
	// Destroy
	// ----------------------------------------------
	protected override void Destructor()
	{
		conditionsActions.ExecutedEvent -= Refresh;
	}
}
