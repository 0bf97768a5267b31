/*
 * Mirrors the pedestal's held item on a row of orbs. Refresh looks the held item up in itemInfos
 * and, on a match, colours each orb from orbColorInfos; with no match or an empty pedestal the
 * orbs are hidden. At start the orbs are set instantly. On each pedestal change event the fade is
 * animated and a glow-on or glow-off sound plays.
 */
using UnityEngine;
using DG.Tweening;

public class SummoningSoulTabletWB : WorldBehavior
{
	public SummoningSoulPedestalWB pedestal;
	public WorldObject glowLines;
	public WorldObject glow;
	public WorldObject[] orbInners;
	public WorldObject[] orbGlows;
	public SummoningSoulTabletWBOrbColorInfo[] orbColorInfos;
	public SummoningSoulTabletWBItemInfo[] itemInfos;
	public AudioClipVolPit sfxGlowOn;
	public AudioClipVolPit sfxGlowOff;

	/// <summary>
	/// Whether the orbs are currently lit; this lets the glow-off sound play only when they were
	/// on.
	/// </summary>
	private bool _isGlowing;
	private Sequence _soulSequence;
	/// <summary>
	/// Handle to the last glow sound. It is cut off before a new one starts, so two glow sounds
	/// never overlap.
	/// </summary>
	private AudioLink _glowAudioLink;



	protected override void OnStart()
	{
		pedestal.SummoningSoulPedestalChangedEvent += OnPedestalChanged;
		Refresh();
	}



	public void Refresh(bool animate = false)
	{
		TweenUtils.KillSequence(_soulSequence, true, true);
		// Item definitions are matched by reference. The index stays -1 when the pedestal is empty
		// or its item has no entry.
		int itemInfoIndex = -1;

		if(pedestal.worldObject.playerData.state > 0)
		{
			ItemDefinition itemDef = Game.Data.Items.Get(pedestal.worldObject.playerData.secondaryState);

			for(int i = 0; i < itemInfos.Length; i++)
			{
				if(itemDef == itemInfos[i].itemDefinition)
				{
					itemInfoIndex = i;
					break;
				}
			}
		}


		if(!animate)
		{
			if(itemInfoIndex != -1)
			{
				SummoningSoulTabletWBItemInfo itemInfo = itemInfos[itemInfoIndex];

				for(int i = 0; i < orbInners.Length; i++)
				{
					// Orb i takes its colour entry from orbColorIndexes[i]; for example,
					// orbColorIndexes {2,0,1} gives orb 0 entry 2 of orbColorInfos. orbGlows and
					// each orbColorIndexes must be at least as long as orbInners.
					orbInners[i].spriteRenderer.sprite = orbColorInfos[itemInfo.orbColorIndexes[i]].orbSprite;
					orbInners[i].spriteRenderer.color = orbInners[i].spriteRenderer.color.ColorAlpha(0.8f);
					orbGlows[i].spriteRenderer.color = orbColorInfos[itemInfo.orbColorIndexes[i]].glowColor;
				}


				_isGlowing = true;
			}
			else
			{
				for(int i = 0; i < orbInners.Length; i++)
				{
					orbInners[i].spriteRenderer.color = orbInners[i].spriteRenderer.color.ColorAlpha(0.0f);
					orbGlows[i].spriteRenderer.color = Color.clear;
				}


				_isGlowing = false;
			}
		}
		else
		{
			_soulSequence = DOTween.Sequence();

			if(itemInfoIndex != -1)
			{
				SummoningSoulTabletWBItemInfo itemInfo = itemInfos[itemInfoIndex];

				for(int i = 0; i < orbInners.Length; i++)
				{
					orbInners[i].spriteRenderer.sprite = orbColorInfos[itemInfo.orbColorIndexes[i]].orbSprite;
					// The glow starts transparent in the target colour and fades to that colour's
					// own alpha over 0.25–1.25 s, while the inner fades to 0.8.
					orbGlows[i].spriteRenderer.color = orbColorInfos[itemInfo.orbColorIndexes[i]].glowColor.ColorAlpha(0.0f);
					_soulSequence.Insert(0.25f, orbInners[i].spriteRenderer.DOFade(0.8f, 1.0f).SetEase(Ease.InCubic));
					_soulSequence.Insert(0.25f, orbGlows[i].spriteRenderer.DOFade(orbColorInfos[itemInfo.orbColorIndexes[i]].glowColor.a, 1.0f).SetEase(Ease.InCubic));
				}


				if(_glowAudioLink != null && _glowAudioLink.audioSource != null)
				{
					_glowAudioLink.FadeOut(0.0f);
					_glowAudioLink = null;
				}

				_glowAudioLink = Game.Session.Audio.Play(AudioCategory.SOUND, sfxGlowOn, false);
				_isGlowing = true;
			}
			else
			{
				for(int i = 0; i < orbInners.Length; i++)
				{
					// Turning off waits 0.5 s, then fades both the inner and the glow to zero over
					// 0.75 s.
					_soulSequence.Insert(0.5f, orbInners[i].spriteRenderer.DOFade(0.0f, 0.75f).SetEase(Ease.OutCubic));
					_soulSequence.Insert(0.5f, orbGlows[i].spriteRenderer.DOFade(0.0f, 0.75f).SetEase(Ease.OutCubic));
				}


				if(_isGlowing)
				{
					if(_glowAudioLink != null && _glowAudioLink.audioSource != null)
					{
						_glowAudioLink.FadeOut(0.0f);
						_glowAudioLink = null;
					}

					_glowAudioLink = Game.Session.Audio.Play(AudioCategory.SOUND, sfxGlowOff, false);
				}


				_isGlowing = false;
			}


			_soulSequence.Play();
		}
	}



	private void OnPedestalChanged()
	{
		Refresh(true);
	}



	protected override void Destructor()
	{
		TweenUtils.KillSequence(_soulSequence, false, true);
		pedestal.SummoningSoulPedestalChangedEvent -= OnPedestalChanged;
	}
}
