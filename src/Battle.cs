/*
 * Runs one battle scene in which each side owns three cards and both share four dice. Start builds
 * the home cards and dice, then sets up either a tutorial, an AI opponent or a PVP match. Play
 * moves through the STATE enum: a side picks an attacker and a target, rolls twice (freezing dice
 * in between), and then attacks. onAttackEnd then hands the turn over until one side has no living
 * card. Update polls the turn timer, waits for dice to settle and turns touch or mouse input into
 * card drags, dice taps and roll gestures. The solo opponent reuses the same methods through the
 * AI class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.ComLayer;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.StaticData;

/// <summary>
/// Scene singleton that owns the battle state, both card rows and the dice, and drives turns for
/// home input, the AI or a PVP peer.
/// </summary>
public class Battle : MonoBehaviour {
		
		/// <summary>
		/// Set in Awake so other objects can reach the running battle.
		/// </summary>
		public static Battle instance ;
		public Light mainLight;

		public Board board;
		
		private string userID ;

		/// <summary>
		/// Both arrays hold three cards, filled in card order.
		/// </summary>
		internal Card[] homeCards ;
		internal Card[] visitorCards ;
		
		/// <summary>
		/// Four dice shared by both sides and created in Start.
		/// </summary>
		internal Dice[] dices ;
		/// <summary>
		/// Visitor card the dragged home card currently points at; it is cleared when the nearest
		/// visitor card is dead.
		/// </summary>
		internal Card selectedVisitorCard;
		private PVPManager pvpManager ;
		
		/// <summary>
		/// Home card being dragged right now; it moves to selectedHomeCard once released.
		/// </summary>
		private Card selectedCard ;
		private Card selectedHomeCard ;
		
		public enum TYPE {
				RANKED,
				SOLO,
				FRIENDLY,
				TUTORIAL
		}
		
		/// <summary>
		/// Static, so whichever scene loads the battle can set it beforehand; Start overrides it
		/// with TUTORIAL.
		/// </summary>
		public static TYPE type = TYPE.SOLO;
		public static string ROOMID = "53a193010cf23525988baa4a";
		
		public enum STATE {
			INIT = -1,
			HOME_SELECTCARD,
			HOME_FIRSTROLL,
			HOME_LASTROLL,
			HOME_ATTACK,
			VISITOR_SELECTCARD,
			VISITOR_FIRSTROLL,
			VISITOR_LASTROLL,
			VISITOR_ATTACK,
			GAME_OVER
		}

		/// <summary>
		/// INIT and GAME_OVER count as neither side's turn, and Update ignores input in both.
		/// </summary>
		private STATE _state = Battle.STATE.INIT;
		
		private bool firstRollFired = false;
		private Vector3 projectedPos ;
		private Vector3 touchPos = Vector3.zero;
		private bool isTouched = false;

		
		/// <summary>
		/// Screen position where the current dice drag began; zero means no drag is in progress.
		/// </summary>
		private Vector3 dragStart = Vector3.zero;
		private Vector3 dragEnd = Vector3.zero;
		private Vector3 dragStartProjected = Vector3.zero;
		/// <summary>
		/// Screen position where a possible dice tap began; zero means none.
		/// </summary>
		private Vector3 selectDiceStart = Vector3.zero;
		/// <summary>
		/// True from rollDices until Update sees every die stop rolling.
		/// </summary>
		private bool isRolling = false;

		private RaycastHit hit ;
		private Ray ray ;


		/// <summary>
		/// Start narrows these to the home cards' level range so the AI crafts opponents of similar
		/// level.
		/// </summary>
		private int minLevel = 100;
		private int maxLevel = 0;
		
		private Vector3 left ;
		private Vector3 right ;
		private Vector3 topLeft ;
		
		
		
		/// <summary>
		/// Free horizontal space is split so that offset is the outer gap and margin is the gap
		/// between cards; see Start.
		/// </summary>
		private float offset ;
		private float margin ;
		

		private float startX ;
		

		private Card targetHomeCard ;
		private Card visitorAttackCard ;
		
		private bool up = false;
		
		/// <summary>
		/// Seconds left in the current turn; -1 means the timer is off.
		/// </summary>
		private float turnTimeLeft = -1f;

		/// <summary>
		/// Last countdown text shown, so the board message only changes once per second.
		/// </summary>
		private string lastShownTime = string.Empty;

		/// <summary>
		/// Seeded lazily by getRandomDice in PVP only.
		/// </summary>
		private System.Random diceRandom;

		/// <summary>
		/// Creates the singleton managers before any Start method asks for them.
		/// </summary>
		void Awake() {
			instance = this;

			Context.Instance();

			ManagerBase<LocalizationMan>.Instance();
			ManagerBase<PacketManager>.Instance();
			ManagerBase<MultiplayerManager>.Instance();
			ManagerBase<Analytics>.Instance();
			Server.Instance();
			ManagerBase<RoomManager>.Instance();
		}
		
		// Use this for initialization
		void Start () {
			// A device name like "Mali-400 MP" yields model 400, which counts as low end and turns
			// the glow off. Names that fail to parse keep the glow on at quarter resolution.
			bool isLowEndMali = false;
			try {
				int idx = SystemInfo.graphicsDeviceName.IndexOf("Mali");
				if (idx > -1)
				{
					int maliModel = Convert.ToInt32(SystemInfo.graphicsDeviceName.Substring(idx + 5, 3));
					isLowEndMali = maliModel <= 450;             
				}
			} catch (Exception e) {
				isLowEndMali = false;
			}
			
			if (isLowEndMali) {
				GetComponent<Glow11.Glow11>().enabled = false;
			} else {
				GetComponent<Glow11.Glow11>().rerenderResolution = Glow11.Resolution.Quarter;
			}
		
			userID = Context.Instance().Get(Context.USERID);
			
			// Fixed sizes: three cards per side and four dice.
			homeCards = new Card[3];
			visitorCards = new Card[3];
			dices = new Dice[4];
		
			//Create and position dices
			for (int i = 0; i<4; i++) {
				
				Dice obj = ((GameObject)Instantiate(Resources.Load("Dice"))).GetComponent<Dice>();
	
				obj.name = "dice"+(i+1);
				// Places the dice at x = -0.75, -0.25, 0.25 and 0.75, so they are centred on zero
				// and 0.5 apart.
				obj.transform.position = new Vector3(-0.75f + (i*0.5f), -0.1364092f, 0f);
	
				obj.show(getRandomDice(i));
				
				dices[i] = obj;
			}
			
			
			// Screen corners projected at depth 4.55 give the world width available for the card
			// rows.
			left = Camera.main.ViewportToWorldPoint(new Vector3(0f,0f,4.55f));
			right = Camera.main.ViewportToWorldPoint(new Vector3(1f,0f,4.55f));
			topLeft = Camera.main.ViewportToWorldPoint(new Vector3(0,1,4.55f));
			
			
			float w = right.x-left.x;
			// Subtracts the width of three 0.9 cards. For example, w = 3.9 leaves inner = 1.2, so
			// offset = 0.2 and margin = 0.4. The cards are then centred 0.65, 1.95 and 3.25 from
			// the left edge, which fills the width symmetrically.
			float inner = w-2.6999998f;
			offset = inner/6f;
			margin = (inner/6f)*2f;
			
			startX = left.x + offset;
			
			
			List<CardDO> cards = ManagerBase<DeckManager>.Instance().GetActiveCards();
			// The tutorial swaps the second card's artwork before any model is built; 210 loads
			// the AncientGreekCard prefab.
			if (TutorialManager.inBattleTutorial) {
				cards[1].m_artwork = 210; //mage
			}
			
			
			int c=0;
			foreach (CardDO cardDO in cards) {
			
				Card card = getCardModel(cardDO);
				card.side = Card.Side.HOME;
				CardData card_data = DataManager.GetCardDataByLevel(cardDO.m_level);
				// Card HP is the level's base HP times the card's multiplier, rounded to an int.
				card.init(cardDO.m_id, cardDO.m_artwork, Mathf.RoundToInt(card_data.baseHP*(float)cardDO.m_multiplier));
			
				foreach (SkillDO skill in cardDO.m_skills) {
				
					SkillData skill_data = DataManager.GetSkillByTypeAndLevel(skill.m_type, skill.m_level);
					// Skill points are the skill's base value at its level times its multiplier,
					// rounded.
					int points = (int)Mathf.Round(skill_data.baseVal * skill.m_multiplier);
					card.addSlot((EnumSkill)skill.m_type, skill.m_level, points, skill.m_multiplier, skill.m_dice);
					
				}
				
				maxLevel = Mathf.Max(cardDO.m_level, maxLevel);
				minLevel = Mathf.Min(cardDO.m_level, minLevel);
				
				// Home cards sit 0.735 + offset in front of the bottom screen edge, and their x
				// follows the layout worked out above.
				Vector3 target = new Vector3(startX+(.9f+margin)*c +0.45f,0.05f,left.z + 0.735f + offset);
				
				card.appear(target, c);
				homeCards[c] = card;
				c++;
			}
			
			// The tutorial wins over the static type. A type of TUTORIAL set by a caller without
			// the tutorial flag starts neither AI nor PVP.
			if (TutorialManager.inBattleTutorial){
				type = TYPE.TUTORIAL;
				initTutorial();
			} else {
				if (type == TYPE.SOLO) {
					initAI();
				} else if (type == TYPE.RANKED || type == TYPE.FRIENDLY){
					initPVP();
				}
			}

			// Notifies the tutorial only after the cards' appear animations have had time to run.
			LeanTween.delayedCall(1.25f, onCardsReady);
		}


		/// <summary>
		/// Returns a face index from 0 to 5. PVP uses a shared seeded sequence, so both clients
		/// must call it in the same order; other modes use Unity's random.
		/// </summary>
		private int getRandomDice( int diceIndis) {
			if (isPVP) {
				if (diceRandom == null) {
					// Both PVP clients seed from the same room ID, so they draw the same dice
					// sequence; the first call fixes the seed for the rest of the battle.
					// Only its last 16 hex digits are read, so a 24-digit ID fits an Int64.
					string roomID = Convert.ToInt64(Battle.ROOMID.Substring(Math.Max(0, Battle.ROOMID.Length - 16)), 16).ToString();
					// Keeps at most the last six decimal digits, e.g. "123456789" becomes
					// "456789", so the seed fits an Int32.
					roomID = roomID.Substring(Math.Max(0, roomID.Length - 6), Math.Min(roomID.Length, 6));
					diceRandom = new System.Random(System.Convert.ToInt32(roomID));
				}

				return diceRandom.Next(0,6);
			} else {
				return UnityEngine.Random.Range(0,6);
			}
		}

		/// <summary>
		/// Chooses the prefab by artwork number: above 100000 gives CommonCard, 200 to 100000 gives
		/// AncientGreekCard, and anything lower gives FableCard.
		/// </summary>
		private Card getCardModel(CardDO cardDO) {


			string prefab = string.Empty;

			if (cardDO.m_artwork > 100000) {
				prefab = "CommonCard";
			} else if (cardDO.m_artwork >= 200 ) {
				prefab = "AncientGreekCard";
			} else {
				prefab = "FableCard";
			}

			
			return ((GameObject)Instantiate (Resources.Load ("Cards/"+prefab))).GetComponent<Card>();

		}

		private void onCardsReady() {
			TutorialManager.ping(TutorialManager.Ping.BATTLE_INIT);
		}

		/// <summary>
		/// Outside the tutorial itself, only the second card stays alive, and the opponent's look
		/// is chosen at random.
		/// </summary>
		private void initTutorial() {
			
			if (TutorialManager.inTutorial) {
				for (int i=0; i<homeCards.Length; i++) {
					if (i != 1){
						homeCards[i].setHp(0f);
					}
				}
			}

			Emote.Instance.initHome(ManagerBase<UserManager>.Instance().GetCharacter(), ManagerBase<UserManager>.Instance().GetProfile().m_name, -1);
			Emote.Instance.initAway((UnityEngine.Random.value >= 0.5)	? UserManager.KNIGHT : UserManager.WITCH, ManagerBase<LocalizationMan>.Instance().GetValue("tut_ai_opponent"), -1);	
			
		}

		
		/// <summary>
		/// Waits on the room join message; PVPManager takes over setting up visitor cards and turns
		/// from here.
		/// </summary>
		private void initPVP() {
			Board.showMessage(ManagerBase<LocalizationMan>.Instance().GetValue("indicator_joining_room"), -1, null, TutorialArrow.DIR.LEFT);	
			pvpManager = new PVPManager(this, userID);
			pvpManager.init();
		}
		
		/// <summary>
		/// Crafts three FABLE cards, each at a random level from minLevel to maxLevel inclusive,
		/// then gives the home side the first turn.
		/// </summary>
		private void initAI() {
				
			List<CardDO> visitors = new List<CardDO>();
			
			for (int i=0; i<3; i++){
				visitors.Add(ManagerBase<CraftManager>.Instance().craftRandomCard("FABLE", UnityEngine.Random.Range(minLevel, maxLevel+1)));
			}

			Emote.Instance.initHome(ManagerBase<UserManager>.Instance().GetCharacter(), ManagerBase<UserManager>.Instance().GetProfile().m_name, -1);
			Emote.Instance.initAway((UnityEngine.Random.value >= 0.5)	? UserManager.KNIGHT : UserManager.WITCH, ManagerBase<LocalizationMan>.Instance().GetValue("battle_ai_opponent"), -1);	
			
			initVisitorCards(visitors);
			setState(STATE.HOME_SELECTCARD);
			
			Board.changeDir(Board.DIRECTION.DOWN, ManagerBase<LocalizationMan>.Instance().GetValue("indicator_select_your_card"));	
		}
		
		/// <summary>
		/// Mirrors the home card setup, but places cards 0.735 + offset below the top edge.
		/// </summary>
		internal void initVisitorCards(List<CardDO> cards) {
			int c=0;
			foreach (CardDO cardDO in cards) {
				
				Card card = getCardModel(cardDO);
				card.side = Card.Side.VISITOR;
				CardData card_data = DataManager.GetCardDataByLevel(cardDO.m_level);
				card.init(cardDO.m_id, cardDO.m_artwork, Mathf.RoundToInt(card_data.baseHP*(float)cardDO.m_multiplier));
						
				foreach (SkillDO skill in cardDO.m_skills) {
						SkillData skill_data = DataManager.GetSkillByTypeAndLevel(skill.m_type, skill.m_level);
						int points = (int)Mathf.Round(skill_data.baseVal * skill.m_multiplier);
						card.addSlot((EnumSkill)skill.m_type, skill.m_level, points, skill.m_multiplier, skill.m_dice);
				 }
			
				// Layer 10 lies outside the layer-8 mask that Update raycasts against, so visitor
				// cards can't be picked up.
				card.gameObject.layer = 10;
				Vector3 target = new Vector3(startX+(.9f+margin)*c +0.45f, 0.05f, topLeft.z-0.735f - offset);
				
				card.appear(target, c);
				visitorCards[c] = card;
				
				c++;
			}
		}
		
		private void onUpdateLight(float value) {
			mainLight.intensity = value;
		}
		
		/// <summary>
		/// Dims the light first, then lets the home card run its slots against the chosen visitor
		/// card with the current dice.
		/// </summary>
		internal void startHomeAttack() {
		
			turnOffLights();
		
			setState(STATE.HOME_ATTACK);
	
			selectedHomeCard.executeSlots(dices, selectedVisitorCard);
		}
		
		internal void startVisitorAttack() {
		
			turnOffLights();
		
			setState(STATE.VISITOR_ATTACK);
	
			visitorAttackCard.executeSlots(dices, targetHomeCard);
		}


		/// <summary>
		/// A turn lasts 60 seconds; setState starts the timer on each select-card state.
		/// </summary>
		void startTurnTimer() {
			turnTimeLeft = 60f;
		}

		void stopTurnTimer() {
			turnTimeLeft = -1f;
		}

		/// <summary>
		/// Ends the current turn early. Only the home side tells the PVP peer. The state is set to
		/// the side's ATTACK state so that onAttackEnd hands the turn to the other side.
		/// </summary>
		internal void passTurn() {

			if (isPVP && isHomeTurn) {
				pvpManager.passTurn();
			}

			unfreezeDices();
			IndicatorButton.instance.Hide();

			if (isVisitorTurn) { 
				setState(STATE.VISITOR_ATTACK);
			} else {

				// Drops any home card that is still dragged or highlighted before the turn passes.
				foreach (Card h in homeCards) {
					h.release();
					h.select(false);
				}

				setState(STATE.HOME_ATTACK);
			}

			onAttackEnd();
		}
		
		/// <summary>
		/// Victory is checked first, so if both rows are dead the home side wins. Otherwise the
		/// side that just attacked gives the turn to the other.
		/// </summary>
		internal void onAttackEnd() {
			
			if (isAllDead(visitorCards)) {
				onGameOver(true);
				return;
			}
			
			if (isAllDead(homeCards)) {
				onGameOver(false);
				return;
			}
			
			turnOnLights();
		
			if (state == STATE.HOME_ATTACK) {
				selectedCard = null;
				if (selectedHomeCard) {
					selectedHomeCard.select(false);
					selectedHomeCard = null;	
				}

				if (selectedVisitorCard) {
					selectedVisitorCard.select(false);
					selectedVisitorCard = null;
				}
				// This roll happens in HOME_ATTACK and ends after the state becomes
				// VISITOR_SELECTCARD, which is how OnDiceRollEnd starts the solo AI's turn.
				rollDices(false);
				
				Board.changeDir(Board.DIRECTION.UP, ManagerBase<LocalizationMan>.Instance().GetValue("indicator_opponents_turn"));	
				
				setState(STATE.VISITOR_SELECTCARD);
			} else {
			
				if (targetHomeCard){
					targetHomeCard.select(false);	
					targetHomeCard = null;
				}
				if (visitorAttackCard) {
					visitorAttackCard.select(false);
					visitorAttackCard = null;
				}
				
				// In PVP the peer supplies the visitor's dice, so only other modes reroll here.
				if (!isPVP) {
					rollDices(false);
				}
				
				Board.changeDir(Board.DIRECTION.DOWN, ManagerBase<LocalizationMan>.Instance().GetValue("indicator_your_turn"));
				setState(STATE.HOME_SELECTCARD);
				
			}
		}
		
		/// <summary>
		/// Tweens the light from 0.1 up to 0.35 over half a second; turnOffLights reverses it.
		/// </summary>
		public void turnOnLights() {
            LeanTween.value (mainLight.gameObject, onUpdateLight, 0.1f, 0.35f, 0.5f);
		}
		
		public void turnOffLights() {
            LeanTween.value (mainLight.gameObject, onUpdateLight, 0.35f, 0.1f, 0.5f);
		}
		
		// Update is called once per frame
		void Update () {

			// When the timer runs out, only the local player's turn is passed; in PVP the
			// visitor's timeout is left to the peer.
			if (turnTimeLeft > -1f) {
				turnTimeLeft -= Time.deltaTime;
				if (turnTimeLeft <= 0f) {
					turnTimeLeft = -1f;

					if (!isPVP || (isPVP && isHomeTurn)) {
						passTurn();
					}

					return;
				} else {
					if (turnTimeLeft <= 10f) {
						// Below ten seconds the rounded count is shown, e.g. 9.6 shows "10" and
						// 9.4 shows "9", and the message updates only when that text changes.
						string timeLeft = Math.Round(turnTimeLeft).ToString();
						if (timeLeft != lastShownTime) {
						 	board.setMessage(ManagerBase<LocalizationMan>.Instance().GetValue("turnTimeLeft", timeLeft));
							lastShownTime = timeLeft;
						}
					}
				}
			}


			if (state == STATE.GAME_OVER || state == Battle.STATE.INIT) {
				return;
			}
			
			// While dice roll, input is ignored and each frame checks whether every die has
			// stopped.
			if (isRolling) {
				bool ready = true;
				
				foreach (Dice d in dices) {
					if (d != null && d.isRolling()) {
						ready = false;
						break;
					}	
				}
				
				if (ready) {
					isRolling = false;
					OnDiceRollEnd();
				}
				
			} else {
				
				// Input is only read during home select and roll states.
				if (isVisitorTurn || state == STATE.HOME_ATTACK) {
					return;
				}
				
				// On iPhone the first touch is followed while at least one touch is still down;
				// elsewhere the left mouse button stands in.
				if (Application.platform == RuntimePlatform.IPhonePlayer) {
					int pressingCount = 0;
					foreach (Touch t in Input.touches) {
						if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled) { 
							pressingCount++;
						}
					}
					if (pressingCount > 0) {
						isTouched = true;
						touchPos = Input.touches[0].position;
					} else {
						isTouched = false;
					}
				} else {
					isTouched = Input.GetMouseButton(0);
					touchPos = Input.mousePosition;
				}
				
				if (isTouched) {
					if (selectedCard) {
						
						// The card turns toward a point at depth 2.9 and moves toward one at depth
						// 3.3, easing 15 times per second of frame time.
						projectedPos = touchPos;
						projectedPos.z = 2.9f;
						projectedPos = Camera.main.ScreenToWorldPoint(projectedPos);
						
						Quaternion lookAt = Quaternion.LookRotation(projectedPos-selectedCard.transform.position, Vector3.forward);
						selectedCard.transform.rotation = Quaternion.Slerp(selectedCard.transform.rotation, lookAt, Time.deltaTime*15);
						
						projectedPos = touchPos;
						projectedPos.z = 3.3f;
						projectedPos = Camera.main.ScreenToWorldPoint(projectedPos);
						
						selectedCard.transform.position = Vector3.Lerp(selectedCard.transform.position, projectedPos, Time.deltaTime * 15f);
						
						// The target is the visitor card nearest in x to the dragged card,
						// switching as the drag moves.
						Card closestVisitorCard = null;
						float distance = 10000f;
						foreach (Card visitorCard in visitorCards) {
							float newDist = Math.Abs(visitorCard.transform.position.x - selectedCard.transform.position.x);
							if (newDist < distance){
								closestVisitorCard = visitorCard;
								distance = newDist;
							}
						}
						if (selectedVisitorCard != closestVisitorCard) {
							if (selectedVisitorCard != null) {
								selectedVisitorCard.select(false);
							}
							if (closestVisitorCard.isAlive) {
								closestVisitorCard.select(true);
								TutorialManager.ping(TutorialManager.Ping.VISITOR_CARD_SELECT);
								selectedVisitorCard = closestVisitorCard;
								Audio.Instance().PlayEffect(Effect.CARD_DISTRIBUTE);
							}else {
								selectedVisitorCard = null;
							}
						}
						
					} else {
						ray = Camera.main.ScreenPointToRay(touchPos);
						// Layer 8 holds home cards; a card can only be picked up in
						// HOME_SELECTCARD and while no dice drag is active.
						if (state == STATE.HOME_SELECTCARD && dragStart == Vector3.zero && Physics.Raycast (ray, out hit, 100.0f, 1<<8)) {
							
							Card card = hit.transform.gameObject.GetComponent("Card") as Card;
							
							// Picking a different card puts the previously dropped one back.
							if (card != selectedHomeCard && selectedHomeCard != null){
								selectedCard = selectedHomeCard;
								selectedCard.select(false, true);
								releaseCard();
							}
							
							selectedCard = card;
							
							if (selectedCard != null) {
								// A card still animating or already dead is refused.
								if (iTween.Count(selectedCard.gameObject) > 0 || !selectedCard.isAlive) {
									selectedCard = null;
									return;
								} 
								
								TutorialManager.ping(TutorialManager.Ping.HOME_CARD_DRAG);
								selectedCard.select(true, true);
								Audio.Instance().PlayEffect(Effect.CARD_DISTRIBUTE);
							}
							
						} else if (selectedHomeCard != null && selectedVisitorCard != null){
							
							if (selectDiceStart == Vector3.zero){
								selectDiceStart = touchPos;
							}
							
							if (dragStart == Vector3.zero) {
								dragStart = touchPos;
								dragStartProjected = dragStart;
								dragStartProjected.z = 4.6f;
								dragStartProjected = Camera.main.ScreenToWorldPoint(dragStartProjected);
							}

							if (TutorialManager.canRollDice()) {
								foreach (Dice d in dices) {
									if (d != null && !d.isFrozen()){
										// A negative delta means the pointer moved down the
										// screen. Braces grow with pull distance and shrink with a
										// die's x distance from the drag start, which is clamped
										// to at least 0.35. For example, 200 pixels down on a die
										// 0.5 away braces it by -80. Pulls beyond 400 pixels keep
										// the last brace.
										if (touchPos.y-dragStart.y < 0){
											float dx = Mathf.Abs(d.transform.position.x - dragStartProjected.x);
											dx = Mathf.Max(.35f, dx);
											Audio.Instance().PlayDiceEffect(touchPos.y - dragStart.y);
											if (Math.Abs(touchPos.y-dragStart.y) <= 400f) {
												d.brace((touchPos.y - dragStart.y)/5/dx);		
											}
										}
									}
								}
							}
						}
					}
				} else {
					if (selectedCard) {
						Board.showMessage(ManagerBase<LocalizationMan>.Instance().GetValue("indicator_msg_1"), -1, null, TutorialArrow.DIR.LEFT);
						
						TutorialManager.ping(TutorialManager.Ping.HOME_CARD_DROP);

						// In PVP the chosen pair is sent to the peer when the card is dropped,
						// provided it points at a living target.
						if (isPVP && selectedVisitorCard != null) {
							pvpManager.sendBattleCards(selectedCard.id, selectedVisitorCard.id);
						}

						releaseCard();
					}
					
					if (selectDiceStart != Vector3.zero) {
						Ray ray = Camera.main.ScreenPointToRay(touchPos);
						RaycastHit hit;
						// A release within 15 pixels of the press counts as a tap on a die on
						// layer 9, which toggles its frozen state.
						if (Vector3.Distance(touchPos, selectDiceStart) <= 15f) {
							if (Physics.Raycast (ray, out hit, 100.0f, 1<<9)) {
								Dice d = hit.transform.gameObject.GetComponent("Dice") as Dice;
								if (d && iTween.Count(d.gameObject, "RotateTo") == 0 && TutorialManager.canFreezeDice(d)) {	
									d.switchState();
									d.brace(0);
									if (d.isFrozen()) {
										TutorialManager.ping(TutorialManager.Ping.FREEZE_DICE);
									}

									int numFrozen = 0;
									foreach (Dice inner in dices) {
										if (inner.isFrozen()) {
											numFrozen++;
										}
									}
									// With all four dice frozen, rolling can't change anything, so
									// the end-turn button is offered instead.
									if (numFrozen == dices.Length) {
										IndicatorButton.instance.Show(onEndTurnClicked);
									} else {
										IndicatorButton.instance.Hide();
									}
								}
							}
						} 
						
						selectDiceStart = Vector3.zero;
					}
					
					if (selectedHomeCard != null && dragStart != Vector3.zero) {
						
						float power = (touchPos.y-dragStart.y);
				
						// A pull shorter than 120 pixels downward cancels the gesture and relaxes
						// the braces; anything longer rolls.
						if (power > -120f) {
							dragStart = Vector3.zero;
							Audio.Instance().PlayEffect(Effect.DICE_FIRST);
							foreach (Dice d in dices) {
								if (d != null && !d.isFrozen()){
									d.brace(0);
								}
							}
						} else if (TutorialManager.canRollDice()) {

							Audio.Instance().ResetDiceEffect();
							dragStart = Vector3.zero;
							rollDices(false);
							// The first roll moves HOME_SELECTCARD to HOME_FIRSTROLL, and
							// OnDiceRollEnd later moves it to HOME_LASTROLL. A roll made in
							// HOME_LASTROLL ends in the attack.
							if (state == STATE.HOME_SELECTCARD) {
								setState(STATE.HOME_FIRSTROLL);	
							} else {
								
								
								if (state == STATE.HOME_LASTROLL) {
									IndicatorButton.instance.Hide();
								} else {
									setState(STATE.HOME_LASTROLL);	
								}
							}	
						} 
					}
				}
			}
		
		}		



		/// <summary>
		/// Performs both remaining rolls at once, silently and without waiting for animations. From
		/// HOME_SELECTCARD the first roll ends in HOME_LASTROLL, and 0.3 seconds later the second
		/// roll starts the attack.
		/// </summary>
		void onEndTurnClicked() {
			if (state == STATE.HOME_SELECTCARD) {
				setState (STATE.HOME_FIRSTROLL);	
			}
			if (state == STATE.HOME_FIRSTROLL) {
				rollDices(true);
				isRolling = false;
				OnDiceRollEnd();
			}
			LeanTween.delayedCall (0.3f, ()=> {
				if (state == STATE.HOME_LASTROLL) {
					rollDices(true);
					isRolling = false;
					OnDiceRollEnd();
				}
			});
			dragStart = Vector3.zero;
		}
		
		/// <summary>
		/// Advances the state after each roll. The tutorial always gets a ping instead, and states
		/// not listed here do nothing.
		/// </summary>
		private void OnDiceRollEnd () {	
			
			if (TutorialManager.inBattleTutorial) {
				TutorialManager.ping(TutorialManager.Ping.ROLLED_DICES);


			} else if (state == STATE.VISITOR_SELECTCARD) {	
				if (isSolo) {
					beginAIAttack();
				}
			} else 	if (state == STATE.HOME_FIRSTROLL){	
				setState(STATE.HOME_LASTROLL);
			} else if (state == STATE.HOME_LASTROLL){
				startHomeAttack();
			} else if (isSolo) { //AI
				// After the AI's first roll it refreezes its chosen dice and rerolls the rest
				// after one second.
				if (state == STATE.VISITOR_FIRSTROLL) {
					aiFreezeDices();
					
					setState(STATE.VISITOR_LASTROLL);
					
					LeanTween.delayedCall(1f, () => rollDices());
				
				} else if (state == STATE.VISITOR_LASTROLL) {
					startVisitorAttack();	
				}
			} 
	
		}
		
		/// <summary>
		/// Four chained shakes with growing strength (0.3, 0.5, 0.75 and then 1 times 0.075) and
		/// growing length, about 0.35 seconds in total.
		/// </summary>
		public void shakeCamera() {
			
			float baseMovement = .075f;
			
			LeanTween.move(gameObject, new Vector3(.3f*baseMovement*UnityEngine.Random.value, 0, -.3f*baseMovement*UnityEngine.Random.value), 0.05f).setEase(LeanTweenType.easeShake).setOnComplete(delegate () {
				LeanTween.move(gameObject, new Vector3(-.5f*baseMovement*UnityEngine.Random.value, 0, .5f*baseMovement*UnityEngine.Random.value), 0.075f).setEase(LeanTweenType.easeShake).setOnComplete(delegate () {
					LeanTween.move(gameObject, new Vector3(.75f*baseMovement*UnityEngine.Random.value, 0, -.75f*baseMovement*UnityEngine.Random.value), 0.1f).setEase(LeanTweenType.easeShake).setOnComplete(delegate () {
						LeanTween.move(gameObject, new Vector3(baseMovement*UnityEngine.Random.value, 0, baseMovement*UnityEngine.Random.value), 0.125f).setEase(LeanTweenType.easeShake);
					});				
				});	
			});
			
		}
		
		/// <summary>
		/// Rolls every unfrozen die, or lets the tutorial script the roll. Update then waits for
		/// the dice and calls OnDiceRollEnd.
		/// </summary>
		private void rollDices(bool silent = false) {
			
			if (TutorialManager.inBattleTutorial) {
				TutorialManager.rollDices();
				TutorialManager.ping(TutorialManager.Ping.ROLL_DICES);
			} else {

				foreach (Dice d in dices) {
					if (d != null && !d.isFrozen()){
					   d.roll();
					} 
				}
			}

			// Once the last roll starts, the turn can no longer time out.
			if (state == Battle.STATE.HOME_LASTROLL || state == Battle.STATE.VISITOR_LASTROLL) {
				stopTurnTimer();
			}

			if (!silent) {
				Audio.Instance().PlayEffect(Effect.DEVICE_RUN);
			}

			if (isPVP){
				pvpManager.sendDices(dices);
			}
			
			isRolling = true;
		}
		
		/// <summary>
		/// In solo play the AI answers an emote after 0.2 to 0.7 seconds, unless it returns "none".
		/// </summary>
		public void emote(string s) {
			if (isPVP) {
				pvpManager.sendEmote(s);
			} else {

				AI ai = new AI(visitorCards, homeCards, dices, visitorAttackCard, targetHomeCard);

				string emoticon = ai.getEmoteResponse(s);
				if(!emoticon.Equals("none")) {
					LeanTween.delayedCall( (0.4f+UnityEngine.Random.value)/2, delegate () {
						Emote.Instance.receiveEmoticon(emoticon);
					});
				}
			}
		}
		
		/// <summary>
		/// The state check makes repeated calls show only one popup. The tutorial always shows its
		/// win panel after one second.
		/// </summary>
		public void onGameOver(bool isVictory) {
		
			Audio.Instance().silenceAmbientUntilSceneChange();
		
			if (state != STATE.GAME_OVER) {
				setState(STATE.GAME_OVER);
				
				if (TutorialManager.inBattleTutorial) {

					LeanTween.delayedCall (1f, () => {
							Audio.Instance().PlayEffect(Effect.UI_BATTLE_WIN);
							Analytics.sendEvent("tutorial.battle.complete", null);
							PopupPanel.Instance.showWarningPanel (ManagerBase<LocalizationMan>.Instance().GetValue("tut_battle_win_title"), () => {
								Audio.Instance().PlayEffect(Effect.UI_CARDREADY_KNIGHT);
								leaveBattle(isVictory);
							}, ManagerBase<LocalizationMan>.Instance().GetValue("tut_battle_win_desc"), ManagerBase<LocalizationMan>.Instance().GetValue("tut_battle_win_btn"));
					});
					return;
				} 
				if(isVictory)	{
					Audio.Instance().PlayEffect(Effect.UI_BATTLE_WIN);
					Analytics.sendEvent("battle.win", null);
					PopupPanel.Instance.showWarningPanel (ManagerBase<LocalizationMan>.Instance().GetValue("battle_win_title"), () => {
						Audio.Instance().PlayEffect(Effect.UI_CARDREADY_KNIGHT);
						leaveBattle(isVictory);
					}, ManagerBase<LocalizationMan>.Instance().GetValue("battle_win_desc"), ManagerBase<LocalizationMan>.Instance().GetValue("battle_win_btn"));
				} else {
					Audio.Instance().PlayEffect(Effect.UI_BATTLE_LOSE);
					Analytics.sendEvent("battle.lose", null);
					PopupPanel.Instance.showWarningPanel ("GAME OVER", () => {
						Audio.Instance().PlayEffect(Effect.UI_CARDREADY_KNIGHT);
						leaveBattle(isVictory);
					}, ManagerBase<LocalizationMan>.Instance().GetValue("battle_loose_desc"), ManagerBase<LocalizationMan>.Instance().GetValue("battle_loose_btn"));
				}
				
			}
		}


		/// <summary>
		/// PVP reports the result to the peer, solo records the win or loss, and the tutorial
		/// records neither; every mode then returns to the character home scene.
		/// </summary>
		internal void leaveBattle(bool isVictory) {
			if (isPVP) {
				pvpManager.onGameOver(isVictory);
			} else {
				if (isSolo) {
					if (isVictory) {
						ManagerBase<SingleplayerManager>.Instance().WonSingleplayer();
					} else {
						ManagerBase<SingleplayerManager>.Instance().LostSingleplayer();
					}
				}
			}

			ManagerBase<LoadSceneManager>.Instance().loadCharacterHome();
		}
		
		/// <summary>
		/// Returns true for an empty array.
		/// </summary>
		private bool isAllDead(Card[] cards) {
			bool res = true;
			foreach (Card c in cards) {
				if (c.isAlive) {
					res = false;
					break;
				}
			}
			return res;
		}
		
		/// <summary>
		/// Clears every freeze first, so afterwards only the dice the AI picks are frozen.
		/// </summary>
		private void aiFreezeDices () {
			
			AI ai = new AI(visitorCards, homeCards, dices, visitorAttackCard, targetHomeCard);
			
			unfreezeDices();
			
			List<Dice> toFreeze = ai.pickFreeze();
			
			foreach (Dice d in toFreeze) {
				if (!d.isFrozen()){
					d.switchState();
				}
			}
		}

		
		private void unfreezeDices () {
			foreach (Dice d in dices) {
				if (d.isFrozen()){
					d.switchState();
				}
			}	
		}
		
		
		/// <summary>
		/// The AI picks an attacker and a target, which are shown, and freezes the dice it wants to
		/// keep for its first roll.
		/// </summary>
		private void beginAIAttack() {
			
			AI ai = new AI(visitorCards, homeCards, dices, null, null);
			
			
			Card[] pair = ai.pickCard();
			
			setBattleCards(pair[0], pair[1]);
			aiFreezeDices();
			
		}
		
		/// <summary>
		/// Clears the highlight on the previous pair before showing the new attacker and its
		/// target.
		/// </summary>
		public void setBattleCards(Card from, Card to){
			
			
			if (visitorAttackCard != null) {
				visitorAttackCard.select(false);
			}
			if (targetHomeCard != null) {
				targetHomeCard.select(false);
			}
			
			
			visitorAttackCard = from;
			targetHomeCard = to;
			
			
			visitorAttackCard.select(true, true);
			visitorAttackCard.selectedTarget(targetHomeCard);
			
		}
		
		/// <summary>
		/// Solo only: once the visitor's card has moved into place, its first roll begins.
		/// </summary>
		public void  onVisitorCardMoved() {
			if (isSolo) {
				setState(STATE.VISITOR_FIRSTROLL);
				rollDices(false);	
			}			
		}
			
				
		/// <summary>
		/// Moves the dragged card into selectedHomeCard, which the dice gesture needs; selectedCard
		/// must not be null.
		/// </summary>
		private void releaseCard() {
			selectedCard.release();
			selectedHomeCard = selectedCard;
			selectedCard = null;
		}

		/// <summary>
		/// Both select-card states restart the 60-second timer outside the tutorial. Other states
		/// leave it running.
		/// </summary>
		public void setState(STATE state) {
			_state = state;	

			if (!TutorialManager.inBattleTutorial) {

				if (_state == STATE.HOME_SELECTCARD || _state == STATE.VISITOR_SELECTCARD) {
					startTurnTimer();
				}
			}

		}	
		
		public STATE state {
			get {
				return _state;
			}
		}
		
		public bool isVisitorTurn {
			get {
				return state == STATE.VISITOR_SELECTCARD || state == STATE.VISITOR_FIRSTROLL || 
							 state == STATE.VISITOR_LASTROLL || state == STATE.VISITOR_ATTACK;
			}
		}

		public bool isHomeTurn {
				get {
					return (state == STATE.HOME_SELECTCARD || state == STATE.HOME_FIRSTROLL || 
							state == STATE.HOME_LASTROLL || state == STATE.HOME_ATTACK);
				}
		}		

		public Card[] getHomeCards() {
			return homeCards;
		}
		
		public Card[] getVisitorCards() {
			return visitorCards;
		}
		private void delay(float val) {
		}

		/// <summary>
		/// Friendly and ranked are the networked modes; SOLO and TUTORIAL are local.
		/// </summary>
		public bool isPVP {
				get {
					return type == TYPE.FRIENDLY || type == TYPE.RANKED;
				}			
		}
		public bool isSolo {
				get {
						return type == TYPE.SOLO;
				}						
		}

		/// <summary>
		/// Linear search by id, returning null when no card matches; getHomeCard works the same
		/// way.
		/// </summary>
		internal Card getVisitorCard(string id) {
			foreach (Card c in visitorCards) {
				if (c.id == id) {
					return c;
				}
			}	
			return null;
		}

		internal Card getHomeCard(string id) {
			foreach (Card c in homeCards) {
				if (c.id == id) {
					return c;
				}
			}	
			return null;
		}

		public bool isRanked {
			get {
				return type == TYPE.RANKED;
			}			
		}
}
