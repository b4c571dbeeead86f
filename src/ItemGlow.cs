/*
 * Pulses an emissive glow in repeating cycles: a random dark period, a linear ramp up, a hold at
 * full glow, then a linear fade out. Each frame's value lerps between darkColor and glowColor and
 * is written to the material and to DynamicGI. GlowOff stops the cycling and leaves it nearly
 * dark; GlowOn resumes it.
 */
using UnityEngine;

public class ItemGlow : MonoBehaviour
{
    public Renderer itemRenderer;
    public Color glowColor = new Color(0.25f, 0.2f, 0.15f);
    public Color darkColor = Color.black;
    public Vector2 darkTimeRange = new Vector2(3f, 4f);
    public float rampUpTime = 0.4f;
    public float glowTime = 0.1f;
    public float fadeOutTime = 0.4f;
    public bool sharesMaterialWithOthers;
    float glowStartTime;
    float thisDarkTime;
    float thisCycle;
    bool doGlow = true;

    // Use this for initialization
    void Start()
    {
        if (itemRenderer == null)
        {
            itemRenderer = GetComponentInChildren<Renderer>();
        }

        // Turns on the emission keyword of the shared material so the emission color written later
        // has an effect.
        itemRenderer.sharedMaterial.EnableKeyword("_EMISSION");

        SetGlowAmount(0.01f);
    }

    // Update is called once per frame
    void Update()
    {
        if (doGlow)
        {
            // Clamped to at least 0.01 so the ramp and fade divisions never divide by zero.
            rampUpTime = Mathf.Clamp(rampUpTime, 0.01f, 100f);
            fadeOutTime = Mathf.Clamp(fadeOutTime, 0.01f, 100f);
            // This value stays in place during the dark period and on the frame a new cycle
            // starts.
            float glowAmount = 0.001f;

            if (Time.time > glowStartTime + thisDarkTime)
            {
                if (Time.time < glowStartTime + thisDarkTime + rampUpTime)
                {
                    // Example: with a dark time of 3.5 s and a ramp of 0.4 s, 3.7 s into the cycle
                    // gives a glow of 0.5.
                    glowAmount = ((Time.time - (glowStartTime + thisDarkTime)) / rampUpTime);
                }
                else if (Time.time < glowStartTime + thisDarkTime + rampUpTime + glowTime)
                {
                    glowAmount = 1f;
                }
                else if (Time.time < glowStartTime + thisCycle)
                {
                    glowAmount = 1f - ((Time.time - (glowStartTime + thisDarkTime + rampUpTime + glowTime)) / fadeOutTime);
                }
                else if (Time.time > glowStartTime + thisCycle)
                {
                    // Past the cycle's end a new cycle begins, with a fresh dark time drawn from
                    // darkTimeRange.
                    glowStartTime = Time.time;
                    thisDarkTime = UnityEngine.Random.Range(darkTimeRange.x, darkTimeRange.y);
                    thisCycle = thisDarkTime + rampUpTime + glowTime + fadeOutTime;
                }
            }

            SetGlowAmount(glowAmount);
        }
    }

    void SetGlowAmount(float glowAmount)
    {
        Color toSet = Color32.Lerp(darkColor, glowColor, glowAmount);
        // renderer.material gives this renderer its own material instance, so other objects using
        // the same material are not changed. sharedMaterial changes the material for every user.
        if (sharesMaterialWithOthers)
        {
            itemRenderer.material.SetColor("_EmissionColor", toSet);
        }
        else
        {
            itemRenderer.sharedMaterial.SetColor("_EmissionColor", toSet);
        }
        // Also updates the renderer's emission in realtime global illumination, so bounced light
        // follows the glow.
        DynamicGI.SetEmissive(itemRenderer, toSet);
    }

    public void GlowOn()
    {
        doGlow = true;
    }

    public void GlowOff()
    {
        doGlow = false;
        SetGlowAmount(0.001f);
    }
}
