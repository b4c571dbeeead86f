using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Full-screen images drawn over the game, each with its own opacity. Overlay 0 is plain black and
/// is what scripts fade to hide the screen.
/// </summary>
public class OverlayImages : MonoBehaviour
{
	private static OverlayImages instance;

	public static OverlayImages Instance
	{
		get
		{
			// Found or created on first use, so callers in any Awake can rely on it.
			if (instance == null)
			{
				instance = FindObjectOfType<OverlayImages>();
			}
			if (instance == null)
			{
				instance = new GameObject("Overlay Images").AddComponent<OverlayImages>();
			}
			return instance;
		}
	}

	// Overlay 0 exists from the start, so overlays added by other scripts come after it.
	public List<Overlay> allOverlays = new List<Overlay>() { new Overlay() };

	[System.Serializable]
	public class Overlay
	{
		public Texture2D tex;
		public float opacity;

		private float fadeTarget;
		private float fadeSpeed;
		private bool fading;

		/// <summary>
		/// Moves opacity to target over the given seconds, one step each frame; zero seconds sets
		/// it at once. A new fade replaces the running one.
		/// </summary>
		public void Fade(float target, float seconds)
		{
			if (seconds <= 0f)
			{
				opacity = target;
				fading = false;
				return;
			}
			fadeTarget = target;
			fadeSpeed = Mathf.Abs(target - opacity) / seconds;
			fading = true;
		}

		internal void UpdateFade(float deltaTime)
		{
			if (fading)
			{
				opacity = Mathf.MoveTowards(opacity, fadeTarget, fadeSpeed * deltaTime);
				fading = opacity != fadeTarget;
			}
		}
	}

	void Awake()
	{
		instance = this;
		if (allOverlays[0].tex == null)
		{
			allOverlays[0].tex = Texture2D.blackTexture;
		}
	}

	void Update()
	{
		for (int i = 0; i < allOverlays.Count; i++)
		{
			allOverlays[i].UpdateFade(Time.deltaTime);
		}
	}

	/// <summary>
	/// Later overlays are drawn on top of earlier ones.
	/// </summary>
	void OnGUI()
	{
		Rect screen = new Rect(0, 0, Screen.width, Screen.height);
		for (int i = 0; i < allOverlays.Count; i++)
		{
			Overlay overlay = allOverlays[i];
			if (overlay.tex != null && overlay.opacity > 0f)
			{
				GUI.color = new Color(1f, 1f, 1f, overlay.opacity);
				GUI.DrawTexture(screen, overlay.tex, ScaleMode.StretchToFill, true);
			}
		}
		GUI.color = Color.white;
	}
}
