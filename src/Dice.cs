/*
 * Animates one six-sided die whose sides map to colors through elements. roll and rollTo spin it
 * with an iTween rotation to a side, show sets a side at once, and getColor reads the color of
 * targetSide. Freezing creates one FrozenDice on first use and reuses it afterwards, and blink
 * pulses the glow of the shard for the current side.
 */
using UnityEngine;
using Telsalia.Gram.Tower.Framework;
using Data = Telsalia.Gram.Tower.Framework.Data;

public class Dice : MonoBehaviour 
{
		
		/// <summary>
		/// The index is the side number, and sides i and i+3 share a color, so sides 0 and 3 are
		/// both BLUE.
		/// </summary>
		public static Data.SkillDO.DiceType[] elements = new Data.SkillDO.DiceType[]{
				Data.SkillDO.DiceType.BLUE,
				Data.SkillDO.DiceType.RED,
				Data.SkillDO.DiceType.GREEN,
				Data.SkillDO.DiceType.BLUE,
				Data.SkillDO.DiceType.RED,
				Data.SkillDO.DiceType.GREEN, };

		private float originalRotation;
		private FrozenDice frozenDice;
		internal int targetSide;
		public GameObject[] shards;
		private float rollTime;
		private int loop;

		// Use this for initialization
		void Start () 
		{
		}
	
		// Update is called once per frame
		void Update () {
		}

		public Data.SkillDO.DiceType getColor(){
				return elements [targetSide];
		}

		internal void roll ()
		{
				// Range with int bounds excludes the upper bound, so this gives sides 0 to 5.
				rollTo (Random.Range(0,6));
		}

		internal void rollTo (int side)
		{
				iTween.Stop(gameObject);
				transform.rotation=Quaternion.Euler(0,0,0);
				targetSide=side;
		// Four full turns plus 60 degrees per side about x. Side 2 gives 1440+120=1560, which ends
		// on the same 120 degrees that show(2) sets.
		originalRotation=1440+targetSide*60;
		iTween.RotateTo (gameObject, new Vector3(originalRotation, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z), 0.7f + Random.Range(0f,0.7f));
				
		}
	
		internal void rollToColor(Data.SkillDO.DiceType diceType){
				int i=0;
				foreach(Data.SkillDO.DiceType type in elements){
					if(type==diceType){
							break;
						}
						i++;
						}
		this.rollTo (i);
		}

		public bool isRolling(){
				// Counts every iTween on this object, so a running blink also reports the die as
				// rolling.
				return iTween.Count(this.gameObject)>0;
		}

		public void switchState ()
		{
				if(frozenDice!=null && frozenDice.isFrozen()){
						this.unfreeze();
				}else{
						this.freeze();
				}
		}

		public void freeze ()
		{
				if(frozenDice==null){
						// The prefab is loaded and instantiated only while frozenDice is null,
						// then reused by later freezes.
						frozenDice=((GameObject)Instantiate(Resources.Load("FrozenDice"))).GetComponent<FrozenDice>();
						frozenDice.init(this);	
				}
				frozenDice.freeze();
				Audio.Instance ().PlayEffect (Effect.FREEZE);
		}

		public void unfreeze ()
		{
				// freeze must have run first, because frozenDice stays null until then;
				// switchState checks for this.
				frozenDice.release ();
				Audio.Instance ().PlayEffect (Effect.DISSOLVE_FREEZE);
		}

		internal void brace (float angleOffset)
		{
		// Tilts from the last rolled or shown angle, so the chosen side stays the reference for
		// the offset.
		transform.rotation=Quaternion.AngleAxis(originalRotation+angleOffset,Vector3.right);
		}

		internal void show (int side)
		{
				targetSide = side;
				transform.rotation = Quaternion.AngleAxis(60 * side, Vector3.right);
		originalRotation=60*side;
		}

		public void blink (float time)
		{
			loop = 0;
		// Tweens 0 to 1 and back in ping-pong legs of time/2 each, passing every value to
		// updateGlow.
		iTween.ValueTo(gameObject, iTween.Hash("from",0f , "to", 1f, "onupdate", "updateGlow", "time", time/2f, "looptype", iTween.LoopType.pingPong, "oncomplete", "onGlowEnd"));
		}

		private void updateGlow (float value)
		{
			shards[targetSide].renderer.material.SetFloat("_GlowStrength", value);
		}

		private void onGlowEnd ()
		{
			loop ++;
			// The second completion callback stops the tween.
			if (loop == 2) 
			iTween.Stop(gameObject);
		}

		public bool isFrozen ()
		{
				return frozenDice!=null && frozenDice.isFrozen();
		}
}
