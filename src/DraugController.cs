/*
 * Toggles a draug vision mode with the Q key. Awake gathers every Draug in the scene. Start stores
 * each draug's renderer and its original material, skipping any draug without a renderer. Each
 * toggle then switches materials, fades, particles, skybox and camera between the normal and
 * vision setups.
 */
using System.Collections.Generic;
using UnityEngine;

public class DraugController : MonoBehaviour
{
	public Material SwapMaterial;
	public Material SkyboxMaterial;
	public GameObject SwapCamera;
	
	private GameObject[] targetObjects;
	private Material defaultSky;
	private Camera defaultCamera;
	
	private bool swap;

	private class Swapper
	{
		public Draug Draug;
		public Material Material;
		public GameObject GameObject;
		public Renderer Renderer;
	}
	
	private List<Swapper> swappers = new List<Swapper>();

	private void Awake()
	{
		Draug[] draugs = FindObjectsOfType<Draug>();
		targetObjects = new GameObject[draugs.Length];
		
		for (int i = 0; i < draugs.Length; i++)
		{
			targetObjects[i] = draugs[i].gameObject;
		}
	}

	private void Start()
	{
		foreach (GameObject g in targetObjects)
		{
			Draug draug = g.GetComponent<Draug>();
			Renderer r = draug.Renderer;
			
			if(r == null)
			{
				continue;
			}
			
			Swapper s = new Swapper();
			// Kept so that turning vision off can put this material back.
			s.Material = r.material;
			
			s.Renderer = r;
			s.GameObject = g;
			s.Draug = draug;
			swappers.Add(s);
		}

		defaultSky = RenderSettings.skybox;
		// Captured in Start so that turning vision off can restore the original skybox and
		// re-enable this camera.
		defaultCamera = Camera.main;
	}
	
	private void Update()
	{
		if (Input.GetKeyDown (KeyCode.Q))
		{	
			swap = !swap;
			DraugVision(swap);
		}
	}

	private void DraugVision(bool on)
	{
		foreach (var swapper in swappers)
		{
			// Vision on swaps in SwapMaterial and fades in; BeingWatched is true only while vision
			// is on.
			swapper.Renderer.material = !on ? swapper.Material : SwapMaterial;
			swapper.Draug.EnableEtheral(on);
			swapper.Draug.BeingWatched = on;

			foreach (var pSystem in swapper.Draug.ParticleSystems)
			{
				pSystem.gameObject.SetActive(on);
				if (on) pSystem.Play();
				else pSystem.Stop();
			}
		}
		
		RenderSettings.skybox = !on ? defaultSky : SkyboxMaterial;
		// Only one of the two cameras is active: the main camera while vision is off, SwapCamera
		// while it is on.
		defaultCamera.enabled = !on;
		SwapCamera.SetActive(on);
	}
}
