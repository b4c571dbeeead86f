using UnityEngine;

/// <summary>
/// Handles that damn slowly fading in fear factor.  Don't ask me why this is a separate
/// class, but that's how it started and that's how it'll stay.
/// </summary>
public class CH_FearManager_Player : MonoBehaviour
{
    public float fearFactor;
    public float fearGoal;
    public float fearTimeLeft;
    public float fadeInThrottle = 1;

    public float FearFactor
    {
        get { return fearFactor; }
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;
        // Countdown from the last accepted InduceFear; the goal starts to decay once under 20
        // seconds are left.
        fearTimeLeft = Mathf.Clamp(fearTimeLeft - deltaTime, 0f, 100f);

        if (fearTimeLeft < 20f)
        {
            // The goal sinks by 0.05 per second, e.g. from 1 to 0 in 20 seconds.
            fearGoal = Mathf.Clamp01(fearGoal - (deltaTime * 0.05f));
        }

        fadeInThrottle = Mathf.Clamp(fadeInThrottle + deltaTime, 0.001f, 1f);
        // Rising takes 10 times fadeInThrottle seconds per full unit, falling takes 1 second; the
        // throttle relaxes back to 1 over time.
        float addFear = fearGoal > fearFactor ? (1f * (deltaTime / (10f * fadeInThrottle))) : (-1f * deltaTime);
        fearFactor = Mathf.Clamp01(fearFactor + addFear);
    }


    public void InduceFear(float fearAmount, float allowFadeIn)
    {
        fearAmount = Mathf.Clamp01(fearAmount);
        allowFadeIn = Mathf.Clamp(allowFadeIn, 0.001f, 1);

        // Weaker fear than the current goal is ignored and doesn't extend the timer.
        if (fearAmount >= fearGoal)
        {
            fearGoal = fearAmount;
            // Holds the goal for 20 to 50 seconds, e.g. 0.5 gives 35 seconds, of which the first
            // 15 have no decay.
            fearTimeLeft = 20 + (fearAmount * 30);

            // Only a smaller value, meaning a faster fade-in, replaces the throttle.
            if (allowFadeIn < fadeInThrottle)
            {
                fadeInThrottle = allowFadeIn;
            }
        }
    }
}
