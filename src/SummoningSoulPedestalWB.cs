/*
 * Keeps a pedestal that holds at most one item, placed from the player's inventory and shown as a
 * collectable attached to the pedestal. Occupancy is kept in playerData: state 1 with the item's
 * id in secondaryState, or state 0 with -1 when empty. Placing or removing the item raises
 * SummoningSoulPedestalChangedEvent, except when OnStart restores a saved item.
 */
using UnityEngine;

public class SummoningSoulPedestalWB : WorldBehavior
{
	public delegate void SummoningSoulPedestalWBDelegate();



	public ItemRecipientWB itemRecipient;

	private CollectableWB _collectable;



	public event SummoningSoulPedestalWBDelegate SummoningSoulPedestalChangedEvent;



	protected override void OnStart()
	{
		if(worldObject.playerData.state == 1)
		{
			SpawnCollectable(Game.Data.Items.Get(worldObject.playerData.secondaryState), true);
		}


		itemRecipient.ItemsReceivedEvent += OnItemsReceived;
	}



	private void OnItemsReceived()
	{
		// An occupied pedestal ignores deliveries. Otherwise one unit of the first received item
		// is taken from the inventory.
		if(worldObject.playerData.state != 0)
		{
			return;
		}


		ItemDefinition itemDef = itemRecipient.receivedItemDefs[0];
		Game.Session.Player.RemoveInventoryItem(itemDef, 1);
		SpawnCollectable(itemDef);

		Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxItemPlace, false);
	}



	private void SpawnCollectable(ItemDefinition itemDef, bool initing = false)
	{
		_collectable = CollectableWB.Instantiate(Game.Session.prefabLibrary.collectable);
		_collectable.itemDefinition = itemDef;
		_collectable.useAltAnimation = true;
		// The collectable becomes a child of the pedestal, sorted above it and lifted 0.295 up.
		// The collider offset of -0.275 then moves its pickup area back down toward the pedestal.
		_collectable.worldObject.AttachToParent(worldObject, 0);
		_collectable.worldObject.childSortIndex = 1;
		_collectable.transform.localPosition = new Vector3(0.0f, 0.295f, 0.0f);
		Collider2D collider = _collectable.GetComponent<Collider2D>();

		if(collider != null)
		{
			collider.offset = new Vector2(0.0f, -0.275f);
		}

		_collectable.CollectEvent += OnCollectableCollect;

		worldObject.playerData.UpdateState(1, transform.position);
		worldObject.playerData.secondaryState = itemDef.id;
		canInteract = false;


		// During the restore from OnStart no change is announced, so listeners only hear about
		// real placements and removals.
		if(!initing)
		{
			if(SummoningSoulPedestalChangedEvent != null)
			{
				SummoningSoulPedestalChangedEvent();
			}
		}
	}



	private void ClearCollectable(bool destroyCollectable = false)
	{
		// Clearing an empty pedestal does nothing, so a null _collectable is never dereferenced.
		if(worldObject.playerData.state != 1)
		{
			return;
		}


		_collectable.CollectEvent -= OnCollectableCollect;

		if(destroyCollectable)
		{
			Destroy(_collectable.gameObject);
		}

		_collectable = null;


		worldObject.playerData.UpdateState(0, transform.position);
		worldObject.playerData.secondaryState = -1;
		canInteract = true;


		if(SummoningSoulPedestalChangedEvent != null)
		{
			SummoningSoulPedestalChangedEvent();
		}
	}



	private void OnCollectableCollect(bool characterIsPlayer)
	{
		ClearCollectable();
	}



	protected override void Destructor()
	{
		// _collectable is null whenever the pedestal is empty, so only a held item is unhooked.
		if(_collectable != null)
		{
			_collectable.CollectEvent -= OnCollectableCollect;
		}

		itemRecipient.ItemsReceivedEvent -= OnItemsReceived;
	}
}
