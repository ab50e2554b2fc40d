/*
 * A skill slot on a card. init stores the skill type, amount, level, required dice elements and
 * multiplier, writes a localized description to the label, and shows the stone whose index matches
 * the number of elements, tinted per element. matches checks whether a set of consumable colors
 * can cover the slot's elements without changing the caller's list. attack applies the skill to a
 * target, or for healing to every living card on the owner's side. stun swaps the visuals to a
 * frozen look, and unStun restores them through resetSlot.
 */
using UnityEngine;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.Data;
using System.Collections.Generic;

public class Slot : MonoBehaviour {

	internal EnumSkill type;
	internal int amount;
	internal int level;
	/// <summary>
	/// The count of elements picks which stone is shown, and each element fills one material slot
	/// on that stone.
	/// </summary>
	internal List<SkillDO.DiceType> elements;
	internal float multiplier;
	internal Card parent;

	public GameObject[] stones;
	public Material[] stoneMaterials;
	public UILabel lblDesc;
	public Material frozenMaterial;
	public GameObject circle;

	/// <summary>
	/// Counts onGlowEnd calls so the glow tween can be stopped after two.
	/// </summary>
	private int loop = 0;

	// Use this for initialization
	void Start(){
	}

	public void init(Card parent, EnumSkill type, int level, int amount, List<SkillDO.DiceType> elements, float multiplier)
	{
		this.parent = parent;
		this.level = level;
		this.type = type;
		this.elements = elements;
		this.multiplier = multiplier;
		this.amount = amount;
		lblDesc.text = getDesc ();

		resetSlot ();
	}

	private void resetSlot(){
		int i = 0;

		// Requires at least one element. With two elements, stones[1] is shown and each material
		// comes from stoneMaterials[3 + (int)t], so each stone index owns a block of three
		// materials, one per dice type.
		int currentSlotIndex = elements.Count - 1;
		foreach (GameObject g in stones) {
			g.SetActive(false);
		}

		stones[currentSlotIndex].SetActive(true);
		Material[] mats = stones[currentSlotIndex].renderer.materials;
		foreach (SkillDO.DiceType t in elements) {
			mats[i] = stoneMaterials[currentSlotIndex * 3 + (int)t];
			i++;
		}
		stones[currentSlotIndex].renderer.materials = mats;
		// Copies the material from the grandparent's renderer, which also undoes the frozen
		// material set by stun.
		circle.renderer.material = transform.parent.parent.renderer.material;
		lblDesc.color = Color.white;
		lblDesc.effectStyle = UILabel.Effect.Outline;
	}

	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// The tween ping-pongs the glow between 0 and 1, with each leg lasting half of time.
	/// </summary>
	public void blink(float time){
		loop = 0;
		iTween.ValueTo (gameObject, iTween.Hash ("name", "slotGlow", 
		                                         "from", 0.0f, 
		                                         "to", 1.0f, 
		                                         "onupdate", "updateGlow",
		                                         "time", time / 2.0f,
		                                         "looptype", iTween.LoopType.pingPong,
		                                         "oncomplete", "onGlowEnd"));

	}

	/// <summary>
	/// Sets the glow on every material of every stone, hidden stones included.
	/// </summary>
	private void updateGlow(float value){
		foreach(GameObject g in stones){
			foreach(Material m in g.renderer.materials)
			m.SetFloat ("_GlowStrength", value);
		}
	}

	private void onGlowEnd(){
		loop++;
		if (loop == 2) {
			iTween.StopByName ("slotGlow");
		}
	}

	public void stun(){
		// Inactive slots get no smoke and keep their normal look.
		if (gameObject.activeSelf) {
			GameObject go = Instantiate (Resources.Load ("Particles/StunSmoke")) as GameObject;
			ParticleSystem system = go.GetComponent<ParticleSystem> ();
			system.transform.position = circle.transform.position;
			
			circle.renderer.material = frozenMaterial;
			foreach (GameObject g in stones) {
				Material[] mats = g.renderer.materials;
				for (int i = 0; i < mats.Length; i++) {
					mats [i] = frozenMaterial;
				}
				g.renderer.materials = mats;
			}
			
			lblDesc.color = new Color (0.0f, 1.0f, 1.0f, 1.0f);
			lblDesc.effectStyle = UILabel.Effect.None;
		}
	}

	public void unStun(){
		resetSlot ();
	}

	public List<SkillDO.DiceType> GetDice(){
		return elements;
	}

	public EnumSkill GetSkillType(){
		return type;
	}

	public int GetAmount(){
		return amount;
	}

	internal bool matches (List<Card.ConsumableColor> colors)
	{
		// Copies are made so that marking colors as used here leaves the caller's isUsed flags
		// untouched.
		List<Card.ConsumableColor> tempColors = new List<Card.ConsumableColor> ();

		foreach (Card.ConsumableColor c in colors) {
			Card.ConsumableColor newConsumable = new Card.ConsumableColor(c.type, null);
			newConsumable.isUsed = c.isUsed;
			tempColors.Add(newConsumable);
		}

		// Each element takes the first unused color of its type. For example, elements [A, A]
		// against colors [A, B] fails, because the second A finds no unused A.
		foreach (SkillDO.DiceType t in this.elements) {
			bool hasTypeUnused = false;
			foreach(Card.ConsumableColor c in tempColors){
				if(!c.isUsed && c.type == t){
					c.isUsed = true;
					hasTypeUnused = true;
					break;
				}
			}
			if(!hasTypeUnused){
				return false;
			}
		}
		return true;
	}

	internal bool isEnabled ()
	{
		return this.gameObject.activeSelf;
	}


	internal void animate (List<Card.ConsumableColor> colors)
	{
	}


	internal bool hasColor (SkillDO.DiceType diceType)
	{
		foreach (SkillDO.DiceType c in elements) {
			if (c == diceType) {
				return true;
			}
		}
		return false;
	}

	internal string getDesc ()
	{
		// Returns null for any skill type not listed here.
		switch (this.type) {
		case EnumSkill.BASIC_ATTACK:
			return this.amount + " " + ManagerBase<LocalizationMan>.Instance ().GetValue ("type_basic_attack");
		case EnumSkill.DAMAGE:
			return this.amount + " " + ManagerBase<LocalizationMan>.Instance ().GetValue ("type_attack");
		case EnumSkill.HEAL:
			return this.amount + " " + ManagerBase<LocalizationMan>.Instance ().GetValue ("type_heal");
		case EnumSkill.STUN_1_ROUND:
			return ManagerBase<LocalizationMan>.Instance ().GetValue ("type_stun");
		}
		return null;
	}

	internal void attack(Card targetCard){
		if (this.type == EnumSkill.DAMAGE) {
			targetCard.damage(amount);
			Indicator.damage(amount, targetCard.gameObject);
		}
		else if(this.type == EnumSkill.BASIC_ATTACK){
			targetCard.damage(amount);
			Indicator.damage(amount, targetCard.gameObject);
		}
		else if (this.type == EnumSkill.HEAL) {
			// Healing ignores targetCard and gives amount to each living card on the parent's
			// side.
			Card[] cards = null;
			if(parent.side == Card.Side.HOME){
				cards = Battle.instance.getHomeCards();
			} else {
				cards = Battle.instance.getVisitorCards();
			}
			foreach(Card c in cards){
				if(c.isAlive){
					Indicator.heal(amount, c.gameObject);
					Debug.Log("healing: " + c.artworkID);
					c.heal(amount);
				}
			}


		}
		else if(type == EnumSkill.STUN_1_ROUND){
			// The slot's level is passed on to the target's stun.
			targetCard.stun(level);
		}

	}
}
