/*
 * Holds every sound clip as an inspector-assigned field and maps an Effect value to one clip
 * through GetClip. Single-clip effects return their field directly. Effects backed by an array
 * return one element chosen at random on each call, so repeated plays of the same effect can vary.
 * Any Effect value without a case yields null rather than an error. Apart from the assigned clips,
 * the class keeps no state, and a lookup reads only Unity's random generator.
 */
using UnityEngine;
using System;

public class EffectDict : MonoBehaviour
{
	/// <summary>
	/// Single clips that GetClip returns as they are; a slot left unassigned comes back as null.
	/// </summary>
	public AudioClip CLICK;
	public AudioClip DICE_FIRST;
	public AudioClip DICE_LAST;
	public AudioClip DICE_PASS;
	public AudioClip BATTLE_DEATH;
	/// <summary>
	/// The array fields are variant pools that GetClip indexes at random. Each pool that is
	/// requested must hold at least one clip, because Range(0, 0) gives 0 and indexing an empty
	/// array throws IndexOutOfRangeException.
	/// </summary>
	public AudioClip[] BATTLE_HEAL;
    public AudioClip[] BATTLE_STUN;
	public AudioClip[] BATTLE_TURN;
	public AudioClip[] CARD_DISTRIBUTE_START;
	public AudioClip[] CARD_DISTRIBUTE;
    public AudioClip[] FREEZE;
    public AudioClip[] DISSOLVE_FREEZE;
    public AudioClip[] DEVICE_RUN;

    /// <summary>
    /// Per-card pools. The Robin, Snow White and Hunter cards have separate pools for the flying
    /// projectile and for the hit or attack.
    /// </summary>
    public AudioClip[] CARD_ALICE_ATTACK;
    public AudioClip[] CARD_TINMAN_ATTACK;
    public AudioClip[] CARD_BEAST_ATTACK;
    public AudioClip[] CARD_CAT_ATTACK;
    public AudioClip[] CARD_CHESIRE_MEOW;
    public AudioClip[] CARD_COMMON_BASIC;
    public AudioClip[] CARD_COMMON_FIRE;
    public AudioClip[] CARD_COMMON_LIGHTNING;
    public AudioClip[] CARD_COMMON_POISON;
    public AudioClip[] CARD_CAT_MEOW;
    public AudioClip[] CARD_DJINN_ATTACK;
    public AudioClip[] CARD_PIGGIES_ATTACK;
    public AudioClip[] CARD_HG_ATTACK;
    public AudioClip[] CARD_KING_ATTACK;
    public AudioClip[] CARD_MALEFICENT_ATTACK;
    public AudioClip[] CARD_PINOCCHIO_ATTACK;
    public AudioClip[] CARD_RAPUNZEL_ATTACK;
    public AudioClip[] CARD_DWARF_ATTACK;
    public AudioClip[] CARD_JACK_ATTACK;
    public AudioClip[] CARD_RED_RIDING_HOOD_ATTACK;
    public AudioClip[] CARD_PIPER_ATTACK;
    public AudioClip[] CARD_ROBIN_ARROW_FLY;
    public AudioClip[] CARD_ROBIN_ARROW_HIT;
    public AudioClip[] CARD_SLEEPING_BEAUTY_ATTACK;
    public AudioClip[] CARD_SNOW_WHITE_APPLE_FLY;
    public AudioClip[] CARD_SNOW_WHITE_ATTACK;
    public AudioClip[] CARD_HUNTER_AXE_FLY;
    public AudioClip[] CARD_HUNTER_ATTACK;    
    
	/// <summary>
	/// Greek card pools. Zeus has two pools, ELECTRIC and LIGHTNING, each reached through its own
	/// Effect value.
	/// </summary>
	public AudioClip[] CARD_GREEK_ACHILLES;
	public AudioClip[] CARD_GREEK_APHRODIT;
	public AudioClip[] CARD_GREEK_APOLLO;
	public AudioClip[] CARD_GREEK_ARES;
	public AudioClip[] CARD_GREEK_ARTEMIS;
	public AudioClip[] CARD_GREEK_ATHENA;
	public AudioClip[] CARD_GREEK_ATLAS;
	public AudioClip[] CARD_GREEK_CUPID;
	public AudioClip[] CARD_GREEK_DYONYSOS;
	public AudioClip[] CARD_GREEK_HADES;
	public AudioClip[] CARD_GREEK_HERCULES;
	public AudioClip[] CARD_GREEK_ICARUS;
	public AudioClip[] CARD_GREEK_CHRONOS;
	public AudioClip[] CARD_GREEK_LEONIDAS;
	public AudioClip[] CARD_GREEK_PANDORA;
	public AudioClip[] CARD_GREEK_POSEIDON;
	public AudioClip[] CARD_GREEK_PROMETHEUS;
	public AudioClip[] CARD_GREEK_SISTERSOFFATE;
	public AudioClip[] CARD_GREEK_VULCAN;
	public AudioClip[] CARD_GREEK_ZEUS_ELECTRIC;
	public AudioClip[] CARD_GREEK_ZEUS_LIGHTNING;
    
    /// <summary>
    /// These UI clips are single clips again, several split into a witch and a knight variant.
    /// GetClip does not choose between them; the caller names the variant in the Effect value it
    /// passes.
    /// </summary>
    public AudioClip UI_CARDREADY_WITCH;
    public AudioClip UI_CARDREADY_KNIGHT;
    
    public AudioClip UI_MEMORYRECYCLE_WITCH;
    public AudioClip UI_MEMORYRECYCLE_KNIGHT;
    
    public AudioClip UI_MENU_GOTOBATTLE;
    public AudioClip UI_MENU_FRIENDS;
    public AudioClip UI_MENU_BATTLEPANEL_KNIGHT;
    public AudioClip UI_MENU_BATTLEPANEL_WITCH;
    public AudioClip UI_MENU_PROFILE;
    public AudioClip UI_MENU_SHOP;
    public AudioClip UI_MENU_PICKMEMORY_KNIGHT;
    public AudioClip UI_MENU_PICKMEMORY_WITCH;
    
    public AudioClip UI_BATTLE_WIN;
    public AudioClip UI_BATTLE_LOSE;
    public AudioClip UI_BATTLE_EMOTICON_POPUP;

	/// <summary>
	/// Looks the effect up in one switch and returns the matching clip without caching the pick.
	/// For a pool, UnityEngine.Random.Range(0, Length) with integer arguments excludes the upper
	/// bound, so a pool of 3 clips yields index 0, 1 or 2 with equal chance and never 3. Case order
	/// does not affect the result, since each Effect value appears in just one case.
	/// </summary>
	public AudioClip GetClip(Effect i_effect)
	{
		switch(i_effect)
		{
		// These five cases return the same fixed clip on every call.
		case Effect.CLICK:
			return CLICK;
		case Effect.BATTLE_DEATH:
			return BATTLE_DEATH;
		case Effect.DICE_PASS:
			return DICE_PASS;
		case Effect.DICE_FIRST:
			return DICE_FIRST;
		case Effect.DICE_LAST:
			return DICE_LAST;
		// Pooled effects start here. Each call picks a fresh index, so two heals in a row may play
		// the same clip or different ones.
		case Effect.BATTLE_HEAL:
			// Example: with BATTLE_HEAL holding 2 clips, Range(0, 2) returns 0 or 1.
			return BATTLE_HEAL[UnityEngine.Random.Range(0, BATTLE_HEAL.Length)];
        case Effect.BATTLE_STUN:
            return BATTLE_STUN[UnityEngine.Random.Range(0, BATTLE_STUN.Length)];
		case Effect.BATTLE_TURN:
			return BATTLE_TURN[UnityEngine.Random.Range(0, BATTLE_TURN.Length)];
		case Effect.CARD_DISTRIBUTE_START:
			return CARD_DISTRIBUTE_START[UnityEngine.Random.Range(0, CARD_DISTRIBUTE_START.Length)];
		case Effect.CARD_DISTRIBUTE:
			return CARD_DISTRIBUTE[UnityEngine.Random.Range(0, CARD_DISTRIBUTE.Length)];
		case Effect.FREEZE:
			return FREEZE[UnityEngine.Random.Range(0, FREEZE.Length)];
	     // DISSOLVE_FREEZE has its own pool, separate from FREEZE, so filling one leaves the other
	     // as it was.
	     case Effect.DISSOLVE_FREEZE:
			return DISSOLVE_FREEZE[UnityEngine.Random.Range(0, DISSOLVE_FREEZE.Length)];

		case Effect.DEVICE_RUN:
			return DEVICE_RUN[UnityEngine.Random.Range(0, DEVICE_RUN.Length)];
        // Card cases are listed in a different order than the fields. A card sound needs both its
        // field and a case here; without the case its Effect value falls to the default and gets
        // null.
        case Effect.CARD_BEAST_ATTACK:
            return CARD_BEAST_ATTACK[UnityEngine.Random.Range(0, CARD_BEAST_ATTACK.Length)];
        case Effect.CARD_ALICE_ATTACK:
            return CARD_ALICE_ATTACK[UnityEngine.Random.Range(0, CARD_ALICE_ATTACK.Length)];
        case Effect.CARD_TINMAN_ATTACK:
            return CARD_TINMAN_ATTACK[UnityEngine.Random.Range(0, CARD_TINMAN_ATTACK.Length)];
        case Effect.CARD_CAT_ATTACK:
            return CARD_CAT_ATTACK[UnityEngine.Random.Range(0, CARD_CAT_ATTACK.Length)];    
        // CARD_CAT_MEOW and CARD_CHESIRE_MEOW are separate pools with separate cases.
        case Effect.CARD_CAT_MEOW:
            return CARD_CAT_MEOW[UnityEngine.Random.Range(0, CARD_CAT_MEOW.Length)];
        case Effect.CARD_DWARF_ATTACK:
            return CARD_DWARF_ATTACK[UnityEngine.Random.Range(0, CARD_DWARF_ATTACK.Length)];
		case Effect.CARD_JACK_ATTACK:
			return CARD_JACK_ATTACK[UnityEngine.Random.Range(0, CARD_JACK_ATTACK.Length)];
		case Effect.CARD_CHESIRE_MEOW:
			return CARD_CHESIRE_MEOW[UnityEngine.Random.Range(0, CARD_CHESIRE_MEOW.Length)];
		case Effect.CARD_COMMON_BASIC:
			return CARD_COMMON_BASIC[UnityEngine.Random.Range(0, CARD_COMMON_BASIC.Length)];
		case Effect.CARD_COMMON_FIRE:
			return CARD_COMMON_FIRE[UnityEngine.Random.Range(0, CARD_COMMON_FIRE.Length)];
		case Effect.CARD_COMMON_LIGHTNING:
			return CARD_COMMON_LIGHTNING[UnityEngine.Random.Range(0, CARD_COMMON_LIGHTNING.Length)];
		case Effect.CARD_COMMON_POISON:
			return CARD_COMMON_POISON[UnityEngine.Random.Range(0, CARD_COMMON_POISON.Length)];
		case Effect.CARD_DJINN_ATTACK:
			return CARD_DJINN_ATTACK[UnityEngine.Random.Range(0, CARD_DJINN_ATTACK.Length)];
		case Effect.CARD_PIGGIES_ATTACK:
			return CARD_PIGGIES_ATTACK[UnityEngine.Random.Range(0, CARD_PIGGIES_ATTACK.Length)];
		case Effect.CARD_HG_ATTACK:
			return CARD_HG_ATTACK[UnityEngine.Random.Range(0, CARD_HG_ATTACK.Length)];
		case Effect.CARD_KING_ATTACK:
			return CARD_KING_ATTACK[UnityEngine.Random.Range(0, CARD_KING_ATTACK.Length)];
		case Effect.CARD_MALEFICENT_ATTACK:
			return CARD_MALEFICENT_ATTACK[UnityEngine.Random.Range(0, CARD_MALEFICENT_ATTACK.Length)];
		case Effect.CARD_PINOCCHIO_ATTACK:
			return CARD_PINOCCHIO_ATTACK[UnityEngine.Random.Range(0, CARD_PINOCCHIO_ATTACK.Length)];
		case Effect.CARD_RAPUNZEL_ATTACK:
			return CARD_RAPUNZEL_ATTACK[UnityEngine.Random.Range(0, CARD_RAPUNZEL_ATTACK.Length)];
		case Effect.CARD_RED_RIDING_HOOD_ATTACK:
			return CARD_RED_RIDING_HOOD_ATTACK[UnityEngine.Random.Range(0, CARD_RED_RIDING_HOOD_ATTACK.Length)];
		case Effect.CARD_PIPER_ATTACK:
			return CARD_PIPER_ATTACK[UnityEngine.Random.Range(0, CARD_PIPER_ATTACK.Length)];
		// Flight and hit come from separate pools, so each needs its own Effect value to be
		// requested.
		case Effect.CARD_ROBIN_ARROW_FLY:
			return CARD_ROBIN_ARROW_FLY[UnityEngine.Random.Range(0, CARD_ROBIN_ARROW_FLY.Length)];
		case Effect.CARD_ROBIN_ARROW_HIT:
			return CARD_ROBIN_ARROW_HIT[UnityEngine.Random.Range(0, CARD_ROBIN_ARROW_HIT.Length)];
		case Effect.CARD_SLEEPING_BEAUTY_ATTACK:
			return CARD_SLEEPING_BEAUTY_ATTACK[UnityEngine.Random.Range(0, CARD_SLEEPING_BEAUTY_ATTACK.Length)];
		case Effect.CARD_SNOW_WHITE_APPLE_FLY:
			return CARD_SNOW_WHITE_APPLE_FLY[UnityEngine.Random.Range(0, CARD_SNOW_WHITE_APPLE_FLY.Length)];
		case Effect.CARD_SNOW_WHITE_ATTACK:
			return CARD_SNOW_WHITE_ATTACK[UnityEngine.Random.Range(0, CARD_SNOW_WHITE_ATTACK.Length)];
		case Effect.CARD_HUNTER_AXE_FLY:
			return CARD_HUNTER_AXE_FLY[UnityEngine.Random.Range(0, CARD_HUNTER_AXE_FLY.Length)];
		case Effect.CARD_HUNTER_ATTACK:
			return CARD_HUNTER_ATTACK[UnityEngine.Random.Range(0, CARD_HUNTER_ATTACK.Length)];	
		// Greek cases use the same random pick. POSEIDON and PROMETHEUS are listed before PANDORA,
		// unlike the fields, which has no effect on lookup.
		case Effect.CARD_GREEK_ACHILLES:
			return CARD_GREEK_ACHILLES[UnityEngine.Random.Range(0, CARD_GREEK_ACHILLES.Length)];
		case Effect.CARD_GREEK_APHRODIT:
			return CARD_GREEK_APHRODIT[UnityEngine.Random.Range(0, CARD_GREEK_APHRODIT.Length)];
		case Effect.CARD_GREEK_APOLLO:
			return CARD_GREEK_APOLLO[UnityEngine.Random.Range(0, CARD_GREEK_APOLLO.Length)];
		case Effect.CARD_GREEK_ARES:
			return CARD_GREEK_ARES[UnityEngine.Random.Range(0, CARD_GREEK_ARES.Length)];
		case Effect.CARD_GREEK_ARTEMIS:
			return CARD_GREEK_ARTEMIS[UnityEngine.Random.Range(0, CARD_GREEK_ARTEMIS.Length)];
		case Effect.CARD_GREEK_ATHENA:
			return CARD_GREEK_ATHENA[UnityEngine.Random.Range(0, CARD_GREEK_ATHENA.Length)];
		case Effect.CARD_GREEK_ATLAS:
			return CARD_GREEK_ATLAS[UnityEngine.Random.Range(0, CARD_GREEK_ATLAS.Length)];
		case Effect.CARD_GREEK_CUPID:
			return CARD_GREEK_CUPID[UnityEngine.Random.Range(0, CARD_GREEK_CUPID.Length)];
		case Effect.CARD_GREEK_DYONYSOS:
			return CARD_GREEK_DYONYSOS[UnityEngine.Random.Range(0, CARD_GREEK_DYONYSOS.Length)];
		case Effect.CARD_GREEK_HADES:
			return CARD_GREEK_HADES[UnityEngine.Random.Range(0, CARD_GREEK_HADES.Length)];
		case Effect.CARD_GREEK_HERCULES:
			return CARD_GREEK_HERCULES[UnityEngine.Random.Range(0, CARD_GREEK_HERCULES.Length)];
		case Effect.CARD_GREEK_ICARUS:
			return CARD_GREEK_ICARUS[UnityEngine.Random.Range(0, CARD_GREEK_ICARUS.Length)];
		case Effect.CARD_GREEK_CHRONOS:
			return CARD_GREEK_CHRONOS[UnityEngine.Random.Range(0, CARD_GREEK_CHRONOS.Length)];
		case Effect.CARD_GREEK_LEONIDAS:
			return CARD_GREEK_LEONIDAS[UnityEngine.Random.Range(0, CARD_GREEK_LEONIDAS.Length)];
        case Effect.CARD_GREEK_POSEIDON:
            return CARD_GREEK_POSEIDON[UnityEngine.Random.Range(0, CARD_GREEK_POSEIDON.Length)];
        case Effect.CARD_GREEK_PROMETHEUS:
            return CARD_GREEK_PROMETHEUS[UnityEngine.Random.Range(0, CARD_GREEK_PROMETHEUS.Length)];
		case Effect.CARD_GREEK_PANDORA:
			return CARD_GREEK_PANDORA[UnityEngine.Random.Range(0, CARD_GREEK_PANDORA.Length)];
		case Effect.CARD_GREEK_SISTERSOFFATE:
			return CARD_GREEK_SISTERSOFFATE[UnityEngine.Random.Range(0, CARD_GREEK_SISTERSOFFATE.Length)];
		case Effect.CARD_GREEK_VULCAN:
			return CARD_GREEK_VULCAN[UnityEngine.Random.Range(0, CARD_GREEK_VULCAN.Length)];
		// Both Zeus values are mapped, and each draws only from its own pool, so an empty ELECTRIC
		// pool throws even when LIGHTNING is filled.
		case Effect.CARD_GREEK_ZEUS_LIGHTNING:
			return CARD_GREEK_ZEUS_LIGHTNING[UnityEngine.Random.Range(0, CARD_GREEK_ZEUS_LIGHTNING.Length)];
		case Effect.CARD_GREEK_ZEUS_ELECTRIC:
			return CARD_GREEK_ZEUS_ELECTRIC[UnityEngine.Random.Range(0, CARD_GREEK_ZEUS_ELECTRIC.Length)];            
            
        // UI cases return single clips with no random choice, or null if the slot was left empty.
        case Effect.UI_CARDREADY_WITCH:
            return UI_CARDREADY_WITCH;
        case Effect.UI_CARDREADY_KNIGHT:
            return UI_CARDREADY_KNIGHT;
        case Effect.UI_MEMORYRECYCLE_WITCH:
            return UI_MEMORYRECYCLE_WITCH;
        case Effect.UI_MEMORYRECYCLE_KNIGHT:
            return UI_MEMORYRECYCLE_KNIGHT;    
            
        case Effect.UI_MENU_GOTOBATTLE:
            return UI_MENU_GOTOBATTLE;
        case Effect.UI_MENU_FRIENDS:
            return UI_MENU_FRIENDS;
        case Effect.UI_MENU_BATTLEPANEL_KNIGHT:
            return UI_MENU_BATTLEPANEL_KNIGHT;
        case Effect.UI_MENU_BATTLEPANEL_WITCH:
            return UI_MENU_BATTLEPANEL_WITCH;
        case Effect.UI_MENU_PROFILE:
            return UI_MENU_PROFILE;
        case Effect.UI_MENU_SHOP:
            return UI_MENU_SHOP;
        case Effect.UI_MENU_PICKMEMORY_KNIGHT:
            return UI_MENU_PICKMEMORY_KNIGHT;
        case Effect.UI_MENU_PICKMEMORY_WITCH:
            return UI_MENU_PICKMEMORY_WITCH;
            
        // Battle result and emoticon clips, also single and fixed.
        case Effect.UI_BATTLE_WIN:
            return UI_BATTLE_WIN;
        case Effect.UI_BATTLE_LOSE:
            return UI_BATTLE_LOSE;
        case Effect.UI_BATTLE_EMOTICON_POPUP:
            return UI_BATTLE_EMOTICON_POPUP;

		// Any Effect value not listed above returns null, so callers must check for null before
		// playing the result.
		default:
			return null;
		}
	}
}
