/*
 * Sorts and fades one sprite of a character. In every LateUpdate, and whenever the owning
 * Character fires FaceDirectionChangeEvent, it sets its sorting order to the character's sortOrder
 * plus its bumped index and scales its original alpha by the character's alpha.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class CharacterPart : MonoBehaviour
{
	public CharacterView characterView;
	public int characterSortIndex;
	public WorldLightFX glowLightPart;
	public bool isWorldLight;

	private SpriteRenderer _spriteRenderer;
	private Color _partColor;
	private float _origAlpha;
	private int _sortIndexBump;

	// Properties
	public SpriteRenderer spriteRenderer
	{
		get { return _spriteRenderer; }
	}

	public int bumpedSortIndex
	{
		get { return characterSortIndex + _sortIndexBump; }
	}

	// Event handlers
	private void Awake()
	{
		_spriteRenderer = GetComponent<SpriteRenderer>();
		_partColor = _spriteRenderer.color;
		_origAlpha = _partColor.a;
		_sortIndexBump = 0;

		// Parts ranked above the center part move up one, leaving a free slot just above it.
		// Example: center index 3 and a part at 4 give 5, so the center+1 order used by
		// Character.GetCenterSortIndex stays unused.
		if (characterView.centerPart != null && characterSortIndex > characterView.centerPart.characterSortIndex)
		{
			_sortIndexBump = 1;
		}
	}

	private void Start()
	{
		if (characterView.character.notAffectedByLight)
		{
			// Characters not affected by light swap to the particles material.
			_spriteRenderer.material = Game.Session.prefabLibrary.particlesMaterial;
		}

		characterView.character.FaceDirectionChangeEvent += OnFaceDirectionChange;
	}

	private void LateUpdate()
	{
		Refresh();
	}

	// Event handlers
	private void OnFaceDirectionChange()
	{
		Refresh();
	}

	// Public methods
	public void Refresh()
	{
		_spriteRenderer.sortingOrder = characterView.character.sortOrder + bumpedSortIndex;

		if (!isWorldLight)
		{
			// World-light parts keep their own alpha, and the color is reassigned only when the
			// value actually differs.
			if (_spriteRenderer.color.a != (_origAlpha * characterView.character.alpha))
			{
				_partColor.a = _origAlpha * characterView.character.alpha;
				_spriteRenderer.color = _partColor;
			}
		}
	}

	private void OnDestroy()
	{
		characterView.character.FaceDirectionChangeEvent -= OnFaceDirectionChange;
	}
}
