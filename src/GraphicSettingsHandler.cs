/*
 * Runs a graphics settings menu built on the menu base class and forwards each choice to the
 * shared GraphicSettings instance. Enabling it rebuilds the list of resolution buttons, each
 * tagged with its index into the available resolutions, and a click reads that index back from the
 * currently selected object. The quality, fullscreen and motion blur setters only store values,
 * and ApplySettings pushes them all through at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class GraphicSettingsHandler : MenuHandlerBase
{
	public Text resolutionDynamicField;
	public Transform contentPanel;
	public GameObject resolutionButtonPrefab;

	/// <summary>
	/// Replaces the buttons of earlier openings with one button per available resolution each
	/// time the panel is enabled.
	/// </summary>
	void OnEnable()
	{
		foreach (Transform child in contentPanel)
			Destroy(child.gameObject);
		for (int i = 0; i < GraphicSettings.Instance.AllResolutions.Length; i++)
		{
			GameObject buttonGo = Instantiate(resolutionButtonPrefab);
			ResolutionButtonInfo buttonInfo = buttonGo.GetComponent<ResolutionButtonInfo>();
			buttonInfo.index = i;
			buttonInfo.resolution = GraphicSettings.Instance.AllResolutions[i];
			buttonInfo.textField.text = (buttonInfo.resolution.width) + " x " + (buttonInfo.resolution.height);
			// The listener does not capture which button fired; ResolutionSelect finds it through
			// the event system's current selection, so it relies on the clicked button being the
			// selected object.
			buttonInfo.button.onClick.AddListener(() => { ResolutionSelect(); });
			// The visible label also becomes the object's name in the hierarchy.
			buttonGo.name = buttonInfo.textField.text;
			buttonGo.transform.SetParent(contentPanel, false);
		}
	}


	public void ResolutionSelect()
	{
		GameObject buttonGo = EventSystem.current.currentSelectedGameObject;
		ResolutionButtonInfo buttonInfo = buttonGo.GetComponent<ResolutionButtonInfo>();
		// A selected object without ResolutionButtonInfo, such as another control, leaves the
		// stored index unchanged.
		if (buttonInfo == null)
			return;
		GraphicSettings.Instance.ResolutionIndex = buttonInfo.index;
	}

	public void ResolutionSlider(float val)
	{
		int lastIndex = GraphicSettings.Instance.AllResolutions.Length - 1;
		// Maps a 0 to 1 value onto indices 0 to lastIndex, truncating. With 5 resolutions, 0.6 maps to
		// 2.4 and becomes 2.
		int index = (int)TUtilities.MapValue(val, 0, 1, 0, lastIndex);
		GraphicSettings.Instance.ResolutionIndex = index;
		// The label is optional, and the index is stored even when no field is assigned.
		if (resolutionDynamicField != null)
			resolutionDynamicField.text = GraphicSettings.Instance.AllResolutions[index].ToString();
	}

    public void SetGraphicsQualityLow()
    {
        // Each quality button only stores the level; nothing takes effect until ApplySettings
        // runs.
        SetGraphicsQuality(GraphicSettings.Qualities.Low);
    }
    public void SetGraphicsQualityMedium()
    {
        SetGraphicsQuality(GraphicSettings.Qualities.Medium);
    }
    public void SetGraphicsQualityHigh()
    {
        SetGraphicsQuality(GraphicSettings.Qualities.High);
    }
    public void SetGraphicsQualityVeryHigh()
    {
        SetGraphicsQuality(GraphicSettings.Qualities.VeryHigh);
    }

    public void SetGraphicsQuality(GraphicSettings.Qualities val)
    {
        GraphicSettings.Instance.GraphicsQuality = val;
    }
   
	public void ToggleFullScreen(bool val)
	{
		GraphicSettings.Instance.Fullscreen = val;
	}

    public void ToggleMotionBlur(bool val)
    {
        GraphicSettings.Instance.UseMotionBlur = val;
    }

    public void ApplySettings()
    {
        GraphicSettings.Instance.ApplyAllSettings();
    }
}
