/*
 * Fades the child UILabel's alpha with the camera target's distance, recomputing only when the
 * camera has moved since the last check.
 */
using UnityEngine;

public class PanelFader : MonoBehaviour {

    public float ANGLE_RANGE = 20;
    public GameObject CAMERATARGET;
    public FadeDir FADE_DIRECTION;

    private float minDist;
    private float maxDist;
    private float range;
    private Vector3 lastCameraPos;

    void Start() {
        minDist = Mathf.Abs(gameObject.transform.position.z - CAMERATARGET.transform.position.z);
        maxDist = Mathf.Abs(minDist / Mathf.Cos((Mathf.PI / 180) * ANGLE_RANGE));
        range = maxDist - minDist;
        lastCameraPos = CAMERATARGET.transform.position;
    }

    void Update() {
        if (CAMERATARGET.transform.position != lastCameraPos) {
            lastCameraPos = CAMERATARGET.transform.position;
            var dist = Vector3.Distance(gameObject.transform.position, CAMERATARGET.transform.position);
            // 0 at minDist and 1 at maxDist; e.g. with range 0.64 from minDist 10, a distance of
            // 10.32 gives 0.5. IN uses the value as is and OUT uses 1 minus it, both clamped to
            // 0–1.
            var alpha = (dist - minDist) / range;
            if (FADE_DIRECTION == FadeDir.IN) {
                gameObject.transform.GetComponentInChildren<UILabel>().alpha = Mathf.Max(Mathf.Min(alpha, 1f), 0f);
            } else {
                gameObject.transform.GetComponentInChildren<UILabel>().alpha = Mathf.Max(Mathf.Min(1f - alpha, 1f), 0f);
            }
        }
    }
}
