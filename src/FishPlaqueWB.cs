/*
 * Shows the fish sprite on the plaque at start when its saved state is above 0 or autoComplete is
 * set; otherwise the sprite is left unchanged.
 */
using UnityEngine;

public class FishPlaqueWB : WorldBehavior {
	public WorldObject fishItem = null;
	public ItemDefinition fishItemDefinition = null;
	public Sprite fishSprite = null;
	public bool autoComplete = false;
	
	
	//====================================================================================================
	// Behaviors
	//====================================================================================================
	protected override void OnStart() {
		if (worldObject.playerData.state > 0 || autoComplete == true) {
			fishItem.spriteRenderer.sprite = fishSprite;
		}
	}
}
