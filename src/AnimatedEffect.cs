/*
 * Plays an attack animation between two cards. After init stores both cards, playAnimation starts
 * a named clip, and the parameterless methods pass timed moments to the source card, the particle,
 * audio and the battle camera, or grab and restore the target card.
 */
using UnityEngine;
public class AnimatedEffect : MonoBehaviour {

	public GameObject parentBone;
		public ParticleSystem particle;
		public Effect soundEffect;
		internal Card source;
		internal Card target;
		Vector3 targetOriginalPos;
		Quaternion targetOriginalRotation;
	public void init(Card source, Card target){
				this.source = source;
				this.target = target;
	}

	public void playAnimation(string anim){
				animation.Play (anim);
	}

		public void onAttackContact(){
				source.onAttackContact ();
		}

		/// <summary>
		/// Saves the target's world pose before parenting it to parentBone, so releaseTargetCard
		/// can restore it; call this before release.
		/// </summary>
		public void holdTargetCard ()
		{
				targetOriginalPos = target.transform.position;
				targetOriginalRotation = target.transform.rotation;
				target.transform.parent = parentBone.transform;
		}

		public void releaseTargetCard ()
		{
				target.transform.position = targetOriginalPos;
				target.transform.rotation = targetOriginalRotation;
				target.transform.parent = null;
		}

		public void triggerParticle ()
		{
				particle.gameObject.SetActive (true);
				particle.Play ();
		}

		public void triggerSound ()
		{
		Audio.Instance().PlayEffect (soundEffect);
		}

		public void triggerCameraShake ()
		{
				Battle.instance.shakeCamera ();
		}

	public void destroy(){
				Destroy (gameObject);
	}
}
