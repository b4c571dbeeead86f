/*
 * Lights or douses a candle by toggling its first child's object, taken as the flame, and swapping
 * the renderer's material between the on and off materials.
 */
using UnityEngine;

public class Candle : MonoBehaviour
{
    public Material OnMaterial;
    public Material OffMaterial;

    private GameObject flame;
    private new Renderer renderer;
    private Color originalEmmision;

    void Awake()
    {
        // Throws in Awake if the object has no children.
        flame = transform.GetChild(0).gameObject;
        renderer = GetComponent<Renderer>();
    }

    public void Light(bool lit = true)
    {
        flame.SetActive(lit);
        renderer.material = lit ? OnMaterial : OffMaterial;
    }

    void TurnOff()
    {
        Light(false);
    }

    void TurnOn()
    {
        Light();
    }
}
