/*
 * Makes a nested camera wobble for world events. Static AddImpactShake and AddSustainedShake
 * append to one list shared by all instances. Each Update drops expired entries, takes the
 * strongest current shake weighted by distance and time envelope, and drives sine-based local
 * rotation and position.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraShake : MonoBehaviour
{
    public Transform nestedMainCamera;
    /// <summary>
    /// Static, so any instance's Update reads and prunes the same list.
    /// </summary>
    private static List<Shake> shakes = new List<Shake>();
    
    private float minRange = 5f;
    
    Vector2 smoothShake = Vector2.zero;
    Vector2 smoothShakeVelocity = Vector2.zero;
    
    public static void AddImpactShake(float amount, float range, Vector3 location) {
        // Impact length is amount × 0.2 clamped to 0.1–3 s: amount 5 lasts 1 s.
        Shake shake = new Shake(amount, range, Mathf.Clamp(amount * 0.2f, 0.1f, 3f), Time.time, location, false);
        shakes.Add(shake);
    }
    
    public static void AddSustainedShake(float amount, float range, float duration, Vector3 location) {
        Shake shake = new Shake(amount, range, duration, Time.time, location, true);        
        shakes.Add(shake);
    }
    
    public class Shake {
        public float amount;
        public float range;
        public float duration;
        public float startTime;
        public Vector3 location;
        public bool sustained = true;
        
        public Shake(float amount, float range, float duration, float startTime, Vector3 location, bool sustained) {
            this.amount = amount;
            this.range = range;
            this.duration = duration;
            this.startTime = startTime;
            this.location = location;
            this.sustained = sustained;
        }
    }
    
    private void Update() {
        Vector3 position = nestedMainCamera.position;
        List<Shake> toRemove = new List<Shake>();
        float totalNow = 0f;
        // Find total shake intensity
        for(int i = 0; i < shakes.Count; i++) {
            if(Time.time >= shakes[i].startTime + shakes[i].duration) {
                toRemove.Add(shakes[i]);
            } else {
                // A zero location means no distance falloff, so full strength everywhere.
                float distAway = shakes[i].location != Vector3.zero ? (shakes[i].location - position).magnitude : 0f;
                // Full strength within 5 units, fading to 0 at range, then raised to the fourth
                // power: range 25 at 15 units away gives 0.5, then 0.0625.
                float distanceMod = 1f - Mathf.Clamp01(Mathf.Max(distAway - minRange, 0f)/Mathf.Max(shakes[i].range - minRange, 0.1f));
                distanceMod = distanceMod * distanceMod * distanceMod * distanceMod;
                float shakeT = (Time.time - shakes[i].startTime)/Mathf.Max(shakes[i].duration, 0.1f);
                if(shakes[i].sustained) {
                    // Sustained shakes measure the distance from their midpoint, scaled to 0–1,
                    // and raise it to the sixth power, so after 1 - t² they hold near full
                    // strength and fall off only near the ends. Impacts decay as 1 - t² from 1 to
                    // 0.
                    shakeT = (shakeT >= 0.5f) ? shakeT * 2f - 1f : 1f - shakeT * 2f;
                    shakeT *= shakeT * shakeT * shakeT * shakeT;
                }
                shakeT = 1f - shakeT * shakeT;
                float functionMod = shakeT * distanceMod;
                float addAmount = shakes[i].amount * functionMod;
                // The strongest shake wins; shakes are not summed.
                if(addAmount > totalNow) {
                    totalNow = addAmount;
                }
            }
        }
        for(int i = 0; i < toRemove.Count; i++) {
            shakes.Remove(toRemove[i]);
        }
        float pitchShake = Mathf.Sin(Time.time * 35f) * 0.3f * totalNow;
        float yawShake = Mathf.Sin(Time.time * 45f + 0.33f) * 0.75f * totalNow;
        smoothShake = Vector2.SmoothDamp(smoothShake, new Vector2(pitchShake, yawShake), ref smoothShakeVelocity, 0.05f, 10000f, Time.deltaTime);
        Quaternion rot = Quaternion.Euler(smoothShake.x, smoothShake.y, 0);
        nestedMainCamera.localRotation = rot;
        // Position follows rotation, 0.05 units per degree.
        nestedMainCamera.localPosition = new Vector3(smoothShake.y * 0.05f, -smoothShake.x * 0.05f, 0);
    }
}
