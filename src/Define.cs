/*
 * Declares the game's shared enumerations: UI triggers, effects, store markets, emoticons and
 * their side, fade direction, panel kinds, timers and resource display kinds. None carry
 * behaviour; each is a set of named integer constants. All start at zero, and unassigned members
 * are numbered in declaration order.
 */
using UnityEngine;

/// <summary>
/// Members follow Battle in declaration order, so RankBadge is 11.
/// </summary>
public enum TriggerType{
	Battle = 0,
	EnchantFable,
	EnchantGreek,
	Disenchant,
	DeckManage,
	Profile,
	Social,
	Shop,
	PlayAnimation,
	CloseRewardPanel,
	DisenchantGreek,
	RankBadge,
}

/// <summary>
/// Every value after CLICK is implicit, so inserting a member mid-list renumbers every later
/// effect; appending at the end keeps existing integer values.
/// </summary>
public enum Effect{
	CLICK = 0,
	CARD_DISTRIBUTE_START,
	CARD_DISTRIBUTE,
	DICE_FIRST,
	DICE_LAST,
	DICE_PASS,

	FREEZE,
	DISSOLVE_FREEZE,
	DEVICE_RUN,
	
	CARD_ALICE_ATTACK,
	CARD_TINMAN_ATTACK,
	CARD_BEAST_ATTACK,
	CARD_CAT_ATTACK,
	CARD_CAT_MEOW,
	CARD_CHESIRE_MEOW,

	CARD_COMMON_BASIC,
	CARD_COMMON_FIRE,
	CARD_COMMON_LIGHTNING,
	CARD_COMMON_POISON,

	CARD_DJINN_ATTACK,
	CARD_DWARF_ATTACK,
	CARD_JACK_ATTACK,
	CARD_RED_RIDING_HOOD_ATTACK,
	CARD_HG_ATTACK,
	CARD_KING_ATTACK,
	CARD_MALEFICENT_ATTACK,
	CARD_PINOCCHIO_ATTACK,
	CARD_RAPUNZEL_ATTACK,
	CARD_PIGGIES_ATTACK,
	CARD_PIPER_ATTACK,
	CARD_ROBIN_ARROW_FLY,
	CARD_ROBIN_ARROW_HIT,
	CARD_SLEEPING_BEAUTY_ATTACK,
	CARD_SNOW_WHITE_APPLE_FLY,
	CARD_SNOW_WHITE_ATTACK,
	CARD_HUNTER_AXE_FLY,
	CARD_HUNTER_ATTACK,
	CARD_GREEK_ACHILLES,
	CARD_GREEK_APHRODIT,
	CARD_GREEK_APOLLO,
	CARD_GREEK_ARES,
	CARD_GREEK_ARTEMIS,
	CARD_GREEK_ATHENA,
	CARD_GREEK_ATLAS,
	CARD_GREEK_CUPID,
	CARD_GREEK_DYONYSOS,
	CARD_GREEK_HADES,
	CARD_GREEK_HERCULES,
	CARD_GREEK_ICARUS,
	CARD_GREEK_CHRONOS,
	CARD_GREEK_LEONIDAS,
	CARD_GREEK_PANDORA,
	CARD_GREEK_POSEIDON,
	CARD_GREEK_PROMETHEUS,
	CARD_GREEK_SISTERSOFFATE,
	CARD_GREEK_VULCAN,
	CARD_GREEK_ZEUS_ELECTRIC,
	CARD_GREEK_ZEUS_LIGHTNING,

	BATTLE_DEATH,
	BATTLE_HEAL,
	BATTLE_STUN,
	BATTLE_TURN,

	UI_CARDREADY_WITCH,
	UI_CARDREADY_KNIGHT,
	UI_MEMORYRECYCLE_WITCH,
	UI_MEMORYRECYCLE_KNIGHT,
	UI_MENU_GOTOBATTLE,
	UI_MENU_FRIENDS,
	UI_MENU_BATTLEPANEL_KNIGHT,
	UI_MENU_BATTLEPANEL_WITCH,
	UI_MENU_PROFILE,
	UI_MENU_SHOP,
	UI_MENU_PICKMEMORY_KNIGHT,
	UI_MENU_PICKMEMORY_WITCH,
	UI_BATTLE_WIN,
	UI_BATTLE_LOSE,
	UI_BATTLE_EMOTICON_POPUP,
}

public enum UniRateMarketType{
	GooglePlay = 0,
	AmazonAppstore,
}

public enum EmoticonType{
	Default = 0,
	Hi,
	Thanks,
	Wellplayed,
	Cool,
	DealDmg,
	GetDmg,
	Wasted
}

public enum EmoticonSide{
	HOME = 0,
	AWAY,
}

public enum FadeDir{
	OUT,
	IN,
}

/// <summary>
/// Internal, so only code in the same assembly can name these panel kinds.
/// </summary>
internal enum PanelTypes{
	YESNO = 0,
	WARNING,
	INPUT,
	BATTLE,
}

public enum TimerType{
	FABLE,
	GREEK,
}

public enum EnumResDisplayType{
	SALT,
	FABLE,
	GREEK,
}
