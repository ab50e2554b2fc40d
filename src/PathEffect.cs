/*
 * Moves the particles of this object's particle system along a cubic Bezier curve from start to
 * target. Each particle is placed by how much of its lifetime has passed and offset on a circle,
 * so the stream coils around the curve. The first particle near the end of its life shakes the
 * target card and reports contact to the main card. The object destroys itself 1.5 seconds after
 * init.
 */
using UnityEngine;

class PathEffect : MonoBehaviour {
	public float radius=0.5f;
	public float waveLength=0.8f;
		private ParticleSystem.Particle[] particles;
		Vector3 start;
		Vector3 startController;
		Vector3 target;
		Vector3 targetController;
		bool animate;
		Vector3 offset;
		Card targetCard;
		bool isContact=false;
		Card main;
		int randomPhase;
		
		private void Start(){
		
		}
		
		internal void init (Card main, Vector3 start, Vector3 startController, Vector3 targetController, Vector3 target,Card card)
		{
				this.main = main;
				// GetParticles fills at most this many slots, so particles beyond 1000 are not
				// repositioned.
				particles = new ParticleSystem.Particle[1000];
				this.start = start;
				this.startController = startController;
				this.targetController = targetController;
				this.target = target;
				this.targetCard = card;
				animate = true;
				LeanTween.delayedCall (1.5f, destroy);
				randomPhase = Random.Range (0, 360);
		}

		private void destroy ()
		{
				Destroy (gameObject);
		}

		void Update ()
		{	
				if (animate) {
						int particleCount = particleSystem.GetParticles (particles);
				
						for (int c = 0; c < particleCount; c++) {
								offset.x = Mathf.Sin (c * waveLength + randomPhase) * radius;
								offset.y = Mathf.Cos (c * waveLength + randomPhase) * radius;
								// The age fraction is 0 at birth and 1 at death; a particle with
								// startLifetime 1 and lifetime 0.25 sits at t=0.75. The world
								// curve point is converted into this transform's local space.
								particles [c].position = transform.InverseTransformPoint (getPos (start, startController, targetController, target, (particles [c].startLifetime - particles [c].lifetime) / particles [c].startLifetime) + offset);
					
								// isContact limits the contact to one trigger per effect.
								if (!isContact && particles [c].lifetime <= 0.03f) {
										isContact = true;
										targetCard.shake (0.8f);
										main.onAttackContact ();
								}
					
						}
					
						particleSystem.SetParticles (particles, particleCount);
				}
		}
		
		private Vector3 getPos (Vector3 s, Vector3 st, Vector3 et, Vector3 e, float t)
		{
				// Polynomial form of the Bezier: at t=0 it returns s, and at t=1 the four terms
				// add up to e.
				Vector3 A = -s + 3 * (st - et) + e;
				Vector3 B = 3 * (s + et) - 6 * st;
				Vector3 C = 3 * (st - s);
				Vector3 D = s;
				return (((A * t) + B) * t + C) * t + D;
		}
}
