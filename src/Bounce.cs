/*
 * Makes the object hop up and fall back with a squash-and-stretch, repeating while it is active
 * and the camera target is within the angle cutoff. Start records the rest pose and the distance
 * band from the camera, and each Update turns the current camera distance into a factor that both
 * gates the hop and scales its height. A hop runs STABLE, STRETCH_UP, STRETCH_DOWN, UP, DOWN, then
 * STRETCH_UP and STRETCH_DOWN again with directionUp false, and back to STABLE. Each phase change
 * resets timeAccumulated, which drives every Lerp.
 */
using UnityEngine;

public class Bounce : MonoBehaviour {

    public GameObject CAMERATARGET;
    public float ANGLE_CUTOFF = 20f;
    public float JUMP_AMT = 2.2f;

    public float SCALE_DOWN_TO = .5f;
    public float SPEED = 1.3f;

    /// <summary>
    /// Starts false, so nothing bounces until SetActive(true) is called.
    /// </summary>
    private bool IsActive;

    public void SetActive(bool i_active) {
        IsActive = i_active;
    }

    private enum TweenPhase {
        UP,
        DOWN,
        STRETCH_UP,
        STRETCH_DOWN,
        STABLE
    }

    private System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
    private float minDist;
    private float maxDist;
    private float range;
    
    private Vector3 basePosition;
    private Vector3 baseScale;
    private Vector3 targetPosition;
    private Vector3 targetScale; 

    private bool cutoff = false;

    private TweenPhase tweenPhase;
    /// <summary>
    /// Tells the shared STRETCH phases whether they are the squash before takeoff (true) or the
    /// landing squash (false), which changes their targets, their speeds and the phase that
    /// follows.
    /// </summary>
    private bool directionUp = true;

    private float timeAccumulated = 0;
    private float totalDist = 0;

    void Start() {
        minDist = Mathf.Abs(gameObject.transform.position.z - CAMERATARGET.transform.position.z);
        // Distance at which the line to the camera is ANGLE_CUTOFF degrees off square; e.g.
        // minDist 10 and 20 degrees give 10 / 0.9397 ≈ 10.64, so range ≈ 0.64.
        maxDist = Mathf.Abs(minDist / Mathf.Cos((Mathf.PI / 180) * ANGLE_CUTOFF));
        range = maxDist - minDist;

        basePosition = gameObject.transform.position;
        baseScale = gameObject.transform.localScale;
        tweenPhase = TweenPhase.STABLE;
    }

    private bool inAnim() {
        return tweenPhase != TweenPhase.STABLE;
    }

    void Update() {
        if (inAnim()) {
            timeAccumulated += Time.deltaTime;
        }
        var dist = Vector3.Distance(gameObject.transform.position, CAMERATARGET.transform.position);
        // 1 when the camera is square on (dist == minDist), 0 at maxDist; beyond maxDist it goes
        // negative, which the cutoff test below catches.
        var factor = 1.0f - (dist - minDist) / range;

        if (factor < 0 || factor > 1) {
            cutoff = true;
        } else {
            cutoff = false;
        }

        if (tweenPhase == TweenPhase.STABLE && !cutoff && IsActive) {
            // The 3 s wait only accumulates while stable, active and in range; the else branch
            // resets it on cutoff or while inactive.
            if (!timer.IsRunning) timer.Start();
            if (timer.ElapsedMilliseconds > 3000) {
                // Height scales with factor: with the numbers above, a distance of 10.32 gives
                // factor 0.5 and a rise of 1.1 for JUMP_AMT 2.2.
                targetPosition = new Vector3(basePosition.x, basePosition.y + JUMP_AMT * factor, basePosition.z);
                totalDist = Vector3.Distance(basePosition, targetPosition);
                directionUp = true;
                tweenPhase = TweenPhase.STRETCH_UP;
                timeAccumulated = 0f;
                timer.Stop();
                timer.Reset();
            }
        } else if (tweenPhase == TweenPhase.UP) {

            // Lerps from the current position with t growing by SPEED per second, so the rise
            // eases out and reaches the target once timeAccumulated * SPEED hits 1.
            gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, targetPosition, timeAccumulated * SPEED);
            var currDist = Vector3.Distance(gameObject.transform.position, basePosition);
            float x = currDist / totalDist;
            // x is the fraction of the rise covered; factor2 is 1 at either end and 0 halfway, so
            // addFactor dips from 1 to SCALE_DOWN_TO mid-flight. E.g. x 0.25 gives 0.75, so x and
            // y shrink to 0.75 of base while z grows to 1.25.
            float factor2 = Mathf.Abs(.5f - x) * 2;
            float addFactor = SCALE_DOWN_TO + (1 - SCALE_DOWN_TO) * (factor2);
            gameObject.transform.localScale = new Vector3(baseScale.x * addFactor, baseScale.y * addFactor, baseScale.z * (2 - addFactor));

            if (gameObject.transform.position.y >= targetPosition.y - .001f) {
                // reset, reverse dir
                timeAccumulated = 0f;
                tweenPhase = TweenPhase.DOWN;
                directionUp = false;
                gameObject.transform.position = targetPosition; // snap to pos
                gameObject.transform.localScale = baseScale;
            }
        } else if (tweenPhase == TweenPhase.DOWN) {

            // t rises with the fourth power of time, so the fall starts slowly and then speeds up
            // sharply.
            gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, basePosition, timeAccumulated * timeAccumulated * timeAccumulated * timeAccumulated * SPEED * 6);
            
            if (gameObject.transform.position.y <= basePosition.y + .01f) { // snap here
                // Landing re-enters STRETCH_UP with directionUp still false, giving the quicker,
                // smaller landing squash.
                tweenPhase = TweenPhase.STRETCH_UP;
                timeAccumulated = 0;
            }
        } else if (tweenPhase == TweenPhase.STRETCH_UP) {

            var speed = 2f;
            float fac = 0f;
            // Landing uses speed 8 and shifts the targets by fac: with SCALE_DOWN_TO 0.5, takeoff
            // aims x and y at 1.25 and z at 0.5 of base, while landing aims at 1.05 and 0.9.
            if (!directionUp) {
                speed = speed * 4f;
                fac = .4f;
            }
            gameObject.transform.localScale = new Vector3(
                Mathf.Lerp(gameObject.transform.localScale.x, baseScale.x * (1 + (SCALE_DOWN_TO - fac)/2), timeAccumulated * SPEED * speed),
                Mathf.Lerp(gameObject.transform.localScale.y, baseScale.y * (1 + (SCALE_DOWN_TO - fac) / 2), timeAccumulated * SPEED * speed), 
                Mathf.Lerp(gameObject.transform.localScale.z, baseScale.z * (SCALE_DOWN_TO + fac), timeAccumulated * SPEED * speed));

            // Moves on once x is within 0.01 of its target; y and z are not checked.
            if (gameObject.transform.localScale.x >= baseScale.x * (1 + (SCALE_DOWN_TO - fac)/2) - .01) {
                tweenPhase = TweenPhase.STRETCH_DOWN;
                timeAccumulated = 0;
            }
        } else if (tweenPhase == TweenPhase.STRETCH_DOWN) {

            // Shrinks back to base scale four times faster on landing (12) than on takeoff (3).
            var speed = 3f;
            if (!directionUp) {
                speed = speed * 4f;
            }
            gameObject.transform.localScale = new Vector3(
                Mathf.Lerp(gameObject.transform.localScale.x, baseScale.x, timeAccumulated * SPEED * speed),
                Mathf.Lerp(gameObject.transform.localScale.y, baseScale.y, timeAccumulated * SPEED * speed),
                Mathf.Lerp(gameObject.transform.localScale.z, baseScale.z, timeAccumulated * SPEED * speed));

            if (gameObject.transform.localScale.x <= baseScale.x + .01) {
                // have leftover lean from down event so the up leans down
                if (directionUp) {
                    tweenPhase = TweenPhase.UP;
                } else {
                    tweenPhase = TweenPhase.STABLE;
                }
                timeAccumulated = 0;
            }
        } else {
            // cutoff
            if ((cutoff || !IsActive) && timer.IsRunning) {
                timer.Stop();
                timer.Reset();
            }
        }
    }
}
