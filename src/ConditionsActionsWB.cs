/*
 * Runs its list of game conditions and actions through the session logic, either when a character
 * interacts or when the linked item recipient reports received items, then raises ExecutedEvent.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConditionsActionsWB : WorldBehavior
{
	public delegate void ConditionsActionsWBDelegate();


	public event ConditionsActionsWBDelegate ExecutedEvent;


	public bool faceTowards;
	public ItemRecipientWB itemRecipient;

	[HideInInspector]
	public List<GameConditionsActions> conditionsActionsList = new List<GameConditionsActions>();


	protected override void OnStart()
	{
		if (itemRecipient != null)
		{
			// Subscribed here and removed in Destructor so the recipient stops calling into this
			// behaviour once it is destroyed.
			itemRecipient.ItemsReceivedEvent += ExecuteConditionsActions;
		}
	}

	protected override void OnCharacterInteract(Character character)
	{
		if (faceTowards) character.FaceTowards(transform.position, true);
		ExecuteConditionsActions();
	}

	private void ExecuteConditionsActions()
	{
		Game.Session.Logic.ExecuteConditionsActionsList(conditionsActionsList);

		if (ExecutedEvent != null) ExecutedEvent();
	}

	protected override void Destructor()
	{
		if (itemRecipient != null)
		{
			itemRecipient.ItemsReceivedEvent -= ExecuteConditionsActions;
		}
	}
}
