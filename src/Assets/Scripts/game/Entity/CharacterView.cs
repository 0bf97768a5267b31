/*
 * On Start, places one facing view of a character at its parent's origin and, when mirrorView is
 * set, multiplies its X scale by -1 and forces Z to 1; the world's character preview mode skips
 * both.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class CharacterView : MonoBehaviour
{
	public Character character;
	public CharacterViewType viewType;
	public bool mirrorView;
	public CharacterPart centerPart;
	public CharacterPart mainEquipPart;
	public CharacterPart altEquipPart;
	public ParticleEmitter2D particleEmitter;

	private void Start()
	{
		if (Game.Session.World.current != null && Game.Session.World.current.worldDebug.IsCharacterPreviewMode(character))
		{
			return;
		}

		transform.localPosition = Vector3.zero;

		if (mirrorView)
		{
			transform.localScale = new Vector3(transform.localScale.x * -1.0f, transform.localScale.y, 1.0f);
		}
	}
}
