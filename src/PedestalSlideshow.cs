/*
 * Plays a tap-to-skip slideshow for one pedestal set, then marks the pedestal found and wins the
 * level. Begin picks the slide list and starts PlaySlideshow, which shows an intro card, then each
 * slide on a UIToolkit built for its texture atlas, then an outro card. Running fades are tracked
 * in playingAnimations so End can stop them. continuePlaying is checked after every wait so End
 * can cut the show short, and a tap clears wait to skip the current delay.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PedestalSlideshow : MonoBehaviour
{
	/// <summary>
	/// Atlas that holds the intro/outro card and the outro overlay.
	/// </summary>
	private const string miscelaneousAtlas = "Pedestal_Misc";
	/// <summary>
	/// Card sprite shared by the intro and outro; each gets an overlay sprite parented to it.
	/// </summary>
	private const string introSlide = "introOutro.png";
	private const string outroText = "outro.png";
	
	/// <summary>
	/// Each value keys a list in slideSets; a value with no entry makes Begin throw
	/// KeyNotFoundException.
	/// </summary>
	public enum SetSlides {DarkForest, DarkCity, Moon, Desert};
	public SetSlides currentSlides;
	/// <summary>
	/// The durations are in seconds. The two delays use realtimeSinceStartup, so they keep running
	/// when Time.timeScale is 0.
	/// </summary>
	public float fadeDuration = 0.5f;
	public float slideDuration = 3.0f;
	public float textDuration = 1.0f;
	
	/// <summary>
	/// Toolkit for the current slide. It starts as this object's own UIToolkit and is destroyed and
	/// replaced whenever a slide needs another atlas.
	/// </summary>
	private UIToolkit _manager;
	private ToolkitSlideMap[] slides;
	
	private class ToolkitSlideMap
	{
		public string toolkitName;
		public string slideName;
		
		public ToolkitSlideMap(string toolkitName, string slideName)
		{
			this.toolkitName = toolkitName;
			this.slideName = slideName;
		}
	}
	
	/// <summary>
	/// Entry 0 of each set is the overlay on the intro card, and introSlide is loaded from entry
	/// 0's atlas. Later entries play in order, and consecutive entries with the same atlas share
	/// one toolkit.
	/// </summary>
	private static readonly Dictionary<SetSlides, ToolkitSlideMap[]> slideSets = new Dictionary<SetSlides, ToolkitSlideMap[]>()
	{
		{SetSlides.DarkForest, new ToolkitSlideMap[] {
			new ToolkitSlideMap(miscelaneousAtlas, "darkWorld_intro.png"),
			new ToolkitSlideMap("Pedestal_DarkWorldAtlas", "darkWorld_01.png"),
			new ToolkitSlideMap("Pedestal_DarkWorldAtlas", "darkWorld_02.png"),
			new ToolkitSlideMap("Pedestal_DarkWorldAtlas2", "darkWorld_03.png"),
			new ToolkitSlideMap("Pedestal_DarkWorldAtlas2", "darkWorld_04.png"),
			new ToolkitSlideMap("Pedestal_DarkWorldAtlas3", "darkWorld_05.png"),
			new ToolkitSlideMap("Pedestal_DarkWorldAtlas3", "darkWorld_06.png"),
			new ToolkitSlideMap("Pedestal_DarkWorldAtlas4", "darkWorld_07.png"),
			new ToolkitSlideMap("Pedestal_DarkWorldAtlas4", "darkWorld_08.png")
		}},
		{SetSlides.DarkCity, new ToolkitSlideMap[] {
			new ToolkitSlideMap(miscelaneousAtlas, "darkCity_intro.png"),
			new ToolkitSlideMap("Pedestal_DarkCityAtlas", "darkCity_01.png"),
			new ToolkitSlideMap("Pedestal_DarkCityAtlas", "darkCity_02.png"),
			new ToolkitSlideMap("Pedestal_DarkCityAtlas2", "darkCity_03.png"),
			new ToolkitSlideMap("Pedestal_DarkCityAtlas2", "darkCity_04.png"),
			new ToolkitSlideMap("Pedestal_DarkCityAtlas3", "darkCity_05.png"),
			new ToolkitSlideMap("Pedestal_DarkCityAtlas3", "darkCity_06.png"),
			new ToolkitSlideMap("Pedestal_DarkCityAtlas3", "darkCity_07.png")
		}},
		{SetSlides.Moon, new ToolkitSlideMap[] {
			new ToolkitSlideMap(miscelaneousAtlas, "moonIntro.png"),
			new ToolkitSlideMap("Pedestal_MoonAtlas", "moon_01.png"),
			new ToolkitSlideMap("Pedestal_MoonAtlas", "moon_02.png"),
			new ToolkitSlideMap("Pedestal_MoonAtlas2", "moon_03.png"),
			new ToolkitSlideMap("Pedestal_MoonAtlas2", "moon_04.png"),
			new ToolkitSlideMap("Pedestal_MoonAtlas2", "moon_05.png")
		}},
		{SetSlides.Desert, new ToolkitSlideMap[] {
			new ToolkitSlideMap(miscelaneousAtlas, "desertTrans1.png"),
			new ToolkitSlideMap("Pedestal_DesertAtlas", "desert_1.png"),
			new ToolkitSlideMap("Pedestal_DesertAtlas", "desert_2.png"),
			new ToolkitSlideMap("Pedestal_DesertAtlas", "desert_3.png"),
			new ToolkitSlideMap("Pedestal_DesertAtlas2", "desert_4.png"),
			new ToolkitSlideMap("Pedestal_DesertAtlas2", "desert_5.png"),
			new ToolkitSlideMap("Pedestal_DesertAtlas2", "desert_6.png")
		}}
	};
	
	/// <summary>
	/// Fades still running; each one removes itself on completion.
	/// </summary>
	private HashSet<UIAnimation> playingAnimations;
	/// <summary>
	/// Becomes false once End runs, and every loop and delay in PlaySlideshow checks it.
	/// </summary>
	private bool continuePlaying;
	/// <summary>
	/// Set to false by a tap on a slide to end the current RealTimeDelay early.
	/// </summary>
	private bool wait;
	/// <summary>
	/// Scales sprites relative to a 640-pixel screen height; on a 1080-pixel-high screen, 1080/640
	/// = 1.6875.
	/// </summary>
	private float scaleFactor;
	
	/// <summary>
	/// Resets state and returns the coroutine, so a caller can yield until the show and its End
	/// finish.
	/// </summary>
	public Coroutine Begin () {
		continuePlaying = true;
		slides = slideSets[currentSlides];
		scaleFactor = Screen.height / 640F;
		if (_manager == null)
		{
			// Runs only the first time, and later calls reuse whatever toolkit the previous show
			// left.
			_manager = gameObject.GetComponent<UIToolkit>();
			_manager.enabled = true;
		}
		playingAnimations = new HashSet<UIAnimation>();
		return StartCoroutine(PlaySlideshow());
	}
	
	/// <summary>
	/// Stops fades only on the first call, but records the pedestal and wins on every call,
	/// including the one PlaySlideshow makes when it exits.
	/// </summary>
	public void End () {
		if (continuePlaying)
		{
			continuePlaying = false;
			foreach (UIAnimation anim in playingAnimations) {
				anim.stop();
			}
		}
		GameProgress.instance.FindPedestal(currentSlides, true);
		// Win is skipped when no object tagged Level exists.
		GameObject level = GameObject.FindWithTag("Level");
		if (level != null)
			level.GetComponent<Level>().Win(false);
	}
	
	private UIAnimation FadeFromTo(UISprite sprite, float alphaFrom, float alphaTo)
	{
		// Registers the fade before returning so End can stop it, and callers that must wait yield
		// on runningChain.
		UIAnimation anim = sprite.alphaFromTo(fadeDuration, alphaFrom, alphaTo, Easing.Linear.easeInOut);
		playingAnimations.Add(anim);
		anim.onComplete = (() => playingAnimations.Remove(anim));
		return anim;
	}
	
	private IEnumerator RealTimeDelay(float delay)
	{
		// Reset to true on entry, so taps made before the delay began don't shorten it.
		wait = true;
		float end = Time.realtimeSinceStartup + delay;
		// Ends at the deadline, on a tap, or when End runs, checking once per frame.
		while (wait && continuePlaying && Time.realtimeSinceStartup < end)
			yield return null;
	}
	
	private UIButton BuildSlide(UIToolkit toolkit, string spriteName)
	{
		// The same sprite name is used for both button states.
		UIButton button = UIButton.create(toolkit, spriteName, spriteName);
		button.setSize (button.width * scaleFactor, button.height * scaleFactor);
		// A tap on the slide ends the current delay.
		button.onTouchUpInside += (UIButton sender) => wait = false;
		((IPositionable) button).positionCenter();
		return button;
	}
	
	/// <summary>
	/// Reuses _manager if it already has this atlas; otherwise builds a child toolkit with the same
	/// material and layer.
	/// </summary>
	private UIToolkit BuildToolkitForConfigName(string configName)
	{
		if (_manager == null)
			_manager = gameObject.GetComponent<UIToolkit>();
		if (_manager.texturePackerConfigName.Equals(configName))
			return _manager;
		GameObject uiGO = new GameObject("UIToolkit");
		// Kept inactive so the new component's Awake waits until material and layer are copied,
		// and activation then runs it.
		uiGO.SetActive(false);
		uiGO.transform.parent = gameObject.transform;
		uiGO.layer = gameObject.layer;
		UIToolkit newToolkit = uiGO.AddComponent<UIToolkit>();
		newToolkit.material = _manager.material;
		newToolkit.layer = _manager.layer;
		uiGO.SetActive(true);
		newToolkit.texturePackerConfigName = configName;
		newToolkit.loadTextureAndPrepareForUse();
		return newToolkit;
	}
	
	private UISprite BuildImageReplacement(UIToolkit toolkit, string spriteName, UIButton parent)
	{
		// Parented to the card so it is centred over it.
		UISprite sprite = toolkit.addSprite(spriteName);
		sprite.setSize (sprite.width * scaleFactor, sprite.height * scaleFactor);
		sprite.parentUIObject = parent;
		((IPositionable) sprite).positionCenter();
		return sprite;
	}
	
	private IEnumerator PlaySlideshow()
	{
		if (continuePlaying)
		{
			// Skips the reload when the toolkit already has entry 0's atlas, as on a repeated
			// Begin.
			if (!_manager.texturePackerConfigName.Equals(slides[0].toolkitName))
			{
				_manager.texturePackerConfigName = slides[0].toolkitName;
				_manager.loadTextureAndPrepareForUse();
			}
			UIButton button = BuildSlide(_manager, introSlide);
			UISprite imageReplacement = BuildImageReplacement(_manager, slides[0].slideName, button);
			// Not awaited, so the overlay fades alongside the card for the same duration.
			FadeFromTo(imageReplacement, 0F, 1F);
			yield return StartCoroutine(FadeFromTo(button, 0F, 1F).runningChain());
			if (continuePlaying)
			{
				yield return StartCoroutine(RealTimeDelay(textDuration));
				if (continuePlaying)
				{
					FadeFromTo(imageReplacement, 1F, 0F);
					// Alternates transitions within one atlas: even counts fade the new slide in,
					// odd counts fade the old one out. In DarkForest, entry 1 changes atlas (old
					// slide fades out), entry 2 shares it (counter 0, new slide fades in), and
					// entry 3 changes again and resets the counter.
					int counter = 0;
					for (int i = 1; continuePlaying && i < slides.Length; ++i)
					{
						UIToolkit newManager = BuildToolkitForConfigName(slides[i].toolkitName);
						UIButton newButton = BuildSlide(newManager, slides[i].slideName);
						if (newManager != _manager)
						{
							yield return StartCoroutine(FadeFromTo(button, 1F, 0F).runningChain());
							counter = 0;
						}
						else
						{
							if (counter % 2 == 0)
								yield return StartCoroutine(FadeFromTo(newButton, 0F, 1F).runningChain());
							else
								yield return StartCoroutine(FadeFromTo(button, 1F, 0F).runningChain());
							++counter;
						}
						// The old slide is destroyed after either kind of transition.
						button.destroy();
						if (imageReplacement != null)
						{
							imageReplacement.destroy();
							imageReplacement = null;
						}
						if (newManager != _manager)
						{
							// The starting toolkit lives on this GameObject, so only it and its
							// renderer are removed. Later toolkits own a child object, which is
							// destroyed whole.
							if (_manager.gameObject == gameObject)
							{
								Destroy(_manager);
								// Destroy is deferred to the end of the frame, so
								// _manager.renderer is still reachable here.
								Destroy(_manager.renderer);
							}
							else
							{
								Destroy(_manager.gameObject);
							}
						}
						button = newButton;
						_manager = newManager;
						yield return StartCoroutine(RealTimeDelay(slideDuration));
					}
					// Play outro
					if (continuePlaying)
					{
						// Switches back to miscelaneousAtlas for the outro when the last slide
						// used another atlas.
						UIToolkit newManager = BuildToolkitForConfigName(miscelaneousAtlas);
						UIButton newButton = BuildSlide(newManager, introSlide);
						imageReplacement = BuildImageReplacement(newManager, outroText, newButton);
						FadeFromTo(imageReplacement, 0F, 1F);
						yield return StartCoroutine(FadeFromTo(newButton, 0F, 1F).runningChain());
						// The last slide is removed only after the outro card has faded in over
						// it.
						button.destroy();
						if (newManager != _manager)
						{
							if (_manager.gameObject == gameObject)
							{
								Destroy(_manager);
								Destroy(_manager.renderer);
							}
							else
							{
								Destroy(_manager.gameObject);
							}
						}
						button = newButton;
						_manager = newManager;
						yield return StartCoroutine(RealTimeDelay(textDuration));
						if (continuePlaying)
						{
							FadeFromTo(imageReplacement, 1F, 0F);
							yield return StartCoroutine(FadeFromTo(button, 1F, 0F).runningChain());
						}
					}
				}
			}
			// Reached on a normal finish or an early stop, and removes whatever card and overlay
			// remain.
			button.destroy();
			if (imageReplacement != null)
				imageReplacement.destroy();
		}
		// Called on every exit, including after an external End, which then runs the win logic
		// again.
		End();
	}
}
