using System;
using UnityEngine;

/// <summary>
/// The five scenes by build index, holding only the objects, components and fields the game's scripts look up or bind.
/// </summary>
static class Scenes {

	/// <summary>
	/// ShowScreen indexes this by scene number, so the order must follow LoadSceneManager's
	/// numbers.
	/// </summary>
	public static readonly string[] NAMES = { "INIT", "CHARSELECT", "KNIGHT", "WITCH", "BATTLE" };

	public static void Register() {
		Engine.RegisterScene(LoadSceneManager.INIT, Init);
		Engine.RegisterScene(LoadSceneManager.CHARSELECT, CharSelect);
		Engine.RegisterScene(LoadSceneManager.KNIGHT, () => Tower(UserManager.KNIGHT));
		Engine.RegisterScene(LoadSceneManager.WITCH, () => Tower(UserManager.WITCH));
		Engine.RegisterScene(LoadSceneManager.BATTLE, Battle);
	}

	static Camera MainCamera(GameObject i_parent, Vector3 i_position, Vector3 i_euler) {
		GameObject l_go = Prefabs.Obj("Main Camera", i_parent, i_position);
		// The tag is what Camera.main looks for. Tap and drag need it to map objects to the
		// screen.
		l_go.tag = "MainCamera";
		l_go.transform.rotation = Quaternion.Euler(i_euler);
		Camera l_camera = l_go.AddComponent<Camera>();
		l_camera.fieldOfView = 60f;
		return l_camera;
	}

	static Light Lamp(string i_name, Vector3 i_position) {
		return Prefabs.Obj(i_name, null, i_position).AddComponent<Light>();
	}

	/// <summary>
	/// Caption and button share one object. Click reads the caption from the button's own object
	/// first.
	/// </summary>
	static UIButton Button(GameObject i_parent, string i_name, out UILabel o_caption) {
		GameObject l_go = Prefabs.Obj(i_name, i_parent);
		o_caption = l_go.AddComponent<UILabel>();
		return l_go.AddComponent<UIButton>();
	}

	static void Init() {
		MainCamera(null, new Vector3(0f, 0f, -10f), Vector3.zero);
		GameObject l_go = Prefabs.Obj("InitSequence", null);
		InitSequence l_init = l_go.AddComponent<InitSequence>();
		l_init.Display = Prefabs.Label(l_go, "Display", "");
		l_init.CoverSprite = Prefabs.Obj("CoverSprite", l_go);
		l_init.CoverSprite.AddComponent<UISprite>();
		l_init.CoverSprite.SetActive(false);
		Prefabs.Obj("Logo", null).AddComponent<UISprite>();
		// The null test skips the call if the sequence object was destroyed before the delay ran
		// out.
		LeanTween.delayedCall(1f, () => {
			if (l_init != null) {
				l_init.LogoTweenComplete();
			}
		});
	}

	static void CharSelect() {
		MainCamera(null, new Vector3(0f, 1f, -16f), Vector3.zero);
		GameObject l_go = Prefabs.Obj("CharacterSelection", null);
		GameObject l_root = Prefabs.Obj("UI", l_go);
		// The selection UI starts hidden.
		l_root.SetActive(false);
		CharacterSelectionManager l_manager = l_go.AddComponent<CharacterSelectionManager>();
		l_manager.root = l_root;
		l_manager.knight = Prefabs.Obj("Knight", l_go, new Vector3(-3.2f, 0f, 0f));
		l_manager.witch = Prefabs.Obj("Witch", l_go, new Vector3(3.58f, 0f, 0f));
		l_manager.knightAnim = Character(l_manager.knight, "KnightModel");
		l_manager.witchAnim = Character(l_manager.witch, "WitchModel");
		l_manager.spotLight = Lamp("SpotLight", new Vector3(-3.2f, 5f, -2f));
		l_manager.selectCharLabel = Prefabs.Label(l_root, "Title", "");
		l_manager.label = Prefabs.Label(l_root, "Description", "");
		l_manager.button = Button(l_root, "SelectButton", out l_manager.buttonLabel);
	}

	static GameObject Character(GameObject i_parent, string i_name) {
		GameObject l_go = Prefabs.Obj(i_name, i_parent, new Vector3(0f, 1f, 0f));
		Prefabs.Box(l_go, new Vector3(2f, 3f, 1f));
		Prefabs.Rend(l_go);
		return l_go;
	}

	static void Tower(int i_character) {
		Camera l_camera = MainCamera(null, new Vector3(0f, 10f, 50f), new Vector3(0f, 180f, 0f));
		l_camera.gameObject.AddComponent<MoveCamera>();
		l_camera.gameObject.AddComponent<CameraController>().Speed = 20f;

		Tower l_tower = Prefabs.Obj("Tower", null).AddComponent<Tower>();
		TriggerType[] l_types = (TriggerType[])Enum.GetValues(typeof(TriggerType));
		GameObject[] l_triggers = new GameObject[l_types.Length];
		for (int i = 0; i < l_types.Length; i++) {
			// Six triggers per row, 3 units apart. Index 7 lands at x = -4.5, y = 11.
			Vector3 l_position = new Vector3(-7.5f + (i % 6) * 3f, 8f + (i / 6) * 3f, 21.18f);
			// Triggers are named after their TriggerType. AnimationsManager finds its stations by
			// these names.
			l_triggers[i] = Prefabs.Obj(l_types[i].ToString(), l_tower.gameObject, l_position);
			Prefabs.Box(l_triggers[i], new Vector3(2f, 2f, 1f));
			TouchTrigger l_trigger = l_triggers[i].AddComponent<TouchTrigger>();
			l_trigger.ACTION = l_types[i];
			if (l_types[i] == TriggerType.PlayAnimation) {
				Animation l_animation = l_triggers[i].AddComponent<Animation>();
				l_animation.clip = Clip(l_animation, "idle", 2f);
				l_trigger.clip = Clip(l_animation, "wave", 1f);
				// The wave clip plays after three touches.
				l_trigger.playAfterTouchCount = 3;
			}
		}
		// Using the enum value as an index only holds while TriggerType values run 0, 1, 2 and so
		// on with no gaps.
		l_tower.battleObject = l_triggers[(int)TriggerType.Battle];
		l_tower.enchantObject = l_triggers[(int)TriggerType.EnchantFable];
		l_tower.disenchantObject = l_triggers[(int)TriggerType.Disenchant];
		l_tower.deckManagementObject = l_triggers[(int)TriggerType.DeckManage];

		Timer(TimerType.FABLE, new Vector3(-6f, 12f, 21f));
		Timer(TimerType.GREEK, new Vector3(6f, 12f, 21f));
		ResDisplay(EnumResDisplayType.SALT);
		ResDisplay(EnumResDisplayType.FABLE);
		ResDisplay(EnumResDisplayType.GREEK);

		GameObject l_character = Prefabs.Obj(i_character == UserManager.KNIGHT ? "Knight" : "Witch", null, new Vector3(0f, 7f, 20f));
		Animation l_moves = l_character.AddComponent<Animation>();
		l_moves.clip = Clip(l_moves, "idle", 2f);
		// Registered for later use; idle stays the default clip.
		Clip(l_moves, "work", 1f);
		l_character.AddComponent<AnimationsManager>();

		Prefabs.Obj("TestGUI", null).AddComponent<TestGUI>();
	}

	static AnimationClip Clip(Animation i_animation, string i_name, float i_length) {
		AnimationClip l_clip = new AnimationClip();
		l_clip.name = i_name;
		l_clip.length = i_length;
		i_animation.AddClip(l_clip, i_name);
		return l_clip;
	}

	static void Timer(TimerType i_type, Vector3 i_position) {
		GameObject l_go = Prefabs.Obj("CraftTime" + i_type, null, i_position);
		Prefabs.Label(l_go, "Label", "");
		CraftTime l_timer = l_go.AddComponent<CraftTime>();
		l_timer.timerType = i_type;
		l_timer.anvil = Prefabs.Obj("Anvil", l_go);
		Clip(l_timer.anvil.AddComponent<Animation>(), "craft", 1f);
	}

	static void ResDisplay(EnumResDisplayType i_type) {
		GameObject l_go = Prefabs.Obj("ResDisplay" + i_type, null);
		l_go.AddComponent<UILabel>();
		l_go.AddComponent<ResDisplay>().DISPLAY = i_type;
	}

	static void Battle() {
		GameObject l_go = Prefabs.Obj("Battle", null);
		// The camera sits 4.6 units up, pitched 90° to look straight down at the board, with a 93°
		// field of view.
		MainCamera(l_go, new Vector3(0f, 4.6f, 0f), new Vector3(90f, 0f, 0f)).fieldOfView = 93f;
		Light l_light = Lamp("MainLight", new Vector3(0f, 5f, 0f));
		l_light.intensity = 0.35f;
		l_go.AddComponent<Glow11.Glow11>();
		global::Battle l_battle = l_go.AddComponent<global::Battle>();
		l_battle.mainLight = l_light;
		l_battle.board = Board();
		Emote();
		IndicatorButton();
		GameObject l_settings = Prefabs.Obj("BattleSettings", null, new Vector3(2.3f, 0f, -2.4f));
		Prefabs.Box(l_settings, new Vector3(0.4f, 0.1f, 0.4f));
		l_settings.AddComponent<BattleSettings>().btn = l_settings;
	}

	static Board Board() {
		GameObject l_go = Prefabs.Obj("Board", null, new Vector3(1.9f, -0.1f, 0f));
		Board l_board = l_go.AddComponent<Board>();
		l_board.lights = new[] { Lamp("BoardLightUp", new Vector3(1.9f, 1f, 1f)), Lamp("BoardLightDown", new Vector3(1.9f, 1f, -1f)) };
		l_board.indicator = Prefabs.Obj("Indicator", l_go);
		l_board.tabela = Prefabs.Obj("Tabela", l_go);
		l_board.lbl = Prefabs.Label(l_board.tabela, "Message", "");
		l_board.indicatorParticle = Prefabs.Emitter(Prefabs.Obj("IndicatorParticle", l_go), 0.5f);
		return l_board;
	}

	static void Emote() {
		GameObject l_go = Prefabs.Obj("Emote", null);
		Emote l_emote = l_go.AddComponent<Emote>();
		l_emote.HOME = Emoticons(l_go, EmoticonSide.HOME, "Home");
		l_emote.AWAY = Emoticons(l_go, EmoticonSide.AWAY, "Away");
	}

	static GameObject Emoticons(GameObject i_parent, EmoticonSide i_side, string i_prefix) {
		GameObject l_go = Prefabs.Obj(i_prefix, i_parent);
		EmoticonManager l_manager = l_go.AddComponent<EmoticonManager>();
		l_manager.side = i_side;
		l_manager.SpeechBubble = Prefabs.Obj(i_prefix + "SpeechBubble", l_go);
		l_manager.SpeechLabel = Prefabs.Label(l_manager.SpeechBubble, "Speech", "");
		l_manager.EmoticonDefault = Emoticon(l_go, i_prefix, EmoticonType.Default);
		l_manager.EmoticonHi = Emoticon(l_go, i_prefix, EmoticonType.Hi);
		l_manager.EmoticonThanks = Emoticon(l_go, i_prefix, EmoticonType.Thanks);
		l_manager.EmoticonWellPlayed = Emoticon(l_go, i_prefix, EmoticonType.Wellplayed);
		l_manager.EmoticonCool = Emoticon(l_go, i_prefix, EmoticonType.Cool);
		l_manager.EmoticonWasted = Emoticon(l_go, i_prefix, EmoticonType.Wasted);
		l_manager.playerName = Prefabs.Label(l_go, i_prefix + "PlayerName", "");
		l_manager.Frame = Prefabs.Obj("Frame", l_go);
		l_manager.rankingBadge = Prefabs.Obj("RankingBadge", l_go).AddComponent<UISprite>();
		l_manager.rankingLabel = Prefabs.Label(l_go, "RankingLabel", "");
		l_manager.Bubble = new Sprite();
		// Any public Sprite field still null gets a blank sprite.
		foreach (System.Reflection.FieldInfo l_field in typeof(EmoticonManager).GetFields()) {
			if (l_field.FieldType == typeof(Sprite) && l_field.GetValue(l_manager) == null) {
				l_field.SetValue(l_manager, new Sprite());
			}
		}
		l_go.SetActive(false);
		return l_go;
	}

	static GameObject Emoticon(GameObject i_parent, string i_prefix, EmoticonType i_type) {
		GameObject l_go = Prefabs.Obj(i_prefix + "Emoticon" + i_type, i_parent);
		Prefabs.Box(l_go, new Vector3(0.5f, 0.1f, 0.5f));
		l_go.AddComponent<SpriteRenderer>();
		Emoticon l_emoticon = l_go.AddComponent<Emoticon>();
		l_emoticon.TYPE = i_type;
		l_emoticon.label = Prefabs.Label(l_go, "Text", "");
		return l_go;
	}

	static void IndicatorButton() {
		GameObject l_go = Prefabs.Obj("IndicatorButton", null, new Vector3(1.9f, 0f, -1.2f));
		// Built inactive so the component's Awake waits for SetActive(true), by which time btn and
		// lbl_btn are set. Hide then runs on a fully wired indicator.
		l_go.SetActive(false);
		Prefabs.Box(l_go, new Vector3(0.8f, 0.1f, 0.4f));
		IndicatorButton l_indicator = l_go.AddComponent<IndicatorButton>();
		l_indicator.btn = Button(l_go, "EndTurnButton", out l_indicator.lbl_btn);
		l_go.SetActive(true);
		l_indicator.Hide();
	}
}
