/*
 * Flies a homing projectile from a source point to a jittered point on a target card. Each frame
 * it turns toward the point with Slerp and moves forward, so its path curves. Touching the target
 * card stops it, reports contact, shakes the card, stops emission and destroys it after
 * destroyTime.
 */
using UnityEngine;

public class Trail : MonoBehaviour {

	public Vector3 targetOffset;
	Vector3 source;
	Vector3 target;
	Card targetCard;
	bool animate=false;
	Card main;
	public float animateTimeOffset=0.4f;
	public float destroyTime=2f;
	public float rotateSpeed=8f;
	public float moveSpeed=10f;
	public float shakeAfterEffect=0.05f;
	public float destroyDistance=0.4f;

	public void init(Card main, Vector3 source, Card target){
				this.main = main;
		this.source=source;
		targetCard = target;
		// The aim point is fixed here, so later moves of the card don't change it.
		this.target = target.transform.position;
		this.target.x += Random.Range (-targetOffset.x, targetOffset.x);
		this.target.z += Random.Range (-targetOffset.z, targetOffset.z);
		transform.position=source;
		if(animateTimeOffset!=0){
			// A random delay between 0 and animateTimeOffset staggers the start; an offset of 0
			// starts at once.
			LeanTween.delayedCall(Random.Range(0f,animateTimeOffset),go);
		}else{
			go();
		}
	}

	private void go ()
	{
		animate = true;
	}
	
	// Update is called once per frame
	void Update () {

		if(animate){
			transform.rotation=Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(target - transform.position), Time.deltaTime * rotateSpeed);
			transform.position+=transform.forward*Time.deltaTime*moveSpeed;
		}
	
	}

	void OnTriggerEnter(Collider collider){
		// Colliders other than the target card's are ignored.
		if (collider.gameObject == this.targetCard.gameObject) {
			animate=false;
			main.onAttackContact();
			this.targetCard.shake(shakeAfterEffect);
			LeanTween.delayedCall(destroyTime,destroy);
			if(particleSystem){
				particleSystem.emissionRate=0;
				particleSystem.enableEmission=false;
			}
		}
	}

	public void destroy ()
	{
		try {
						Destroy (gameObject);
				} catch (System.Exception) {
				}
	}
}
