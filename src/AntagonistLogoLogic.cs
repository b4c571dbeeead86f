using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the logo movie on this renderer's material and loads BrightnessScene 7 seconds after the
/// level loads; loadingBegun keeps the load from being requested twice.
/// </summary>
public class AntagonistLogoLogic : MonoBehaviour
{
	bool loadingBegun = false;

	// Use this for initialization
	void Start()
	{
		Renderer rend = GetComponent<Renderer> ();
		MovieTexture mov = (MovieTexture)rend.material.mainTexture;
		mov.Play ();
		
	}
	
	// Update is called once per frame
	void Update()
	{
		if (!loadingBegun)
		{
			if (Time.timeSinceLevelLoad > 7)
			{
				loadingBegun = true;
				SceneManager.LoadScene("BrightnessScene");
			}
		}		
	}
}
