using UnityEngine;

/// <summary>
/// Scales the colour of this object's material by the game brightness (0..1), taken from GameSettings
/// when it wakes. GameSettings sets it on every instance in the scene.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class BrightnessAdjustment : MonoBehaviour
{
    private Material material;
    private Color originalColor;
    private float currentBrightness = 1f;

    void Awake()
    {
        material = GetComponent<Renderer>().material;
        originalColor = material.GetColor("_Color");
        CurrentBrightness = GameSettings.Instance.GameBrightness;
    }

    public float CurrentBrightness
    {
        get { return currentBrightness; }
        set
        {
            currentBrightness = value;
            // Alpha is left as it was.
            material.SetColor("_Color", new Color(originalColor.r * value, originalColor.g * value, originalColor.b * value, originalColor.a));
        }
    }
}
