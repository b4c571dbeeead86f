/*
 * Switches a chandelier on or off together: its first child object, kept as the main light, and
 * every Candle found among its children in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Chandelier : MonoBehaviour
{
    List<Candle> candles;
    GameObject mainLight;

    void Awake()
    {
        // GetComponentsInChildren also searches this object itself.
        candles = GetComponentsInChildren<Candle>().ToList();
        mainLight = transform.GetChild(0).gameObject;
    }

    public void LightOn()
    {
        Light(true);
    }
    
    public void LightOff()
    {
        Light(false);
    }

    public void Light(bool lit = true)
    {
        mainLight.SetActive(lit);
        foreach (var candle in candles)
        {
            candle.Light(lit);
        }
    }


}
