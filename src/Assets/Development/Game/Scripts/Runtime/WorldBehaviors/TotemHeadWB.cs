using UnityEngine;

/// <summary>
/// A single head of a totem pole
/// </summary>
public class TotemHeadWB : WorldBehavior
{
	public TotemPoleWB totemPole;

	public int initialTotemId;

	protected override void OnAwake()
	{
		// Set initial totem id on start
		if( worldObject.playerData.state == 0 ) {
			// An id of 0 or less keeps the saved secondaryState.
			if( initialTotemId > 0 ) {
				worldObject.playerData.secondaryState = initialTotemId;
			}

			// State 1 marks the initial id as applied, so it is not reapplied when saved data
			// reloads.
			worldObject.playerData.UpdateState( 1, transform.position );
		}
	}

	protected override void OnStart()
	{
		Refresh();
	}

	public void Refresh()
	{
		// Visual feedback for totem id
		worldObject.spriteRenderer.sprite = totemPole.totemPolesLogic.GetTotemSprite( worldObject.playerData.secondaryState );
	}

	public ItemDefinition GetTotemItem()
	{
		// -1 marks an empty head.
		if( worldObject.playerData.secondaryState > -1 ) {
			return Game.Data.Items.Get( worldObject.playerData.secondaryState );
		}
		return null;
	}
}
