using System.Collections.Generic;
using UnityEngine;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.Data;

/// <summary>
/// First-run tutorial: the tower part (disenchant, enchant, deck, battle panel) and then a scripted
/// one-against-one battle, each step advanced by the pings the game sends. It starts on a tower visit
/// while not done in Context and is stored as done when the battle ends.
/// </summary>
public class TutorialManager : MonoBehaviour {

	public enum Ping { BATTLE_INIT, HOME_CARD_DROP, FREEZE_DICE, ROLLED_DICES, ROLL_DICES, VISITOR_CARD_SELECT, HOME_CARD_DRAG, ENCHANT, DISENCHANT, PANEL_OPEN, GOTO_BATTLE, TOWER_INIT }

	public enum Step { NONE, TOWER_START, ENCHANT, DECK_MANAGEMENT, GOTO_BATTLE, BATTLE_START, DRAG_CARD, ROLL_DICE, FREEZE_DICE, REROLL_DICE, ATTACK }

	public static readonly string DONE_KEY = "tutorialDone";

	private const int CARD = 1;
	private const int HELD_DIE = 0;

	private static TutorialManager s_instance;

	public TutorialArrow arrow;

	private Step m_step = Step.NONE;
	private List<SkillDO.DiceType> m_colors = new List<SkillDO.DiceType>();

	public static TutorialManager instance {
		get {
			if (s_instance == null) {
				foreach (GameObject l_found in Engine.Objects) {
					if (s_instance == null) {
						s_instance = l_found.GetComponent<TutorialManager>();
					}
				}
			}
			if (s_instance == null) {
				GameObject l_go = new GameObject("TutorialManager");
				DontDestroyOnLoad(l_go);
				s_instance = l_go.AddComponent<TutorialManager>();
			}
			if (s_instance.arrow == null) {
				GameObject l_arrow = new GameObject("TutorialArrow");
				l_arrow.transform.parent = s_instance.transform;
				s_instance.arrow = l_arrow.AddComponent<TutorialArrow>();
				l_arrow.SetActive(false);
			}
			return s_instance;
		}
	}

	public static bool inTutorial { get { return getStep() != Step.NONE; } }
	public static bool inTowerTutorial { get { return getStep() >= Step.TOWER_START && getStep() <= Step.GOTO_BATTLE; } }
	public static bool inBattleTutorial { get { return getStep() >= Step.BATTLE_START; } }

	public static Step getStep() {
		return s_instance != null ? s_instance.m_step : Step.NONE;
	}

	public static void ping(Ping i_ping) {
		if (i_ping == Ping.TOWER_INIT) {
			if (inTowerTutorial) {
				instance.enter(getStep());
			} else if (!"true".Equals(Context.Instance().Get(DONE_KEY))) {
				instance.enter(Step.TOWER_START);
			}
		} else if (inTutorial) {
			instance.onPing(i_ping);
		}
	}

	public static bool canRollDice() {
		return !inBattleTutorial || getStep() == Step.ROLL_DICE || getStep() == Step.REROLL_DICE;
	}

	public static bool canFreezeDice(Dice i_dice) {
		return !inBattleTutorial || (getStep() == Step.FREEZE_DICE && i_dice == Battle.instance.dices[HELD_DIE]);
	}

	/// <summary>
	/// The first roll gives the held die the first colour of the attack slot, the second roll gives
	/// the other dice the rest, so the attack fires after the reroll.
	/// </summary>
	public static void rollDices() {
		Dice[] l_dices = Battle.instance.dices;
		List<SkillDO.DiceType> l_colors = instance.m_colors;
		for (int i = 0; i < l_dices.Length; i++) {
			if (l_dices[i] == null || l_dices[i].isFrozen()) {
				continue;
			}
			if (getStep() == Step.ROLL_DICE && i == HELD_DIE && l_colors.Count > 0) {
				l_dices[i].rollToColor(l_colors[0]);
			} else if (getStep() == Step.REROLL_DICE && i < l_colors.Count) {
				l_dices[i].rollToColor(l_colors[i]);
			} else {
				l_dices[i].roll();
			}
		}
	}

	void Update() {
		if (inBattleTutorial && Battle.instance != null && Battle.instance.state == Battle.STATE.GAME_OVER) {
			Context.Instance().Set(DONE_KEY, "true", true);
			arrow.gameObject.SetActive(false);
			m_step = Step.NONE;
		}
	}

	private void onPing(Ping i_ping) {
		Battle l_battle = Battle.instance;
		switch (m_step) {
			case Step.TOWER_START:
				if (i_ping == Ping.DISENCHANT) {
					enter(Step.ENCHANT);
				}
				break;
			case Step.ENCHANT:
				if (i_ping == Ping.ENCHANT) {
					enter(Step.DECK_MANAGEMENT);
				}
				break;
			case Step.DECK_MANAGEMENT:
				if (i_ping == Ping.PANEL_OPEN) {
					enter(Step.GOTO_BATTLE);
				}
				break;
			case Step.GOTO_BATTLE:
				if (i_ping == Ping.GOTO_BATTLE) {
					enter(Step.BATTLE_START);
					BattleSelectionPanel.Instance.Hide();
					ManagerBase<LoadSceneManager>.Instance().loadScene(LoadSceneManager.BATTLE);
				}
				break;
			case Step.BATTLE_START:
				if (i_ping == Ping.BATTLE_INIT) {
					startBattle(l_battle);
				}
				break;
			case Step.DRAG_CARD:
				if (i_ping == Ping.HOME_CARD_DRAG) {
					showBoard("tut_drop_card", l_battle.visitorCards[CARD].gameObject);
				} else if (i_ping == Ping.VISITOR_CARD_SELECT) {
					showBoard("tut_release_card", null);
				} else if (i_ping == Ping.HOME_CARD_DROP) {
					enter(l_battle.selectedVisitorCard != null ? Step.ROLL_DICE : Step.DRAG_CARD);
				}
				break;
			case Step.ROLL_DICE:
				if (i_ping == Ping.ROLLED_DICES) {
					enter(Step.FREEZE_DICE);
				} else if (i_ping == Ping.HOME_CARD_DROP) {
					enter(Step.ROLL_DICE);
				}
				break;
			case Step.FREEZE_DICE:
				if (i_ping == Ping.FREEZE_DICE) {
					enter(Step.REROLL_DICE);
				}
				break;
			case Step.REROLL_DICE:
				if (i_ping == Ping.ROLLED_DICES) {
					enter(Step.ATTACK);
					l_battle.startHomeAttack();
				}
				break;
			case Step.ATTACK:
				// The rival survived: its turn is passed, and the player attacks again.
				if (i_ping == Ping.ROLLED_DICES && l_battle.isVisitorTurn) {
					enter(Step.DRAG_CARD);
					l_battle.passTurn();
				}
				break;
		}
	}

	/// <summary>
	/// The rival gets one living card that the scripted attack kills, as the player has one.
	/// </summary>
	private void startBattle(Battle i_battle) {
		List<CardDO> l_cards = new List<CardDO>();
		for (int i = 0; i < i_battle.homeCards.Length; i++) {
			l_cards.Add(ManagerBase<CraftManager>.Instance().craftRandomCard("FABLE", 1));
		}
		i_battle.initVisitorCards(l_cards);
		Slot l_slot = attackSlot(i_battle.homeCards[CARD]);
		m_colors = l_slot.elements;
		for (int i = 0; i < i_battle.visitorCards.Length; i++) {
			i_battle.visitorCards[i].setHp(i == CARD ? Mathf.Max(1, l_slot.amount) : 0);
		}
		i_battle.setState(Battle.STATE.HOME_SELECTCARD);
		enter(Step.DRAG_CARD);
	}

	private static Slot attackSlot(Card i_card) {
		foreach (Slot l_slot in i_card.slots) {
			if (l_slot.isEnabled() && (l_slot.type == EnumSkill.BASIC_ATTACK || l_slot.type == EnumSkill.DAMAGE)) {
				return l_slot;
			}
		}
		return i_card.slots[0];
	}

	private void enter(Step i_step) {
		m_step = i_step;
		Tower l_tower = Tower.instance;
		Battle l_battle = Battle.instance;
		switch (i_step) {
			case Step.TOWER_START:
				showPopup("tut_disenchant", l_tower != null ? l_tower.disenchantObject : null);
				break;
			case Step.ENCHANT:
				showPopup("tut_enchant", l_tower != null ? l_tower.enchantObject : null);
				break;
			case Step.DECK_MANAGEMENT:
				showPopup("tut_deck", l_tower != null ? l_tower.deckManagementObject : null);
				break;
			case Step.GOTO_BATTLE:
				showPopup("tut_goto_battle", l_tower != null ? l_tower.battleObject : null);
				break;
			case Step.BATTLE_START:
				arrow.gameObject.SetActive(false);
				break;
			case Step.DRAG_CARD:
				showBoard("tut_drag_card", l_battle.homeCards[CARD].gameObject);
				break;
			case Step.ROLL_DICE:
				showBoard("tut_roll_dice", null);
				break;
			case Step.FREEZE_DICE:
				showBoard("tut_freeze_dice", l_battle.dices[HELD_DIE].gameObject);
				break;
			case Step.REROLL_DICE:
				showBoard("tut_reroll_dice", null);
				break;
			case Step.ATTACK:
				showBoard("tut_attack", null);
				break;
		}
	}

	private void showPopup(string i_key, GameObject i_target) {
		if (i_target != null) {
			arrow.direct(i_target, TutorialArrow.DIR.LEFT);
		} else {
			arrow.gameObject.SetActive(false);
		}
		LocalizationMan l_texts = LocalizationMan.Instance();
		PopupPanel.Instance.showWarningPanel(l_texts.GetValue("tut_title"), null, l_texts.GetValue(i_key), l_texts.GetValue("popup_btn_default_txt"));
	}

	private void showBoard(string i_key, GameObject i_target) {
		if (i_target == null) {
			arrow.gameObject.SetActive(false);
		}
		Board.showMessage(LocalizationMan.Instance().GetValue(i_key), -1f, i_target, TutorialArrow.DIR.LEFT);
	}
}
