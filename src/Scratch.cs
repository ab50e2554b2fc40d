/*
 * Shows a scratch mark over a target card. init places it with random jitter and yaw. After the
 * given delay, startAnimation plays an attack sound chosen by the main card's artwork and
 * dissolves the mark from 1 to 0 over 0.1 seconds, reporting contact on the update that reaches 0.
 * One second after the animation starts, the object cancels its tweens and destroys itself.
 */
using UnityEngine;
using Telsalia.Gram.Tower.Framework;


class Scratch : MonoBehaviour {
	Card target;
	Card main;

	void Start () {
		
	}
	
	public void init(Card main, Card target,float delay){
				this.main = main;
		// The jitter is up to 0.2 either way on x and z.
		transform.position=target.transform.position+new Vector3(Random.Range(-0.2f,0.2f),0,Random.Range(-0.2f,0.2f));
		transform.rotation = Quaternion.Euler(90, Random.Range(-45,-130), 0);
				this.target = target;
				LeanTween.delayedCall (delay, startAnimation);
	}

	private void startAnimation ()
	{
		if (main.artworkID == EnumArtwork.PUSSINBOOTS || main.artworkID == EnumArtwork.CHESHIRECAT) 
		{
			Audio.Instance().PlayEffect(Effect.CARD_CAT_ATTACK);
		}else if((int)main.artworkID > 100000){

			// Artwork ids above 100000 play the basic sound, plus a second sound when their type
			// is fire, lightning or poison.
			Telsalia.Gram.Tower.Framework.EnumSoundType type = Telsalia.Gram.Tower.Framework.Artwork.getEffectType(main.artworkID);
			Audio.Instance().PlayEffect (Effect.CARD_COMMON_BASIC);
			if (type == Telsalia.Gram.Tower.Framework.EnumSoundType.FIRE) 
			{
				Audio.Instance().PlayEffect (Effect.CARD_COMMON_FIRE);
			} 
			else if (type == Telsalia.Gram.Tower.Framework.EnumSoundType.LIGTHNING) 
			{
				Audio.Instance().PlayEffect (Effect.CARD_COMMON_LIGHTNING);
			}else if(type==Telsalia.Gram.Tower.Framework.EnumSoundType.POISON){
				Audio.Instance().PlayEffect (Effect.CARD_COMMON_POISON);
			}
			}
		LeanTween.value (this.gameObject, onDissolveUpdate, 1, 0, 0.1f);
		LeanTween.delayedCall (1, destroy);
	}
  
	private void onDissolveUpdate (float value)
	{
		this.renderer.material.SetFloat ("_SliceAmount", value);
		if (value == 0)
						this.main.onAttackContact ();
	}

	private void destroy ()
	{
		LeanTween.cancel(this.gameObject);
		Destroy (gameObject);
	}
}
