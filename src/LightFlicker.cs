/*
 * Randomizes the attached light's intensity and range every few frames to make it flicker.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour {

    public int FRAME_PER_FLICK = 1;
    public float INTENSITY_MIN = .8f;
    public float INTENSITY_MAX = 1.2f;
    public float RANGE_MIN = 1f;
    public float RANGE_MAX = 2f;
    private static readonly System.Random _random = new System.Random();
    private int frameCount = 0;

    void Start() {
        
    }

    void Update() {
        // The post-increment means flicker fires once the count passes FRAME_PER_FLICK: with a
        // value of 1, that is every third frame.
        if (frameCount++ > FRAME_PER_FLICK) {
            frameCount = 0;
            flicker();
        }
    }
    
    void flicker() {
        gameObject.light.intensity = getRandomFloat(INTENSITY_MIN, INTENSITY_MAX);
        gameObject.light.range = getRandomFloat(RANGE_MIN, RANGE_MAX);
    }

    float getRandomFloat(float i_min, float i_max) {
        // Next(100) yields 0 to 99, so results fall in 100 steps from i_min up to just below
        // i_max.
        return i_min + (i_max - i_min) * (_random.Next(100) / (float)100);
    }
}
