/*
 * Binds the graphics panel's sliders and toggles to the shared GraphicSettings instance. On enable
 * it loads each stored value into its control, sizes the resolution slider to one step per
 * available resolution and fills in the resolution and shadow distance labels. Callbacks store
 * each change as it happens, and all of them are applied when the panel is disabled or
 * ApplySettings is called. The Windowed toggle is the inverse of the fullscreen setting, both on
 * load and in ToggleFullScreen.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicsPanel : BasePanel
{
	public Text resolutionDynamicField;
	public Text shadowDistanceDynamicField;
	public Slider Resolution;
	public Slider ShadowDistance;
	public Slider LODMultiplier;
	public Toggle ShadowResLow;
	public Toggle ShadowResMedium;
	public Toggle ShadowResHigh;
	public Toggle ShadowResVeryHigh;
	public Toggle ShadowCascade0;
	public Toggle ShadowCascade2;
	public Toggle ShadowCascade4;
	public Toggle TextureSamplingFull;
	public Toggle TextureSamplingHalf;
	public Toggle TextureSamplingQuart;
	public Toggle Windowed;
	public Toggle SSR;
    public Toggle SSAO;
    public Toggle FAKGI;
    public Toggle AA;
    public Toggle VSync;

	string resolutionPrefix
	{
		// Only the resolution prefix is looked up through the language support; the shadow
		// distance and LOD prefixes are fixed strings.
		get { return TextLanguageSupport.GetDescription(TextLanguageSupport.TextLabel.Resolution) + " : "; }
	}

	string shadowDistancePrefix
	{
		get { return "distância da sombra: "; }
	}

	string LODprefix
	{
		get { return "LOD multiplier : "; }
	}

	 void OnEnable()
	{
		ShadowDistance.value = GraphicSettings.Instance.ShadowDistance;
		LODMultiplier.value = GraphicSettings.Instance.LodMultiplier;
		// One slider step per resolution: with 6 resolutions the slider runs from 0 to 5, and the
		// mapping below turns index 3 into the value 3.
		Resolution.maxValue = GraphicSettings.Instance.AllResolutions.Length - 1;
		Resolution.value = TUtilities.MapValue(GraphicSettings.Instance.ResolutionIndex, 0, GraphicSettings.Instance.AllResolutions.Length - 1, 0, Resolution.maxValue);
		Windowed.isOn = !GraphicSettings.Instance.Fullscreen;
		SSR.isOn = GraphicSettings.Instance.UseSSR;
        SSAO.isOn = GraphicSettings.Instance.UseSSAO;
        FAKGI.isOn = GraphicSettings.Instance.UseFakeGI;
        AA.isOn = GraphicSettings.Instance.UseAA;
        VSync.isOn = GraphicSettings.Instance.UseVSync;
		// Shadow resolution is stored as a code from 0 to 3, low to very high; any other value
		// leaves every toggle as it was.
		switch (GraphicSettings.Instance.ShadowResolution)
		{
			case 0:
				ShadowResLow.isOn = true;
				break;
			case 1:
				ShadowResMedium.isOn = true;
				break;
			case 2:
				ShadowResHigh.isOn = true;
				break;
			case 3:
				ShadowResVeryHigh.isOn = true;
				break;
		}
		// Cascades are stored as the cascade count itself, 0, 2 or 4, not as an index.
		switch (GraphicSettings.Instance.ShadowCascades)
		{
			case 0:
				ShadowCascade0.isOn = true;
				break;
			case 2:
				ShadowCascade2.isOn = true;
				break;
			case 4:
				ShadowCascade4.isOn = true;
				break;
		}
		// Downscaling codes 0, 1 and 2 match the full, half and quarter sampling toggles.
		switch (GraphicSettings.Instance.TextureDownscaling)
		{
			case 0:
				TextureSamplingFull.isOn = true;
				break;
			case 1:
				TextureSamplingHalf.isOn = true;
				break;
			case 2:
				TextureSamplingQuart.isOn = true;
				break;
		}

		resolutionDynamicField.text = resolutionPrefix + GraphicSettings.Instance.CurrentResolution.ToString();
		shadowDistanceDynamicField.text = shadowDistancePrefix + GraphicSettings.Instance.ShadowDistance;
		
	}

	/// <summary>
	/// Leaving the panel applies all stored settings, so changes take effect even without pressing
	/// the apply button.
	/// </summary>
	void OnDisable()
	{
		GraphicSettings.Instance.ApplyAllSettings();
	}

	public void ResolutionSlider(float val)
	{
		int maxsteps = GraphicSettings.Instance.AllResolutions.Length;
		// Maps the slider value back onto indices from 0 to count minus 1, truncating, and the
		// clamp keeps the index inside the array if the slider's range differs from the resolution
		// count.
		int resID = (int)TUtilities.MapValue(val, 0, Resolution.maxValue, 0, maxsteps - 1);
		resID = Mathf.Clamp(resID, 0, maxsteps - 1);

		GraphicSettings.Instance.ResolutionIndex = resID;
		if (resolutionDynamicField != null)
			resolutionDynamicField.text = resolutionPrefix + GraphicSettings.Instance.AllResolutions[resID].ToString();
	}

	public void LODMultiplierSlider(float f)
	{
		GraphicSettings.Instance.LodMultiplier = f;
	}

	public void ShadowDistanceSlider(float f)
	{
		GraphicSettings.Instance.ShadowDistance = f;
		shadowDistanceDynamicField.text = shadowDistancePrefix + GraphicSettings.Instance.ShadowDistance;
	}

	/// <summary>
	/// The bool guards let toggle groups call these setters: only the toggle that turns on sets the
	/// value.
	/// </summary>
	public void SetShadowCascade0(bool val = true)
	{
        if (val)
            SetShadowCascade(0);
	}
	public void SetShadowCascade2(bool val = true)
	{
		if (val)
			SetShadowCascade(2);

	}
	public void SetShadowCascade4(bool val = true)
	{

		if (val)
			SetShadowCascade(4);
	}
	public void SetShadowResolutionLow(bool val = true)
	{
		if (val)
			SetShadowResolution(0);
	}
	public void SetShadowResolutionMid(bool val = true)
	{
		if (val)
			SetShadowResolution(1);
	}
	public void SetShadowResolutionHigh(bool val = true)
	{
		if (val)
			SetShadowResolution(2);
	}
	public void SetShadowResolutionVeryHigh(bool val = true)
	{
		if (val)
			SetShadowResolution(3);
	}
	public void SetTextureSamplingQuart(bool val = true)
	{
		if (val)
			SetDownScale(2);
	}
	public void SetTextureSamplingHalf(bool val = true)
	{
		if (val)
			SetDownScale(1);

	}
	public void SetTextureSamplingFull(bool val = true)
	{
		if (val)
			SetDownScale(0);

	}

	/// <summary>
	/// val is the Windowed toggle's state, so it is stored inverted, and windowed on means
	/// fullscreen off.
	/// </summary>
	public void ToggleFullScreen(bool val)
	{
		GraphicSettings.Instance.Fullscreen = !val;
	}

	public void ToggleSSR(bool val)
	{
		GraphicSettings.Instance.UseSSR = val;
	}
    public void ToggleAA(bool val)
    {
        GraphicSettings.Instance.UseAA = val;
    }

    public void ToggleSSAO(bool val)
    {
        GraphicSettings.Instance.UseSSAO = val;
    }

    public void ToggleFlashlightGI(bool val)
    {
        GraphicSettings.Instance.UseFakeGI = val;
    }

    public void ToggleVsync(bool val)
    {
        GraphicSettings.Instance.UseVSync = val;
    }

    /// <summary>
    /// These store raw codes, cascades as 0, 2 or 4, shadow resolution 0 to 3 and downscaling 0 to
    /// 2, matching the switch statements in OnEnable.
    /// </summary>
    public void SetShadowCascade(int val)
	{
		GraphicSettings.Instance.ShadowCascades = val;
	}

	public void SetShadowResolution(int val)
	{
		GraphicSettings.Instance.ShadowResolution = val;
	}
	public void SetDownScale(int val)
	{
		GraphicSettings.Instance.TextureDownscaling = val;
	}

	public void ApplySettings()
	{
		GraphicSettings.Instance.ApplyAllSettings();
	}
}
