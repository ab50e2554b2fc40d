using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The prefabs the game passes to Resources.Load, with blank placeholder art, and the small helpers the scenes share.
/// </summary>
static class Prefabs {

	/// <summary>
	/// Each of these loads as "AttackEffects/" plus its name. The animated ones also get
	/// "AncientGreek/" added in front.
	/// </summary>
	static readonly string[] PATH_EFFECTS = {
		"Toka", "Vidalar", "OilDrops", "Coin", "CaneCandy", "Glitters", "Mushroom", "Bricks", "Bubble", "Leaf", "DarkLeaf",
		"Notes", "ZZZ", "Stone", "Heal", "AncientGreek/NotesApollo", "AncientGreek/Stars", "AncientGreek/BubbleDyonysos",
		"AncientGreek/Wind", "AncientGreek/Fire", "AncientGreek/Lightning" };
	static readonly string[] TRAIL_EFFECTS = { "AncientGreek/ArrowArtemis", "Balta", "Cookie", "Arrow", "Apple" };
	static readonly string[] SCRATCH_EFFECTS = { "PaintedX", "AncientGreek/Opucuk", "PussScratch" };
	static readonly string[] ANIMATED_EFFECTS = {
		"ScrollEffect", "Anvil", "PandoraGhost", "Strings", "TrojanShield", "Fist", "Boulder", "SkeletonHand", "SwordEffect",
		"HeartEffect", "TridentEffect", "SpearEffect" };

	public static void Register() {
		Engine.RegisterPrefab("Dice", Dice);
		Engine.RegisterPrefab("FrozenDice", FrozenDice);
		foreach (string l_card in new[] { "FableCard", "AncientGreekCard", "CommonCard" }) {
			// Copied to a local so each lambda captures its own name instead of a shared loop
			// variable.
			string l_name = l_card;
			Engine.RegisterPrefab("Cards/" + l_name, () => Card(l_name));
		}
		foreach (string l_path in PATH_EFFECTS) {
			string l_name = l_path;
			Engine.RegisterPrefab("AttackEffects/" + l_name, () => PathFx(l_name));
		}
		foreach (string l_path in TRAIL_EFFECTS) {
			string l_name = l_path;
			Engine.RegisterPrefab("AttackEffects/" + l_name, () => TrailFx(l_name));
		}
		foreach (string l_path in SCRATCH_EFFECTS) {
			string l_name = l_path;
			Engine.RegisterPrefab("AttackEffects/" + l_name, () => ScratchFx(l_name));
		}
		foreach (string l_path in ANIMATED_EFFECTS) {
			string l_name = l_path;
			Engine.RegisterPrefab("AttackEffects/AncientGreek/" + l_name, () => AnimatedFx(l_name));
		}
		Engine.RegisterPrefab("Particles/StunSmoke", () => Particles("StunSmoke", 1f));
		Engine.RegisterPrefab("Particles/BlackSmoke", () => Particles("BlackSmoke", 1f));
		Engine.RegisterPrefab("EffectDict", EffectDict);
	}

	public static GameObject Obj(string i_name, GameObject i_parent, Vector3 i_localPosition) {
		GameObject l_go = new GameObject(i_name);
		if (i_parent != null) {
			// Parented before the local position is set, so the position is relative to the
			// parent.
			l_go.transform.parent = i_parent.transform;
		}
		l_go.transform.localPosition = i_localPosition;
		return l_go;
	}

	public static GameObject Obj(string i_name, GameObject i_parent) {
		return Obj(i_name, i_parent, Vector3.zero);
	}

	public static UILabel Label(GameObject i_parent, string i_name, string i_text) {
		UILabel l_label = Obj(i_name, i_parent).AddComponent<UILabel>();
		l_label.text = i_text;
		return l_label;
	}

	/// <summary>
	/// Gives one fresh material for each slot requested.
	/// </summary>
	public static Renderer Rend(GameObject i_go, int i_materials = 1) {
		Renderer l_renderer = i_go.AddComponent<Renderer>();
		Material[] l_materials = new Material[i_materials];
		for (int i = 0; i < i_materials; i++) {
			l_materials[i] = new Material();
		}
		l_renderer.materials = l_materials;
		return l_renderer;
	}

	public static BoxCollider Box(GameObject i_go, Vector3 i_size) {
		BoxCollider l_box = i_go.AddComponent<BoxCollider>();
		l_box.size = i_size;
		return l_box;
	}

	public static ParticleSystem Emitter(GameObject i_go, float i_lifetime) {
		ParticleSystem l_particles = i_go.AddComponent<ParticleSystem>();
		l_particles.startLifetime = i_lifetime;
		l_particles.emissionRate = 20f;
		l_particles.Play();
		return l_particles;
	}

	static GameObject Dice() {
		GameObject l_go = Obj("Dice", null);
		l_go.layer = 9;
		Box(l_go, new Vector3(0.4f, 0.4f, 0.4f));
		Dice l_dice = l_go.AddComponent<Dice>();
		l_dice.shards = new GameObject[6];
		// Six shards, one per face, each with its own renderer.
		for (int i = 0; i < 6; i++) {
			l_dice.shards[i] = Obj("Shard" + i, l_go);
			Rend(l_dice.shards[i]);
		}
		return l_go;
	}

	static GameObject FrozenDice() {
		GameObject l_go = Obj("FrozenDice", null);
		Rend(Obj("Ice", l_go));
		l_go.AddComponent<FrozenDice>().material = new Material();
		return l_go;
	}

	static GameObject Card(string i_name) {
		GameObject l_go = Obj(i_name, null);
		l_go.layer = 8;
		Rend(l_go);
		Box(l_go, new Vector3(0.9f, 0.4f, 1.3f));
		Card l_card = l_go.AddComponent<Card>();
		l_card.lblTitle = Label(l_go, "Title", "");
		l_card.lblHp = Label(l_go, "Hp", "");
		l_card.artQuad = Obj("Art", l_go);
		Rend(l_card.artQuad);
		GameObject l_glow = Obj("GlowParticles", l_go);
		l_card.glowParticles = Emitter(l_glow, 1f);
		// The glow starts off until the game turns it on.
		l_glow.SetActive(false);
		l_card.glowQuad = Obj("GlowQuad", l_go);
		Rend(l_card.glowQuad).sharedMaterial = new Material();
		l_card.glowQuad.SetActive(false);
		l_card.glowRed = new Material();
		l_card.glowGreen = new Material();
		GameObject l_slots = Obj("Slots", l_go);
		l_card.slots = new Slot[3];
		for (int i = 0; i < 3; i++) {
			l_card.slots[i] = Slot(l_slots, "Slot" + (i + 1));
		}
		return l_go;
	}

	static Slot Slot(GameObject i_parent, string i_name) {
		GameObject l_go = Obj(i_name, i_parent);
		Slot l_slot = l_go.AddComponent<Slot>();
		// The array holds four stones and twelve spare materials. Stone i gets i + 1 material
		// slots, so the counts run 1 to 4.
		l_slot.stones = new GameObject[4];
		l_slot.stoneMaterials = new Material[12];
		for (int i = 0; i < 12; i++) {
			l_slot.stoneMaterials[i] = new Material();
		}
		for (int i = 0; i < 4; i++) {
			l_slot.stones[i] = Obj("Stones" + (i + 1), l_go);
			Rend(l_slot.stones[i], i + 1);
		}
		l_slot.lblDesc = Label(l_go, "Desc", "");
		l_slot.frozenMaterial = new Material();
		l_slot.circle = Obj("Circle", l_go);
		Rend(l_slot.circle);
		// A slot starts inactive until a card fills it.
		l_go.SetActive(false);
		return l_slot;
	}

	static GameObject PathFx(string i_name) {
		GameObject l_go = Obj(i_name, null);
		Emitter(l_go, 0.8f);
		// The component type is looked up by name in the assembly that holds Card.
		l_go.AddComponent(typeof(Card).Assembly.GetType("PathEffect"));
		return l_go;
	}

	static GameObject TrailFx(string i_name) {
		GameObject l_go = Obj(i_name, null);
		Box(l_go, new Vector3(0.4f, 0.4f, 0.4f)).isTrigger = true;
		Emitter(l_go, 0.3f);
		l_go.AddComponent<Trail>();
		return l_go;
	}

	static GameObject ScratchFx(string i_name) {
		GameObject l_go = Obj(i_name, null);
		Rend(l_go);
		l_go.AddComponent(typeof(Card).Assembly.GetType("Scratch"));
		return l_go;
	}

	static GameObject AnimatedFx(string i_name) {
		GameObject l_go = Obj(i_name, null);
		AnimatedEffect l_effect = l_go.AddComponent<AnimatedEffect>();
		l_effect.parentBone = Obj("Bone", l_go);
		GameObject l_particle = Obj("Particle", l_go);
		l_effect.particle = Emitter(l_particle, 0.5f);
		l_particle.SetActive(false);
		AnimationClip l_clip = new AnimationClip();
		l_clip.name = "attack";
		l_clip.length = 1.2f;
		AddEvent(l_clip, 0.2f, "triggerParticle");
		AddEvent(l_clip, 0.3f, "triggerSound");
		AddEvent(l_clip, 0.5f, "onAttackContact");
		AddEvent(l_clip, 0.6f, "triggerCameraShake");
		// Destroy fires at 1.2 s, the clip's full length, so the effect removes itself when the
		// clip ends.
		AddEvent(l_clip, 1.2f, "destroy");
		Animation l_animation = l_go.AddComponent<Animation>();
		l_animation.AddClip(l_clip, "attack");
		l_animation.clip = l_clip;
		l_animation.Play("attack");
		return l_go;
	}

	static void AddEvent(AnimationClip i_clip, float i_time, string i_function) {
		AnimationEvent l_event = new AnimationEvent();
		l_event.time = i_time;
		l_event.functionName = i_function;
		i_clip.AddEvent(l_event);
	}

	static GameObject Particles(string i_name, float i_lifetime) {
		GameObject l_go = Obj(i_name, null);
		Emitter(l_go, i_lifetime);
		return l_go;
	}

	static GameObject EffectDict() {
		GameObject l_go = Obj("EffectDict", null);
		EffectDict l_dict = l_go.AddComponent<EffectDict>();
		// Every public AudioClip or AudioClip[] field gets a placeholder named after the field.
		// Fields of other types are left as they are.
		foreach (FieldInfo l_field in typeof(EffectDict).GetFields()) {
			AudioClip l_clip = new AudioClip();
			l_clip.name = l_field.Name;
			if (l_field.FieldType == typeof(AudioClip)) {
				l_field.SetValue(l_dict, l_clip);
			} else if (l_field.FieldType == typeof(AudioClip[])) {
				l_field.SetValue(l_dict, new[] { l_clip });
			}
		}
		return l_go;
	}
}
