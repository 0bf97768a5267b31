/*
 * Watches a set of totem poles and treats the puzzle as solved once every head on every pole holds
 * the item listed for its slot in that pole's order. When that happens it locks all poles, sets a
 * scene flag and plays a cutscene. Start subscribes to each pole's change event only while the
 * flag is unset, and each change re-checks every pole. GetTotemSprite looks up a sprite by item id
 * in the head-info table.
 */
using UnityEngine;

/// <summary>
/// Solved when every totem pole holds its totem item order
/// </summary>
public class TotemPolesLogic : MonoBehaviour
{
	const string SCENE_FLAG_TOTEMS_COMPLETE = "totems_complete";

	public TotemPoleWB[] totemPoles;
	public TotemPolesLogicTotemHeadInfo[] totemHeadInfos;
	public Cutscene solvedCutscene;

	void Start()
	{
		// A set flag means the puzzle was solved before, so no pole handler is hooked up.
		if( Game.Session.Player.IsSceneFlagSet( null, SCENE_FLAG_TOTEMS_COMPLETE ) ) return;

		for( int i = 0; i < totemPoles.Length; i++ ) {
			totemPoles[i].TotemPoleChangedEvent += OnTotemPoleChanged;
		}
	}

	public Sprite GetTotemSprite( int index )
	{
		for( int i = 0; i < totemHeadInfos.Length; i++ ) {
			if( totemHeadInfos[i].totemItemDefinition != null && totemHeadInfos[i].totemItemDefinition.id == index ) {
				return totemHeadInfos[i].totemSprite;
			}
		}

		return null;
	}

	void OnTotemPoleChanged( TotemPoleWB totemPole )
	{
		if( Game.Session.Player.IsSceneFlagSet( null, SCENE_FLAG_TOTEMS_COMPLETE ) ) return;

		bool solved = true;
		for( int i = 0; i < totemPoles.Length && solved; i++ ) {
			for( int j = 0; j < totemPoles[i].totemHeads.Length; j++ ) {
				// Heads past the end of the order list must be empty: with two ordered items and
				// three heads, the third head matches only when it holds no item.
				ItemDefinition orderItem = j < totemPoles[i].totemItemOrder.Length ? totemPoles[i].totemItemOrder[j] : null;
				if( totemPoles[i].totemHeads[j].GetTotemItem() != orderItem ) {
					solved = false;
					break;
				}
			}
		}

		// The instantPuzzles debug setting accepts any pole change as a solve.
		if( solved || Game.Session.World.current.worldDebug.instantPuzzles ) {
			// Lock the poles
			for( int i = 0; i < totemPoles.Length; i++ ) {
				// Each pole's saved state is set to 1 at its current position, then refreshed to
				// show it.
				totemPoles[i].worldObject.playerData.UpdateState( 1, totemPoles[i].transform.position );
				totemPoles[i].Refresh();
			}

			Game.Session.Player.SetSceneFlag( null, SCENE_FLAG_TOTEMS_COMPLETE );
			Game.Session.Cutscenes.StartCutscene( solvedCutscene );
		}
	}

	void OnDestroy()
	{
		for( int i = 0; i < totemPoles.Length; i++ ) {
			totemPoles[i].TotemPoleChangedEvent -= OnTotemPoleChanged;
		}
	}
}
