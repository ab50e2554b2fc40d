/*
 * A Unity component for one battle card that holds its hp, stun level and a row of skill slots,
 * and plays its attack visuals. A turn starts in executeSlots, which turns the dice into a list of
 * consumable colours and then walks the slots through delayed calls. Each slot that matches fires
 * an effect, marks the dice it used and schedules the next check after the artwork's animation
 * length. Hits come back through onAttackContact, which applies the slot's attack to the target
 * once per slot. After the last slot, onAttackOver clears stuns on the attacking side, kills a
 * target whose hp reached zero and hands control back to Battle.
 */
using System;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.Data;
using UnityEngine;
using System.Collections.Generic;

public class Card : MonoBehaviour
{
	/// <summary>
	/// One die's colour for the current turn. isUsed marks the die as spent by a slot, so a slot
	/// needing two dice of one colour needs two such dice. executeNextSlot clears every flag
	/// whenever it skips a slot.
	/// </summary>
	public class ConsumableColor {
		public SkillDO.DiceType type;
		public bool isUsed;
		public Dice dice;

		public ConsumableColor(SkillDO.DiceType type, Dice dice) {
			this.type = type;
			this.dice = dice;
		}
	}

	/// <summary>
	/// Plain snapshot of id, hp and stun level, built by getCardStatus.
	/// </summary>
	public class CardStatus {
		public string id;
		public float hp;
		public int levelStunned;
	}
 
	/// <summary>
	/// Chooses which team list onAttackOver and fireHealEffect read, and which way attack effects
	/// are turned or mirrored.
	/// </summary>
	public enum Side{HOME,VISITOR};

	public string id;
	/// <summary>
	/// Resting position set by appear. Shaking, release and the target-select move all return the
	/// card here.
	/// </summary>
	internal Vector3 originalPos = Vector3.zero;
	public Slot[] slots;
	public UILabel lblTitle;
	public UILabel lblHp;
	public GameObject artQuad;
	public ParticleSystem glowParticles;
	public GameObject glowQuad;
	public Material glowRed;
	public Material glowGreen;
	/// <summary>
	/// Selects the title, the material, the attack branch, the sounds and the animation length.
	/// Values of 100000 and above all share the painted X effect.
	/// </summary>
	public EnumArtwork artworkID;
	private string title;
	/// <summary>
	/// Kept as a float so LeanTween can drive it through setHp, which rounds each value it
	/// receives.
	/// </summary>
	private float hp;
	private int maxHp;
	private Card targetCard;
	internal Quaternion originalRotation;
	/// <summary>
	/// Slots whose level is at or below this value count as stunned. Zero means the card is not
	/// stunned.
	/// </summary>
	internal int levelStunned;
	internal Side side;
	
	/// <summary>
	/// Seconds of shaking left. shake adds to it, so calls stack.
	/// </summary>
	private float shakeTimer;
	/// <summary>
	/// Set when any slot fires during this turn. If none fires, the DICE_PASS sound plays at the
	/// end.
	/// </summary>
	private bool atLeastOneSlotExecuted;
	/// <summary>
	/// Index of the slot being tried. onAttackContact and executeSlot's delay also read it, so it
	/// must not change while an effect is still in flight.
	/// </summary>
	private int currentSlot;
	private List<ConsumableColor> colors;
	/// <summary>
	/// Makes sure the slot's attack is applied once per slot, even if several projectiles report
	/// contact.
	/// </summary>
	private bool isAttackContacted;

	void Start () {
		// Sets the shader on sharedMaterial, which changes the material asset itself rather than a
		// per-card copy.
		glowQuad.renderer.sharedMaterial.shader = Shader.Find("Mobile/Particles/Additive");
	}

	/// <summary>
	/// Starts the card at full health: maxHp and hp take the same value, and the title and art come
	/// from the artwork.
	/// </summary>
	internal void init(string id, int artworkId, int hp) {
		this.id = id;
		maxHp = hp;
		artworkID = (EnumArtwork)artworkId;
		setHp(hp);
		setTitle(Artwork.getTitle(artworkID));
		artQuad.renderer.material = Artwork.getMaterial(artworkID);
	}

	/// <summary>
	/// Each branch loads a prefab from Resources and hands this card and the target to its
	/// component. No branch changes hp itself. An artworkID with no branch spawns nothing.
	/// </summary>
	internal void attack(Card card) {
		// Checked before every named artwork, so any ID of 100000 or more takes this path.
		if((int)artworkID >= 100000) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/PaintedX"));
			Scratch scratch = gObj.GetComponent<Scratch>();
			scratch.init(this, card, 0);
		}
		else if(artworkID == EnumArtwork.ATHENA) {
			initAnimatedEffect(card, "AttackEffects/AncientGreek/ScrollEffect");
		}
		else if(artworkID == EnumArtwork.ARTEMIS) {
			// Tilts the arrows 45 degrees on the home side and -45 on the visitor side.
			var angleY =  isHome ? 45 : -45;
			for (int i = 0; i < 3; ++i) {
				var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/AncientGreek/ArrowArtemis"));
				Trail trail = gObj.GetComponent<Trail>();
				// With int arguments Random.Range excludes the upper bound, so the spread is -20
				// to 19.
				int angleX = UnityEngine.Random.Range(-20, 20);
				if(isVisitor) {
					// This mirrors the spread for the visitor side, which faces the other way: 10
					// becomes 170 and -10 becomes -170.
					angleX = angleX > 0 ? 180 - angleX : -180 - angleX;
				}
				trail.transform.rotation = Quaternion.Euler(angleY, angleX, 0);
				// Start point is jittered up to half a unit in x at height 2.5. It sits 2 units
				// lower in z than originalPos for home (z - 2) and 2 higher for visitor (z + 2).
				trail.init(this, new Vector3(originalPos.x + UnityEngine.Random.Range(-0.5f, 0.5f), 2.5f, originalPos.z - (isHome ? 2 : -2)), card);
			}
			Audio.Instance().PlayEffect(Effect.CARD_ROBIN_ARROW_FLY);
		}
		else if(artworkID == EnumArtwork.VULCAN) {
			initAnimatedEffect(card, "AttackEffects/AncientGreek/Anvil");
		}
		else if(artworkID == EnumArtwork.PANDORA) {
			initAnimatedEffect(card, "AttackEffects/AncientGreek/PandoraGhost");
		}
		else if(artworkID == EnumArtwork.SISTERSOFFATE) {
			initAnimatedEffect(card, "AttackEffects/AncientGreek/Strings");
		}
		else if(artworkID == EnumArtwork.ACHILLIES) {
			initAnimatedEffect(card, "AttackEffects/AncientGreek/TrojanShield");
		}
		else if(artworkID == EnumArtwork.HERCULES) {
			initAnimatedEffect(card, "AttackEffects/AncientGreek/Fist");
		}
		else if(artworkID == EnumArtwork.ATLAS) {
			initAnimatedEffect(card, "AttackEffects/AncientGreek/Boulder");
		}
		else if(artworkID == EnumArtwork.HADES) {
			initAnimatedEffect(card, "AttackEffects/AncientGreek/SkeletonHand");
		}
		else if(artworkID == EnumArtwork.ARES) {
			initAnimatedEffect(card, "AttackEffects/AncientGreek/SwordEffect");
		}
		else if(artworkID == EnumArtwork.CUPID) {
			initAnimatedEffect(card, "AttackEffects/AncientGreek/HeartEffect");
		}
		else if(artworkID == EnumArtwork.POSEIDON) {
			initAnimatedEffect(card, "AttackEffects/AncientGreek/TridentEffect");
		}
		else if(artworkID == EnumArtwork.LEONIDAS) {
			initAnimatedEffect(card, "AttackEffects/AncientGreek/SpearEffect");
		}
		else if(artworkID == EnumArtwork.APHRODITE) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/AncientGreek/Opucuk"));
			Scratch scratch = gObj.GetComponent<Scratch>();
			scratch.init(this, card, 0);
			Audio.Instance().PlayEffect(Effect.CARD_GREEK_APHRODIT);
		}
		else if(artworkID == EnumArtwork.APOLLO) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/AncientGreek/NotesApollo"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			// Four-point path, repeated by the later PathEffect branches. For a home card at
			// (0,0,-3) aiming at (1,0,3): p1 = (0.7,0.8,-2.5), p2 = (0.3,0.7,2.5), and the start
			// becomes (0,-0.12,-3). The start's y is lowered only after p1 has been built from the
			// original height.
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_GREEK_APOLLO);
		}
		else if(artworkID == EnumArtwork.CHRONOS) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/AncientGreek/Stars"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_GREEK_CHRONOS);
		}
		else if(artworkID == EnumArtwork.DYONYSOS) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/AncientGreek/BubbleDyonysos"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_GREEK_DYONYSOS);
		}
		else if(artworkID == EnumArtwork.ICARUS) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/AncientGreek/Wind"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_GREEK_ICARUS);
		}
		else if(artworkID == EnumArtwork.PROMETHEUS) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/AncientGreek/Fire"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_GREEK_PROMETHEUS);
		}
		else if(artworkID == EnumArtwork.ZEUS) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/AncientGreek/Lightning"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_GREEK_ZEUS_LIGHTNING);
		}
		else if(artworkID == EnumArtwork.RAPUNZEL) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/Toka"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_RAPUNZEL_ATTACK);
		}
		else if(artworkID == EnumArtwork.PINOCHIO) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/Vidalar"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_PINOCCHIO_ATTACK);
		}
		else if(artworkID == EnumArtwork.TINMAN) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/OilDrops"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_TINMAN_ATTACK);
		}
		else if(artworkID == EnumArtwork.KING) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/Coin"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_KING_ATTACK);
		}
		else if(artworkID == EnumArtwork.HANSELGRATEL) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/CaneCandy"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_HG_ATTACK);
		}
		else if(artworkID == EnumArtwork.DJINN) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/Glitters"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_DJINN_ATTACK);
		}
		else if(artworkID == EnumArtwork.ALICE) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/Mushroom"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_ALICE_ATTACK);
		}
		else if(artworkID == EnumArtwork.PIGGIES) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/Bricks"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_PIGGIES_ATTACK);
		}
		else if(artworkID == EnumArtwork.BEAST) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/Bubble"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_BEAST_ATTACK);
		}
		else if(artworkID == EnumArtwork.HUNTER) {
			// Three axes, each pitched -90, turned 180 for the visitor, then spun a random -60 to
			// 59 degrees about its own forward axis. They start at height 0.
			for (int i = 0; i < 3; ++i) {
				var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/Balta"));
				Trail trail = gObj.GetComponent<Trail>();
				trail.transform.rotation = Quaternion.Euler(-90, isVisitor ? 180 : 0, 0);
				trail.transform.Rotate(trail.transform.forward, (float)UnityEngine.Random.Range(-60, 60));
				trail.init(this, new Vector3(originalPos.x + UnityEngine.Random.Range(-0.5f, 0.5f), 0, originalPos.z - (isHome ? 2 : -2)), card);
			}
			Audio.Instance().PlayEffect(Effect.CARD_HUNTER_AXE_FLY);
		}
		else if(artworkID == EnumArtwork.PUSSINBOOTS) {
			// Two scratch effects, given 0 and then 0.25 as the third argument.
			for (int i = 0; i < 2; ++i) {
				var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/PussScratch"));
				Scratch scratch = gObj.GetComponent<Scratch>();
				scratch.init(this, card, i * 0.25f);
			}
			Audio.Instance().PlayEffect(Effect.CARD_CAT_MEOW);
		}
		else if(artworkID == EnumArtwork.CHESHIRECAT) {
			for (int i = 0; i < 2; ++i) {
				var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/PussScratch"));
				Scratch scratch = gObj.GetComponent<Scratch>();
				scratch.init(this, card, i * 0.25f);
			}
			Audio.Instance().PlayEffect(Effect.CARD_CHESIRE_MEOW);
		}
		else if(artworkID == EnumArtwork.REDRIDINGHOOD) {
			for (int i = 0; i < 3; ++i) {
				var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/Cookie"));
				Trail trail = gObj.GetComponent<Trail>();
				// Uses a wider random yaw range, -60 to 59, than the arrow branches.
				int angleX = UnityEngine.Random.Range(-60, 60);
				if(isVisitor) {
					angleX = angleX > 0 ? 180 - angleX : -180 + angleX;
				}
				trail.transform.rotation = Quaternion.Euler(0, angleX, 0);
				trail.init(this, new Vector3(originalPos.x + UnityEngine.Random.Range(-0.5f, 0.5f), 2, originalPos.z - (isHome ? 2 : -2)), card);
			}
			Audio.Instance().PlayEffect(Effect.CARD_SNOW_WHITE_APPLE_FLY);
		}
		else if(artworkID == EnumArtwork.ROBINHOOD) {
			var angleY =  isHome ? 45 : -45;
			for (int i = 0; i < 3; ++i) {
				var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/Arrow"));
				Trail trail = gObj.GetComponent<Trail>();
				int angleX = UnityEngine.Random.Range(-20, 20);
				if(isVisitor) {
					angleX = angleX > 0 ? 180 - angleX : -180 + angleX;
				}
				trail.transform.rotation = Quaternion.Euler(angleY, angleX, 0);
				trail.init(this, new Vector3(originalPos.x + UnityEngine.Random.Range(-0.5f, 0.5f), 4, originalPos.z - (isHome ? 2 : -2)), card);
			}
			Audio.Instance().PlayEffect(Effect.CARD_ROBIN_ARROW_FLY);
		}
		else if(artworkID == EnumArtwork.JACK) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/Leaf"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_JACK_ATTACK);
		}
		else if(artworkID == EnumArtwork.MALEFICENT) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/DarkLeaf"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_MALEFICENT_ATTACK);
		}
		else if(artworkID == EnumArtwork.PIDEPIPER) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/Notes"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_PIPER_ATTACK);
		}
		else if(artworkID == EnumArtwork.SLEEPINGBEAUTY) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/ZZZ"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_SLEEPING_BEAUTY_ATTACK);
		}
		else if(artworkID == EnumArtwork.SNOWWHITE) {
			for (int i = 0; i < 3; ++i) {
				var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/Apple"));
				Trail trail = gObj.GetComponent<Trail>();
				int angleX = UnityEngine.Random.Range(-20, 20);
				if(isVisitor) {
					angleX = angleX > 0 ? 180 - angleX : -180 + angleX;
				}
				trail.transform.rotation = Quaternion.Euler(0, angleX, 0);
				// Unlike the other Trail branches, the apples start 2 units above the card itself,
				// with no z offset.
				trail.init(this, new Vector3(originalPos.x + UnityEngine.Random.Range(-0.5f, 0.5f), originalPos.y + 2, originalPos.z), card);
			}
			Audio.Instance().PlayEffect(Effect.CARD_SNOW_WHITE_APPLE_FLY);
		}
		else if(artworkID == EnumArtwork.DWARFS) {
			var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/Stone"));
			PathEffect pathEffect = gObj.GetComponent<PathEffect>();
			var us = originalPos;
			var p1 = new Vector3(us.x + 0.7f, us.y + 0.8f, us.z + (isHome ? 0.5f : -0.5f));
			var op = card.transform.position;
			var p2 = new Vector3(op.x - 0.7f, op.y + .7f, op.z + (isHome ? -0.5f : 0.5f));
			us.y = -0.12f;
			pathEffect.init(this, us, p1, p2, op, card);
			Audio.Instance().PlayEffect(Effect.CARD_DWARF_ATTACK);
		}
	}

	/// <summary>
	/// Spawns a prefab with an AnimatedEffect. It turns the prefab 180 degrees for any card not on
	/// the home side, then places it on the target after init has run.
	/// </summary>
	private void initAnimatedEffect(Card card, string name) {
		var gObj = (GameObject)Instantiate(Resources.Load(name));
		if(!isHome) {
			gObj.transform.Rotate(new Vector3(0, 180, 0));
		}
		AnimatedEffect animatedEffect = gObj.GetComponent<AnimatedEffect>();
		animatedEffect.init(this, card);
		animatedEffect.transform.position = card.transform.position;
	}

	/// <summary>
	/// Adds to the remaining shake time. Two calls of 0.2 shake the card for 0.4 seconds.
	/// </summary>
	public void shake(float time) {
		shakeTimer += time;
	}

	/// <summary>
	/// Green glow marks the card whose turn it is, red marks a target. Clear removes particles
	/// already emitted in the previous colour before startColor changes.
	/// </summary>
	internal void select(bool isSelected, bool isTurn = false) {
		if(isSelected) {
			glowParticles.Clear();
			if(isTurn) {
				glowParticles.startColor = new Color(0.407f, 1, 0, 1);
				glowQuad.renderer.material = glowGreen;
			}
			else {
				glowParticles.startColor = new Color(1, 0, 0, 1);
				glowQuad.renderer.material = glowRed;
			}
			glowQuad.SetActive(true);
			glowParticles.gameObject.SetActive(true);
		}
		else {
			glowQuad.SetActive(false);
			glowParticles.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Tweens position and rotation back to the stored rest state over one second.
	/// </summary>
	internal void release() {
		iTween.MoveTo(gameObject, originalPos, 1);
		iTween.RotateTo(gameObject, originalRotation.eulerAngles, 1);
	}

	public string getTitle() {
		return title;
	}

	public float getHp() {
		return hp;
	}

	public int getMaxHp() {
		return maxHp;
	}

	/// <summary>
	/// Fills the first inactive slot in array order, which is also the order executeNextSlot tries
	/// them. Throws when every slot is already active.
	/// </summary>
	public void addSlot(EnumSkill type, int level, int amount, float multiplier, List<SkillDO.DiceType> elements) {
		Slot s = null;
		foreach(var slot in slots) {
			if(!slot.gameObject.activeSelf) {
				s = slot;
				break;
			}
		}
		if(s != null) {
			s.init(this, type, level, amount, elements, multiplier);
			s.gameObject.SetActive(true);
		}
		else {
			throw new Exception("No slots available");
		}
	}

	/// <summary>
	/// Each frame while shaking, the card is placed within 0.03 units of originalPos. Mathf.Max
	/// clamps the timer at 0, so the equality check is reached and the card snaps back exactly.
	/// </summary>
	void Update () {
		if(shakeTimer > 0) {
			shakeTimer = Mathf.Max(0, shakeTimer - Time.deltaTime);
			if(shakeTimer == 0) {
				transform.position = originalPos;
			}
			else {
				transform.position = originalPos + UnityEngine.Random.insideUnitSphere * 0.03f;
			}
		}
	}

	/// <summary>
	/// Null dice are skipped, and frozen dice are switched out of that state as they are collected.
	/// The first slot is tried after a one-second delay.
	/// </summary>
	internal void executeSlots(Dice[] dices, Card targetCard) {
		atLeastOneSlotExecuted = false;
		this.targetCard = targetCard;

		colors = new List<ConsumableColor>();
		foreach(Dice dice in dices) {
			if(dice != null) {
				colors.Add(new ConsumableColor(dice.getColor(), dice));
				if(dice.isFrozen()) {
					dice.switchState();
				}
			}
		}

		currentSlot = 0;
		LeanTween.delayedCall(1f, executeNextSlot);
	}
	
	/// <summary>
	/// A slot fires only if it is enabled, its level is above levelStunned and its elements match
	/// the dice. With levelStunned 2, a level 2 slot is skipped. After a slot fires, executeSlot
	/// calls back here with the same index, since only the skip branch advances currentSlot. The
	/// flags executeSlot set are still set when matches is called again.
	/// </summary>
	private void executeNextSlot() {
		var slot = slots[currentSlot];
		if(slot.isEnabled() && slot.level > levelStunned && slot.matches(colors)) {
			executeSlot(slot);
			atLeastOneSlotExecuted = true;
		}
		else {
			foreach(var slotColor in colors) {
				slotColor.isUsed = false;
			}
			// Reaching the last index through the skip branch is the only way the turn ends here.
			if(currentSlot >= slots.Length - 1) {
				onAttackOver();
				if(!atLeastOneSlotExecuted) {
					Audio.Instance().PlayEffect(Effect.DICE_PASS);
				}
			}
			else {
				++currentSlot;
				executeNextSlot();
			}
		}
	}

	/// <summary>
	/// Stuns on the attacking side last one turn: active slots at or below each card's stun level
	/// are unstunned and the level resets to 0. targetCard must already be set by executeSlots or
	/// selectedTarget.
	/// </summary>
	internal void onAttackOver() {
		Card[] attackersCards;
		if(side == Side.HOME) {
			attackersCards = Battle.instance.getHomeCards();
		}
		else {
			attackersCards = Battle.instance.getVisitorCards();
		}
		foreach(var card in attackersCards) {
			foreach(var slot in card.slots) {
				if(slot.gameObject.activeSelf && slot.level <= card.levelStunned) {
					slot.unStun();
				}
			}
			card.levelStunned = 0;
		}

		// A dead target is clamped to 0 and killed, and Battle is told 1.3 seconds later instead
		// of at once.
		if(targetCard.getHp() <= 0) {
			targetCard.setHp(0);
			targetCard.killCard();
			LeanTween.delayedCall(1.3f, Battle.instance.onAttackEnd);
		}
		else {
			Battle.instance.onAttackEnd();
		}
	}

	/// <summary>
	/// Plays death visuals only: smoke, a 1.5-second desaturation tween from 0 to 1, grey tint on
	/// this renderer's materials, hidden slots and a camera shake.
	/// </summary>
	private void killCard() {
		Audio.Instance().PlayEffect(Effect.BATTLE_DEATH);
		var fog = ((GameObject)Instantiate(Resources.Load("Particles/BlackSmoke"))).GetComponent<ParticleSystem>();
		fog.transform.position = transform.position;
		LeanTween.value(gameObject, onUpdateSaturation, 0, 1, 1.5f);
		foreach(var material in renderer.materials) {
			material.color = new Color(0.3f, 0.3f, 0.3f, 1);
		}
		foreach(var slot in slots) {
			slot.gameObject.SetActive(false);
		}
		Battle.instance.shakeCamera();
	}

	private void onUpdateSaturation(float value) {
		// Reading renderer.material gives this renderer its own material instance, so only this
		// card's art is desaturated.
		artQuad.renderer.material.SetFloat("_Desaturate", value);
	}

	/// <summary>
	/// For each element the slot needs, marks the first unused die of that colour and blinks it.
	/// With elements [RED, RED] and dice RED, BLUE, RED, the first and third dice are marked. Stun
	/// slots skip any travelling effect and make contact at once. Other skill types only wait out
	/// the animation length.
	/// </summary>
	private void executeSlot(Slot slot) {
		slot.blink(1f);
		foreach(var color in slot.elements) {
			foreach(var consumableColor in colors) {
				if(color == consumableColor.type && !consumableColor.isUsed) {
					consumableColor.isUsed = true;
					consumableColor.dice.blink(1f);
					break;
				}
			}
		}
		// Reset before the effect starts so this slot's attack can be applied once.
		isAttackContacted = false;
		if(slot.type == EnumSkill.BASIC_ATTACK || slot.type == EnumSkill.DAMAGE) {
			attack(targetCard);
		}
		else if(slot.type == EnumSkill.HEAL) {
			fireHealEffect();
		}
		else if(slot.type == EnumSkill.STUN_1_ROUND) {
			onAttackContact();
		}
		LeanTween.delayedCall(Artwork.getAnimLength(artworkID, slots[currentSlot].type), executeNextSlot);
	}

	/// <summary>
	/// Draws a heal path from this card to each living card on its own side. Nothing here changes
	/// hp.
	/// </summary>
	public void fireHealEffect() {
		Audio.Instance().PlayEffect(Effect.BATTLE_HEAL);
		Card[] attackersCards = null;
		if(side == Side.HOME) {
			attackersCards = Battle.instance.getHomeCards();
		}
		else {
			attackersCards = Battle.instance.getVisitorCards();
		}
		foreach(var card in attackersCards) {
			if(card.isAlive) {
				var gObj = (GameObject)Instantiate(Resources.Load("AttackEffects/Heal"));
				PathEffect pathEffect = gObj.GetComponent<PathEffect>();
				var us = originalPos;
				var op = card.transform.position;
				// Decides which way the x offsets lean, so both control points bend toward the
				// other card.
				var isOppositeOnRight = us.x < op.x;
				var p1 = new Vector3(us.x + (isOppositeOnRight ? 0.2f : -0.2f), us.y + 0.2f, us.z + 0.2f);
				var p2 = new Vector3(op.x + (isOppositeOnRight ? -0.2f : 0.2f), op.y + .2f, op.z - 0.2f);
				pathEffect.init(this, us, p1, p2, op, card);
			}
		}
	}

	/// <summary>
	/// Plays the hit sound for the current slot's artwork. Zeus plays its electric sound three
	/// times, at 0, 0.1 and 0.2 seconds. Reads slots[currentSlot], so it must run before the next
	/// slot is chosen.
	/// </summary>
	internal void onAttackContact() {
		if(slots[currentSlot].type == EnumSkill.BASIC_ATTACK || slots[currentSlot].type == EnumSkill.DAMAGE) {
			if(artworkID == EnumArtwork.REDRIDINGHOOD) {
				Audio.Instance().PlayEffect(Effect.CARD_RED_RIDING_HOOD_ATTACK);
			}
			else if(artworkID == EnumArtwork.ROBINHOOD) {
				Audio.Instance().PlayEffect(Effect.CARD_ROBIN_ARROW_HIT);
			}
			else if(artworkID == EnumArtwork.ARTEMIS) {
				Audio.Instance().PlayEffect(Effect.CARD_GREEK_ARTEMIS);
			}
			else if(artworkID == EnumArtwork.SNOWWHITE) {
				Audio.Instance().PlayEffect(Effect.CARD_SNOW_WHITE_ATTACK);
			}
			else if(artworkID == EnumArtwork.HUNTER) {
				Audio.Instance().PlayEffect(Effect.CARD_HUNTER_ATTACK);
			}
			else if(artworkID == EnumArtwork.ZEUS) {
				Audio.Instance().PlayEffect(Effect.CARD_GREEK_ZEUS_ELECTRIC);
				LeanTween.delayedCall(0.1f, ()=>{Audio.Instance().PlayEffect(Effect.CARD_GREEK_ZEUS_ELECTRIC);});
				LeanTween.delayedCall(0.2f, ()=>{Audio.Instance().PlayEffect(Effect.CARD_GREEK_ZEUS_ELECTRIC);});
			}
		}
		else if(slots[currentSlot].type == EnumSkill.STUN_1_ROUND) {
			Audio.Instance().PlayEffect(Effect.BATTLE_STUN);
		}
		if(!isAttackContacted) {
			isAttackContacted = true;
			slots[currentSlot].attack(targetCard);
		}
	}
	
	/// <summary>
	/// hp drops at once. The tween then writes rounded in-between values back through setHp for 0.4
	/// seconds before settling at the new value.
	/// </summary>
	internal void damage(int amount) {
		LeanTween.value(gameObject, setHp, hp, hp - amount, 0.4f);
		hp -= amount;
	}
	
	/// <summary>
	/// Capped at maxHp: hp 8, max 10, heal 5 tweens to 10. Unlike damage, hp changes only through
	/// the tween.
	/// </summary>
	internal void heal(int amount) {
		LeanTween.value(gameObject, setHp, hp, Math.Min((float)maxHp, hp + amount), 0.4f);
	}

	/// <summary>
	/// Stun level 2 stuns every slot of level 1 or 2, whether or not that slot is active.
	/// </summary>
	internal void stun(int stunLevel) {
		this.levelStunned = stunLevel;
		foreach(var slot in slots) {
			if(slot.level <= levelStunned) {
				slot.stun();
			}
		}
	}

	/// <summary>
	/// Moves the card to the target's x and 0.5 units up over 0.5 seconds. iTween calls onCardMoved
	/// by its name string, so renaming that method breaks the chain without a compile error.
	/// </summary>
	internal void selectedTarget(Card targetHomeCard) {
		this.targetCard = targetHomeCard;
		var target = transform.position;
		target.x = targetHomeCard.transform.position.x;
		target.y += 0.5f;
		iTween.MoveTo(gameObject, iTween.Hash("position", target, "time", 0.5f, "oncomplete", "onCardMoved"));
	}

	/// <summary>
	/// Returns to originalPos after a 0.3-second delay and marks the target red. onCardReady, also
	/// called by name, then notifies Battle.
	/// </summary>
	private void onCardMoved() {
		iTween.MoveTo(gameObject, iTween.Hash("position", originalPos, "time", 0.5f, "delay", 0.3f, "oncomplete", "onCardReady"));
		targetCard.select(true, false);
	}

	private void onCardReady() {
		Battle.instance.onVisitorCardMoved();
	}

	/// <summary>
	/// Stores the value rounded to a whole number, so 7.6 becomes 8. The label only turns red at 0
	/// or below and its colour is never set back here.
	/// </summary>
	public void setHp(float hp) {
		this.hp = Mathf.RoundToInt(hp);
		lblHp.text = this.hp.ToString();
		if(hp <= 0) {
			lblHp.color = Color.red;
		}
	}

	internal bool isAlive {
		get { return hp > 0; }
	}

	internal bool isVisitor {
		get { return side == Side.VISITOR; }
	}

	internal bool isHome {
		get { return side == Side.HOME; }
	}

	public void setTitle(string title) {
		this.title = title;
		lblTitle.text = title;
	}

	internal bool isStunned() {
		return levelStunned > 0;
	}

	/// <summary>
	/// Checks every slot in the array, active or not. An empty array returns true.
	/// </summary>
	internal bool isAllSlotsStunned() {
		var allStunned = true;
		foreach(var slot in slots) {
			if(slot.level > levelStunned) {
				allStunned = false;
				break;
			}
		}
		return allStunned;
	}


	internal CardStatus getCardStatus() {
		CardStatus status = new CardStatus();
		status.id = id;
		status.hp = hp;
		status.levelStunned = levelStunned;
		return status;
	}

	/// <summary>
	/// Stores pos and the current rotation as the rest state. The card starts 5 units above and 2
	/// back, then flies in over 0.6 seconds. Each index adds 0.2 seconds of delay, so index 3
	/// starts at 0.6 seconds. A sound plays on arrival.
	/// </summary>
	internal void appear(Vector3 pos, int cardIndis) {
		originalPos = pos;
		originalRotation = transform.rotation;
		var source = pos;
		source.z -= 2;
		source.y += 5;
		transform.position = source;
		LeanTween.move(gameObject, pos, 0.6f).setDelay(cardIndis * 0.2f).setOnComplete(()=>{
			Audio.Instance().PlayEffect(Effect.CARD_DISTRIBUTE_START);
		});
	}
}
