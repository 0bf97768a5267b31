// The scenes Unity would load, built in code with the objects and fields they need, and the definition assets they reference.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds each scene in code through a builder registered by name. The definitions sit in static
/// fields shared by the builders and by tests.
/// </summary>
public static class Scenes
{
	public const string BOOT = "InitScene";
	public const string TITLE = "TitleScene";
	public const string WORLD = "SSHQLobby"; // the clock ticks once this scene has been visited (ClockManager)
	public const string FOUNTAIN = "WaterFountain"; // the inventory screen shows once this scene has been visited (UiInventoryContainer)

	/// <summary>
	/// New instances are made on every Register, so a second Register replaces those made before.
	/// </summary>
	public static InputDefinition keyboard;
	public static CharacterDefinition hero;
	public static ItemDefinition apple, shovel;
	public static BadgeDefinition firstBadge;
	public static WorldInfoDefinition lobbyInfo;
	public static Action<Transform> worldExtras; // what a test adds to the world scene's objects

	// Registers the four scenes (and makes the definitions); a test calls this after Engine.Reset().
	public static void Register()
	{
		// The builders read the definition fields, so the definitions are made first.
		MakeDefinitions();
		SceneManager.RegisterScene(BOOT, BuildBoot);
		SceneManager.RegisterScene(TITLE, BuildTitle);
		SceneManager.RegisterScene(WORLD, BuildWorld);
		SceneManager.RegisterScene(FOUNTAIN, BuildFountain);
	}

	/// <summary>
	/// Kept from Start until BuildBoot hands it to the GameHook.
	/// </summary>
	static DebugProfileDefinition _debugProfile;

	// Starts the game as the player would: the boot scene loads, and its InitScene loads the title on the first frame.
	// With a debug profile the game runs on a temporary save made from it (no file is written).
	public static void Start(DebugProfileDefinition debugProfile = null)
	{
		// Set on every Start, so a Start without a profile clears one left by an earlier call.
		_debugProfile = debugProfile;
		Register();
		SceneManager.LoadScene(BOOT);
	}

	// ---- definitions

	static void MakeDefinitions()
	{
		keyboard = Def<InputDefinition>(1, "Keyboard");
		keyboard.referenceNames.Add("Keyboard");
		keyboard.interactButtonName = "Z";
		keyboard.altInteractButtonName = "X";
		keyboard.menuButtonName = "C";
		// Cancel shares "X" with alt-interact.
		keyboard.cancelButtonName = "X";
		keyboard.startButtonName = "Enter";
		keyboard.selectButtonName = "Shift";
		// The chained assignment makes all four prompt label colours white.
		keyboard.interactPromptLabelColor = keyboard.altInteractPromptLabelColor = keyboard.menuPromptLabelColor = keyboard.cancelPromptLabelColor = Color.white;

		hero = Def<CharacterDefinition>(1, "Hero");
		hero.characterName = "Hero";
		hero.movementSpeed = 3f;
		hero.sfxVoice = SfxPit("voice_hero");
		hero.sfxFollow = SfxPit("follow_hero");

		apple = Def<ItemDefinition>(1, "Apple");
		apple.itemName = "Apple";
		apple.itemDescription = "A red apple.";
		apple.stackable = true;
		// Apples stack, with a stack limit of 9.
		apple.stackLimit = 9;
		apple.giftable = true;
		// The icon and the world picture share one Sprite.
		apple.uiSprite = apple.worldSprite = new Sprite { name = "apple" };

		shovel = Def<ItemDefinition>(2, "Shovel");
		shovel.itemName = "Shovel";
		shovel.itemDescription = "For digging.";
		shovel.useType = ItemUseType.EQUIP;
		shovel.uiSprite = shovel.worldSprite = new Sprite { name = "shovel" };

		firstBadge = Def<BadgeDefinition>(1, "FirstSteps");
		firstBadge.badgeName = "First Steps";
		firstBadge.questName = "Take a walk";
		firstBadge.badgeDescription = "You walked.";
		firstBadge.badgeHint = "Walk around.";
		firstBadge.badgeSprite = new Sprite { name = "badge_first" };

		// One day with two music ranges. The night range starts at 1200 minutes, where the day
		// range ends, and ends at 300, where the day range starts.
		lobbyInfo = Def<WorldInfoDefinition>(1, "LobbyInfo");
		lobbyInfo.tintMaterial = new Material { name = "lobby_tint" };
		// Morning and afternoon stay untinted (white); evening is warm, night bluish.
		lobbyInfo.tintColorMorning = lobbyInfo.tintColorAfternoon = lobbyInfo.bgColorMorning = lobbyInfo.bgColorAfternoon = Color.white;
		lobbyInfo.tintColorEvening = lobbyInfo.bgColorEvening = new Color(1f, 0.8f, 0.6f, 1f);
		lobbyInfo.tintColorNight = lobbyInfo.bgColorNight = new Color(0.3f, 0.3f, 0.5f, 1f);
		var day = new WorldInfoDaySubDefinition();
		day.times.Add(new WorldInfoTimeSubDefinition { backgroundMusic = new AudioClip { name = "lobby_day" }, musicVolume = 0.8f, musicStartMins = 300, musicEndMins = 1200, musicFadeMins = 30 });
		day.times.Add(new WorldInfoTimeSubDefinition { backgroundMusic = new AudioClip { name = "lobby_night" }, musicVolume = 0.6f, musicStartMins = 1200, musicEndMins = 300, musicFadeMins = 30 });
		lobbyInfo.days.Add(day);
	}

	public static T Def<T>(int id, string name) where T : Definition, new()
	{
		// Made through ScriptableObject.CreateInstance, then given its id and name. Ids are unique
		// only within each definition type; apple and shovel are 1 and 2.
		var def = ScriptableObject.CreateInstance<T>();
		def.id = id;
		def.name = name;
		return def;
	}

	/// <summary>
	/// Every call makes a new AudioClip. The name given here is what View prints as a sound or
	/// music line. Sfx sets volume 1.
	/// </summary>
	public static AudioClipVol Sfx(string name) { return new AudioClipVol { clip = new AudioClip { name = name }, volume = 1f }; }
	/// <summary>
	/// Like Sfx, with pitch also at 1.
	/// </summary>
	public static AudioClipVolPit SfxPit(string name) { return new AudioClipVolPit { clip = new AudioClip { name = name }, volume = 1f, pitch = 1f }; }

	// ---- object helpers

	public static GameObject Obj(string name, Transform parent, params Type[] types)
	{
		var go = new GameObject(name, types);
		// SetParent with false keeps the local position as set; a null parent leaves the object at
		// the scene root.
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	public static T Ui<T>(string name, Transform parent, params Type[] more) where T : Component
	{
		// RectTransform is listed before the UI component, so the component is added to an object
		// that already has a rect transform.
		var types = new List<Type> { typeof(RectTransform), typeof(T) };
		types.AddRange(more);
		return Obj(name, parent, types.ToArray()).GetComponent<T>();
	}

	public static Image Img(string name, Transform parent, Color color)
	{
		var image = Ui<Image>(name, parent);
		image.color = color;
		return image;
	}

	public static Text Label(string name, Transform parent, string text = "")
	{
		var label = Ui<Text>(name, parent);
		label.text = text;
		label.color = Color.white;
		return label;
	}

	public static Button Btn(string name, Transform parent, string text)
	{
		var button = Ui<Button>(name, parent, typeof(Image));
		// The label child is what View's "selected" line reads through GetComponentInChildren.
		Label("Label", button.transform, text);
		return button;
	}

	// ---- the boot scene: InitScene, and the persistent root with the session's objects

	static void BuildBoot()
	{
		// The GameHook's transform is the root that holds the session's objects.
		var hook = Obj("GameHook", null, typeof(GameHook)).GetComponent<GameHook>();
		var root = hook.transform;

		// InitScene, its canvas and its camera are built at the scene root, outside the hook's
		// tree.
		var init = Obj("InitScene", null, typeof(InitScene)).GetComponent<InitScene>();
		init.defaultScene = TITLE;
		init.initCanvas = Obj("InitCanvas", null, typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
		init.initCamera = Obj("InitCamera", null, typeof(Camera)).GetComponent<Camera>();
		hook.initScene = init;
		hook.debugProfile = _debugProfile;

		hook.items.AddRange(new[] { apple, shovel });
		hook.characters.Add(hero);
		hook.badges.Add(firstBadge);
		hook.inputs.Add(keyboard);

		hook.gameCamera = Obj("GameCamera", root, typeof(Camera), typeof(GameCamera)).GetComponent<GameCamera>();
		hook.gameCamera.camera = hook.gameCamera.GetComponent<Camera>();
		hook.eventSystem = Obj("EventSystem", root, typeof(EventSystem)).GetComponent<EventSystem>();

		hook.soundLibrary = Obj("SoundLibrary", root, typeof(SoundLibrary)).GetComponent<SoundLibrary>();
		// Each public field of SoundLibrary gets a clip named after the field, so a console sound
		// line names the field that played it.
		foreach (var f in typeof(SoundLibrary).GetFields())
			f.SetValue(hook.soundLibrary, SfxPit(f.Name));

		hook.prefabLibrary = Obj("PrefabLibrary", root, typeof(PrefabLibrary)).GetComponent<PrefabLibrary>();
		var prefabs = hook.prefabLibrary;
		prefabs.defaultWorldInfoDefinition = lobbyInfo;
		prefabs.particlesMaterial = new Material { name = "Sprites-Particles" };
		prefabs.particle = Particle("Particle");
		prefabs.particleAlt = Particle("ParticleAlt");
		prefabs.collectable = Engine.MakePrefab(Collectable("Collectable", null, null)).GetComponent<CollectableWB>();
		prefabs.digPile = Engine.MakePrefab(Obj("DigPile", null, typeof(SpriteRenderer), typeof(WorldObject), typeof(DigPileWB))).GetComponent<DigPileWB>();
		// The hole prefab is attached to the dig pile prefab.
		prefabs.digPile.digHolePrefab = Engine.MakePrefab(Obj("DigHole", null, typeof(SpriteRenderer), typeof(WorldObject), typeof(DigHoleWB))).GetComponent<DigHoleWB>();

		hook.playerAvatar = Avatar(root);
		hook.gameCanvas = GameCanvas(root);
	}

	static Particle2D Particle(string name)
	{
		var particle = Engine.MakePrefab(Obj(name, null, typeof(SpriteRenderer), typeof(Particle2D))).GetComponent<Particle2D>();
		// The particle keeps a reference to its own SpriteRenderer.
		particle.spriteRenderer = particle.GetComponent<SpriteRenderer>();
		return particle;
	}

	static PlayerAvatar Avatar(Transform parent)
	{
		var go = Obj("PlayerAvatar", parent, typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(PolyNavAgent), typeof(Animator), typeof(Character), typeof(PlayerAvatar));
		go.GetComponent<CircleCollider2D>().radius = 0.25f;
		// Gravity scale 0, so the physics body never falls.
		go.GetComponent<Rigidbody2D>().gravityScale = 0f;
		var character = go.GetComponent<Character>();
		character.definition = hero;
		character.viewFront = Obj("ViewFront", go.transform, typeof(CharacterView)).GetComponent<CharacterView>();
		character.viewBack = Obj("ViewBack", go.transform, typeof(CharacterView)).GetComponent<CharacterView>();
		character.viewFront.character = character.viewBack.character = character;
		// the clip events of the player's controller: the hands or the tool reach the target (the shovel goes in, then comes out),
		// an item behaviour's clip (named after its type) ends it, then the clip ends
		var animator = go.GetComponent<Animator>();
		// One event per item behaviour type, on the clip named after the type in lower case,
		// halfway through.
		foreach (var type in Enum.GetNames(typeof(ItemBehaviorType)))
			animator.AddClipEvent(type.ToLower(), 0.5f, "EndItemBehavior");
		// With the 0.25 event added in the loop below, "dig" steps twice, at 0.25 and 0.4.
		animator.AddClipEvent("dig", 0.4f, "AnimationStep");
		foreach (var clip in new[] { "grab", "pickup", "dig", "fill", "sprinkle", "torch", "shake", "toot" })
		{
			// Each of the eight clips steps at a quarter of the clip and unfreezes movement at
			// half.
			animator.AddClipEvent(clip, 0.25f, "AnimationStep");
			animator.AddClipEvent(clip, 0.5f, "UnfreezeMovement");
		}
		return go.GetComponent<PlayerAvatar>();
	}

	static GameCanvas GameCanvas(Transform parent)
	{
		// Children are created in drawing order: a later sibling draws over earlier ones. The low
		// overlays sit under the clock, and the high overlays come last, on top of everything.
		var canvas = Ui<GameCanvas>("GameCanvas", parent, typeof(Canvas));
		var t = canvas.transform;
		canvas.atmosphereOverlay = Img("AtmosphereOverlay", t, Color.clear);
		canvas.lowOverlay = Img("LowOverlay", t, Color.clear);
		canvas.lowCutsceneOverlay = Img("LowCutsceneOverlay", t, Color.clear);
		canvas.clock = Clock(t);
		canvas.inventoryContainer = InventoryContainer(t);
		canvas.dialogContainer = DialogContainer(t);
		canvas.badgeContainer = BadgeContainer(t);
		canvas.specialContainer = Ui<UiSpecialContainer>("SpecialContainer", t);
		canvas.specialOverlay = Img("SpecialOverlay", t, Color.clear);
		canvas.cutsceneOverlay = Img("CutsceneOverlay", t, Color.clear);
		canvas.optionsContainer = OptionsContainer(t);
		canvas.confirmContainer = ConfirmContainer(t);
		canvas.statusContainer = StatusContainer(t);
		canvas.highOverlay = Img("HighOverlay", t, Color.clear);
		canvas.altHighOverlay = Img("AltHighOverlay", t, Color.clear);
		return canvas;
	}

	static UiClock Clock(Transform parent)
	{
		var clock = Ui<UiClock>("Clock", parent);
		clock.timeLabel = Label("Time", clock.transform);
		clock.dayLabel = Label("Day", clock.transform);
		return clock;
	}

	static UiInventoryContainer InventoryContainer(Transform parent)
	{
		var c = Ui<UiInventoryContainer>("InventoryContainer", parent, typeof(CanvasGroup));
		var t = c.transform;
		c.canvasGroup = c.GetComponent<CanvasGroup>();
		c.titleScrollCanvasGroup = Ui<CanvasGroup>("TitleScroll", t);
		c.titleScroll = Img("Scroll", c.titleScrollCanvasGroup.transform, Color.white);
		c.titleScrollLabel = Label("Name", c.titleScrollCanvasGroup.transform);
		c.descriptionBoxCanvasGroup = Ui<CanvasGroup>("DescriptionBox", t);
		c.descriptionBoxLabel = Label("Description", c.descriptionBoxCanvasGroup.transform);
		c.inventoryOverlay = Img("InventoryOverlay", t, Color.clear);
		c.viewChartCanvasGroup = Ui<CanvasGroup>("ViewChart", t);
		c.viewChartContent = Img("Content", c.viewChartCanvasGroup.transform, Color.white);
		c.viewPageCanvasGroup = Ui<CanvasGroup>("ViewPage", t);
		c.viewPageContent = Img("Content", c.viewPageCanvasGroup.transform, Color.white);
		c.viewItemContent = Img("ViewItem", t, Color.clear);
		c.sfxChartOpen = Sfx("chart_open"); c.sfxChartClose = Sfx("chart_close");
		c.sfxExamineOpen = Sfx("examine_open"); c.sfxExamineClose = Sfx("examine_close");
		c.sfxPageOpen = Sfx("page_open"); c.sfxPageClose = Sfx("page_close");

		var inv = Ui<UiInventory>("Inventory", t, typeof(CanvasGroup));
		// The inventory's own group starts non-interactable, like the other closed containers.
		inv.canvasGroup = Closed(inv.GetComponent<CanvasGroup>());
		inv.inventoryContainer = c;
		inv.inventorySlotsContainer = Ui<RectTransform>("Slots", inv.transform);
		inv.inventorySlots = new List<UiInventorySlot>();
		inv.textColor = inv.maxTextColor = inv.altTextColor = Color.white;
		inv.outlineColor = inv.maxOutlineColor = inv.altOutlineColor = Color.black;
		inv.sfxOpenInv = Sfx("inv_open"); inv.sfxCloseInv = Sfx("inv_close");
		inv.sfxMoveInvSlot = Sfx("inv_move"); inv.sfxSelectInvSlot = Sfx("inv_select"); inv.sfxUnselectInvSlot = Sfx("inv_unselect");
		inv.sfxSwapInvSlot = Sfx("inv_swap"); inv.sfxCancel = Sfx("inv_cancel");
		// Two rows of INVENTORY_COLUMN_COUNT slots.
		for (int i = 0; i < UiInventory.INVENTORY_COLUMN_COUNT * 2; i++)
		{
			var slot = Ui<UiInventorySlot>("Slot" + i, inv.inventorySlotsContainer, typeof(Button), typeof(CanvasGroup));
			slot.inventory = inv;
			slot.slotIndex = i;
			slot.itemIcon = Img("Icon", slot.transform, Color.clear);
			slot.indicator = Img("Indicator", slot.transform, Color.clear);
			// The count text carries an Outline.
			slot.countLabel = Ui<Text>("Count", slot.transform, typeof(Outline));
			inv.inventorySlots.Add(slot);
		}
		// Slot i sits at column i % columns and row i / columns, so with N columns, slot N+2 lands
		// at (400, -100).
		Navigate(inv.inventorySlots.ToArray(), false, UiInventory.INVENTORY_COLUMN_COUNT);
		c.inventory = inv;
		return c;
	}

	static UiDialogContainer DialogContainer(Transform parent)
	{
		var c = Ui<UiDialogContainer>("DialogContainer", parent);
		var t = c.transform;
		c.dialogOverlay = Img("DialogOverlay", t, Color.clear);
		c.mainPortrait = Ui<UiCharacterPortrait>("MainPortrait", t);
		c.mainPortrait.image = Img("Image", c.mainPortrait.transform, Color.white);
		c.altPortrait = Ui<UiCharacterPortrait>("AltPortrait", t);
		c.altPortrait.image = Img("Image", c.altPortrait.transform, Color.white);
		// The alt portrait is hidden 600 units to the right.
		c.altPortrait.hiddenOffset = new Vector3(600f, 0f, 0f);

		var box = Ui<UiDialogBox>("DialogBox", t, typeof(CanvasGroup));
		box.canvasGroup = box.GetComponent<CanvasGroup>();
		box.image = Img("Box", box.transform, Color.white);
		box.dialogLabel = Label("Line", box.transform);
		// One style info per UiDialogBoxStyleType value, in enum order, each with a background
		// sprite named after its style.
		var styles = (UiDialogBoxStyleType[])Enum.GetValues(typeof(UiDialogBoxStyleType));
		box.styleInfos = new UiDialogBoxStyleInfo[styles.Length];
		for (int i = 0; i < styles.Length; i++)
			box.styleInfos[i] = new UiDialogBoxStyleInfo { type = styles[i], backgroundSprite = new Sprite { name = "dialog_" + styles[i] }, textColor = Color.black };
		c.dialogBox = box;

		var options = Ui<UiDialogOptions>("DialogOptions", t, typeof(CanvasGroup));
		options.sfxDialogOptionMove = Sfx("option_move");
		options.dialogOptions = new List<UiDialogOption>();
		// Four dialog options, stacked in a column by Navigate.
		for (int i = 0; i < 4; i++)
		{
			var option = Ui<UiDialogOption>("Option" + i, options.transform, typeof(Button), typeof(CanvasGroup));
			option.dialogOptions = options;
			option.optionIndex = i;
			option.dialogLabel = Label("Label", option.transform);
			options.dialogOptions.Add(option);
		}
		Navigate(options.dialogOptions.ToArray());
		c.dialogOptions = options;
		c.sfxDialogOptionSelect = Sfx("option_select");
		c.sfxDialogOptionCancel = Sfx("option_cancel");
		return c;
	}

	static UiBadgeContainer BadgeContainer(Transform parent)
	{
		var c = Ui<UiBadgeContainer>("BadgeContainer", parent, typeof(CanvasGroup));
		c.canvasGroup = Closed(c.GetComponent<CanvasGroup>());
		// One sash holding a single badge, which shows firstBadge.
		var sash = Ui<UiBadgeSash>("Sash", c.transform);
		sash.emptySprite = new Sprite { name = "badge_empty" };
		sash.badgeShadowSprite = new Sprite { name = "badge_shadow" };
		sash.hintBadgeSprite = new Sprite { name = "badge_hint" };
		var badge = Ui<UiBadge>("Badge", sash.transform, typeof(Button));
		badge.container = c;
		badge.sash = sash;
		badge.button = badge.GetComponent<Button>();
		badge.shadow = Img("Shadow", badge.transform, Color.white);
		badge.background = Img("Background", badge.transform, Color.white);
		badge.badge = Img("Badge", badge.transform, Color.white);
		badge.badgeDefinition = firstBadge;
		c.badgeSashes = new[] { sash };
		c.badges = new[] { badge };
		c.sfxScrollDown = Sfx("scroll_down"); c.sfxScrollUp = Sfx("scroll_up"); c.sfxMoveBadge = Sfx("badge_move");
		return c;
	}

	// ---- containers shared by the title and the game canvas

	static UiStatusContainer StatusContainer(Transform parent)
	{
		var c = Ui<UiStatusContainer>("StatusContainer", parent);
		c.inputPromptsCanvasGroup = Ui<CanvasGroup>("InputPrompts", c.transform);
		c.inputPrompts = new UiInputPrompt[4];
		string[] names = { "PromptA", "PromptX", "PromptY", "PromptB" };
		for (int i = 0; i < 4; i++)
		{
			var prompt = Ui<UiInputPrompt>(names[i], c.inputPromptsCanvasGroup.transform, typeof(CanvasGroup));
			prompt.canvasGroup = prompt.GetComponent<CanvasGroup>();
			prompt.background = Img("Background", prompt.transform, Color.white);
			// The label gets two Outline components, and the prompt keeps both.
			prompt.label = Ui<Text>("Label", prompt.transform, typeof(Outline), typeof(Outline));
			prompt.label.color = Color.white;
			var outlines = prompt.label.GetComponents<Outline>();
			prompt.outlineOne = outlines[0];
			prompt.outlineTwo = outlines[1];
			c.inputPrompts[i] = prompt;
		}
		return c;
	}

	static UiOptionsContainer OptionsContainer(Transform parent)
	{
		var c = Ui<UiOptionsContainer>("OptionsContainer", parent, typeof(CanvasGroup));
		c.canvasGroup = Closed(c.GetComponent<CanvasGroup>());
		c.overlay = Img("Overlay", c.transform, Color.clear);
		c.paperCanvasGroup = Ui<CanvasGroup>("Paper", c.transform);
		var paper = c.paperCanvasGroup.transform;
		Label("Title", paper, "OPTIONS");
		c.arrowLeft = Img("ArrowLeft", paper, Color.white);
		c.arrowRight = Img("ArrowRight", paper, Color.white);
		c.arrowLeftSelectedSprite = new Sprite { name = "arrow_left_selected" };
		c.arrowRightSelectedSprite = new Sprite { name = "arrow_right_selected" };
		c.sfxOptionsOpen = Sfx("options_open"); c.sfxOptionsClose = Sfx("options_close");
		c.sfxMoveOption = Sfx("option_move"); c.sfxChangeOption = Sfx("option_change");
		// The types and display names are paired by index.
		UiOptionType[] types = { UiOptionType.MUSIC, UiOptionType.SOUND, UiOptionType.FULLSCREEN, UiOptionType.RESOLUTION };
		string[] names = { "Music", "Sound", "Fullscreen", "Resolution" };
		c.options = new UiOption[types.Length];
		for (int i = 0; i < types.Length; i++)
		{
			var option = Ui<UiOption>(names[i], paper, typeof(Button), typeof(Image));
			option.container = c;
			option.optionType = types[i];
			option.image = option.GetComponent<Image>();
			option.button = option.GetComponent<Button>();
			Label("Name", option.transform, names[i]);
			option.label = Label("Value", option.transform);
			c.options[i] = option;
		}
		// Fullscreen (index 2) is linked to resolution (index 3).
		c.options[2].linkedOption = c.options[3];
		Navigate(c.options);
		return c;
	}

	static UiConfirmContainer ConfirmContainer(Transform parent)
	{
		var c = Ui<UiConfirmContainer>("ConfirmContainer", parent, typeof(CanvasGroup));
		c.canvasGroup = Closed(c.GetComponent<CanvasGroup>());
		c.overlay = Img("Overlay", c.transform, Color.clear);
		c.paperCanvasGroup = Ui<CanvasGroup>("Paper", c.transform);
		Label("Question", c.paperCanvasGroup.transform, "ARE YOU SURE?");
		c.yesButton = Btn("Yes", c.paperCanvasGroup.transform, "YES");
		c.noButton = Btn("No", c.paperCanvasGroup.transform, "NO");
		// Laid out as a row: YES at x 0 and NO at x 200.
		Navigate(new[] { c.yesButton, c.noButton }, true);
		c.sfxConfirmOpen = Sfx("confirm_open"); c.sfxConfirmClose = Sfx("confirm_close");
		return c;
	}

	// lays buttons out in a column, a row or rows of so many columns: the event system's navigation moves between neighbours
	static void Navigate<T>(T[] items, bool row = false, int columns = 1) where T : Component
	{
		// In a column, item i sits at (0, -100i); in a row, at (200i, 0). With 3 columns, item 4
		// lands at (200, -100).
		for (int i = 0; i < items.Length; i++)
			items[i].transform.localPosition = row ? new Vector3(200f * i, 0f, 0f) : new Vector3(200f * (i % columns), -100f * (i / columns), 0f);
	}

	// a canvas group that its container makes interactable when it activates
	static CanvasGroup Closed(CanvasGroup group)
	{
		group.interactable = false;
		return group;
	}

	// ---- the title scene

	static void BuildTitle()
	{
		var title = Ui<TitleCanvas>("TitleCanvas", null, typeof(Canvas));
		var t = title.transform;
		title.background = Img("Background", t, Color.white);
		// The logo starts fully transparent.
		title.logo = Img("Logo", t, new Color(1f, 1f, 1f, 0f));
		title.credits = Label("Credits", t);
		title.controllerDebug = Label("ControllerDebug", t);
		// Colour alpha 0, so View's Visible leaves both debug labels out.
		title.controllerDebug.color = Color.clear;
		title.versionDebug = Label("VersionDebug", t, "v1.0 (stand-in)");
		title.versionDebug.color = Color.clear;
		title.creditsOptions = new[] { "A game by Burly Bear, Mind Candy and friends<>Press {item.[input.interact]} to begin" };
		title.backgroundMusic = new AudioClip { name = "title_theme" };
		title.musicVolume = 0.8f;

		var menu = Ui<UiTitleMenu>("Menu", t, typeof(CanvasGroup));
		menu.titleCanvas = title;
		menu.canvasGroup = Closed(menu.GetComponent<CanvasGroup>());
		// NEW GAME loads the lobby scene.
		menu.newGameSceneName = WORLD;
		menu.sfxMenuMove = Sfx("menu_move"); menu.sfxMenuSelect = Sfx("menu_select"); menu.sfxMenuStartGame = Sfx("menu_start");
		menu.menuButtons = new List<UiTitleMenuButton>();
		foreach (var name in new[] { "NEW GAME", "CONTINUE", "OPTIONS", "QUIT" })
		{
			var button = Ui<UiTitleMenuButton>(name, menu.transform, typeof(Button), typeof(Image));
			button.menu = menu;
			button.button = button.GetComponent<Button>();
			Label("Label", button.transform, name);
			menu.menuButtons.Add(button);
		}
		Navigate(menu.menuButtons.ToArray());
		title.menu = menu;

		title.optionsContainer = OptionsContainer(t);
		title.confirmContainer = ConfirmContainer(t);
		title.statusContainer = StatusContainer(t);
		// Made last, so the black overlay draws over the whole title.
		title.overlay = Img("Overlay", t, Color.black);
	}

	// ---- the world scene of a new game

	static void BuildWorld()
	{
		// The world's objects are parented under the WorldObjects transform that NewWorld returns.
		var objects = NewWorld();

		var spawn = Obj("Spawn", objects, typeof(Waypoint)).GetComponent<Waypoint>();
		// The spawn waypoint sits at (0, -2).
		spawn.transform.position = new Vector3(0f, -2f, 0f);

		SavePoint("SavePoint", objects).transform.position = new Vector3(-3f, 0f, 0f);
		Collectable("Apple", objects, apple).transform.position = new Vector3(3f, -2f, 0f);
		// The gate's target names the gate object in the fountain scene.
		Gate("ToFountain", objects, new Vector3(-7.5f, 3f, 0f), FOUNTAIN, "ToLobby", new Vector2(1.5f, 0f));
		// Run last, so a test's extras join the standard objects.
		if (worldExtras != null) worldExtras(objects);
	}

	// the second world: a path back to the lobby
	static void BuildFountain()
	{
		// Its target "ToFountain" is the gate object in the lobby, so the two gates pair by name.
		Gate("ToLobby", NewWorld(), new Vector3(0f, -5f, 0f), WORLD, "ToFountain", new Vector2(0f, 1.5f));
	}

	// a world of the lobby's kind, and the parent of its objects
	static Transform NewWorld()
	{
		var world = Obj("World", null, typeof(World)).GetComponent<World>();
		world.worldInfoDefinition = lobbyInfo;
		// The world spans x -8 to 8 and y -6 to 6. The gates at (-7.5, 3) and (0, -5) lie inside
		// it.
		world.abyssEdgeWest = -8f; world.abyssEdgeEast = 8f;
		world.abyssEdgeSouth = -6f; world.abyssEdgeNorth = 6f;
		return Obj("WorldObjects", world.transform, typeof(WorldObjects)).transform;
	}

	// a path to another scene: the player walks in and travels, and arrives from there a step aside
	static void Gate(string name, Transform parent, Vector3 position, string scene, string target, Vector2 spawnOffset)
	{
		var gate = Obj(name, parent, typeof(CircleCollider2D), typeof(Waypoint)).GetComponent<Waypoint>();
		gate.transform.position = position;
		// A trigger of radius 0.5, so walking into the gate starts travel.
		gate.GetComponent<CircleCollider2D>().isTrigger = true;
		gate.GetComponent<CircleCollider2D>().radius = 0.5f;
		gate.destinationSceneName = scene;
		gate.destinationTargetName = target;
		gate.spawnOffset = spawnOffset;
	}

	// a save point: the player saves here (its cutscenes are left empty)
	public static GameObject SavePoint(string name, Transform parent)
	{
		var go = Obj(name, parent, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(UniqueId), typeof(WorldObject), typeof(SavePointWB));
		go.GetComponent<CircleCollider2D>().isTrigger = true;
		go.GetComponent<CircleCollider2D>().radius = 1f;
		// The id is always prefixed with the lobby's name, whatever scene the save point is built
		// in.
		go.GetComponent<UniqueId>().uId = WORLD + "/" + name;
		go.GetComponent<WorldObject>().displayName = "Save Point";
		var save = go.GetComponent<SavePointWB>();
		save.eyesPulseGroup = Obj("Eyes", go.transform, typeof(FadePulseGroupFX)).GetComponent<FadePulseGroupFX>();
		save.glowPulseGroup = Obj("Glow", go.transform, typeof(FadePulseGroupFX)).GetComponent<FadePulseGroupFX>();
		save.eyesPulseGroup.spriteRenderers = save.glowPulseGroup.spriteRenderers = new SpriteRenderer[0];
		save.ballEmitter = Burst("Balls", go.transform);
		save.ringEmitter = Burst("Ring", go.transform);
		// Each named field gets an empty Cutscene child named after the field.
		foreach (var field in new[] { "cutsceneActivateTutorial", "cutsceneActivate", "cutsceneSave", "cutsceneWarp", "cutsceneWarpConfirm", "cutsceneWarpCancel" })
			typeof(SavePointWB).GetField(field).SetValue(save, Obj(field, go.transform, typeof(Cutscene)).GetComponent<Cutscene>());
		save.warpScenes = new[] { WORLD };
		save.warpDisplayNames = new[] { "Lobby" };
		save.sfxActivate = SfxPit("savepoint_activate");
		save.sfxSave = SfxPit("savepoint_save");
		return go;
	}

	// a short burst of a dozen particles
	public static ParticleEmitter2D Burst(string name, Transform parent)
	{
		var emitter = Obj(name, parent, typeof(ParticleEmitter2D)).GetComponent<ParticleEmitter2D>();
		emitter.sprites.Add(new Sprite { name = "particle" });
		// Twelve particles at one every 0.05 s take 0.6 s, the same as duration.
		emitter.particleDelay = 0.05f;
		emitter.particleLifetime = 0.5f;
		emitter.particleLimit = 12;
		emitter.duration = 0.6f;
		emitter.force = 1f;
		return emitter;
	}

	public static GameObject Collectable(string name, Transform parent, ItemDefinition item)
	{
		var go = Obj(name, parent, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(UniqueId), typeof(WorldObject), typeof(CollectableWB));
		go.GetComponent<CircleCollider2D>().isTrigger = true;
		go.GetComponent<CircleCollider2D>().radius = 0.5f;
		// Only objects placed in a scene get a fixed id; the prefab, built with no parent, gets
		// null.
		go.GetComponent<UniqueId>().uId = parent != null ? WORLD + "/" + name : null;
		// Interacting with a collectable offers "PICK UP".
		go.GetComponent<WorldObject>().interactionName = "PICK UP";
		go.GetComponent<CollectableWB>().itemDefinition = item;
		go.GetComponent<CollectableWB>().sfxCollect = SfxPit("item_collect");
		return go;
	}
}
