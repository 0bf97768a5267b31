using UnityEngine;

// Takes fire from a lit torch and carries it to light unlit ones
public class EquipTorch : Equip
{
	private const string TORCH_ANIM_TRIGGER = "torch";
	private const float REACH_RADIUS = 0.75f;

	private bool _lit;
	private TorchWB _torch;

	protected override void Use()
	{
		_torch = null;

		Collider2D[] colliders = Physics2D.OverlapCircleAll(character.transform.position, REACH_RADIUS);
		for (int i = 0; i < colliders.Length && _torch == null; i++)
		{
			TorchWB torch = colliders[i].GetComponent<TorchWB>();

			// Unlit torch takes fire from a lit one, lit torch lights an unlit one
			if (torch != null && torch.lightsOn != _lit)
			{
				_torch = torch;
			}
		}

		if (_torch == null)
		{
			return;
		}

		beingUsed = true;
		character.FaceTowards(_torch.transform.position, true, false);
		character.AnimationTrigger(TORCH_ANIM_TRIGGER);
	}

	protected override void Step()
	{
		beingUsed = false;

		if (_torch == null)
		{
			return;
		}

		if (_lit)
		{
			_torch.ToggleLights(true);
		}
		else
		{
			_lit = true;
		}
		_torch = null;

		Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchLit);
	}
}
