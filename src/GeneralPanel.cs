/*
 * Binds the general settings panel's sliders and toggles to the shared GameSettings instance. On
 * enable it copies the stored values into the controls, rescaling volume and brightness from 0 to
 * 1 and camera sensitivity from 0.1 to 2 onto each slider's range from 0 to its maximum, and
 * switches on the toggle for the current audio and subtitle language. The control callbacks write
 * changes straight back, mapping slider values the opposite way, and disabling the panel saves the
 * settings to file. Each per-language setter acts only when its toggle turns on, so the toggle
 * switched off as another one is chosen leaves the setting alone.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GeneralPanel : BasePanel
{
	public Slider Volume;
	public Toggle InvertHrzAxis;
	public Toggle InvertVertAxis;
	public Toggle Subtitles;
	public Toggle audioEng;
	public Toggle audioNor;
	public Toggle subEng;
	public Toggle subNor;
	public Toggle subEsp;
	public Toggle subRus;
	public Toggle subIta;
    public Toggle subFre;
    public Toggle subGer;
	public Slider CameraSense;
	public Slider Brightness;

	void OnEnable()
	{
		// With a slider maximum of 10, a stored master volume of 0.5 shows as 5, and VolumeSlider
		// maps 5 back to 0.5.
		Volume.value = TUtilities.MapValue(GameSettings.Instance.MasterVolume, 0.0f, 1.0f, 0.0f, Volume.maxValue);
		// Sensitivity is stored between 0.1 and 2, so the slider's zero end stands for 0.1, not
		// zero; with a maximum of 19, a sensitivity of 1.0 shows as 9.
		CameraSense.value = TUtilities.MapValue(GameSettings.Instance.CameraSensitivity, 0.1f, 2.0f, 0.0f, CameraSense.maxValue);
		Brightness.value = TUtilities.MapValue(GameSettings.Instance.GameBrightness, 0.0f, 1.0f, 0.0f, Brightness.maxValue);
		Subtitles.isOn = GameSettings.Instance.DisplaySubtitles;
		InvertHrzAxis.isOn = GameSettings.Instance.InvertCameraX;
		InvertVertAxis.isOn = GameSettings.Instance.InvertCameraY;
		// Only the matching toggle is switched on here, and a language without a case leaves every
		// toggle in the group as it was.
		switch (GameSettings.Instance.AudioLanguage)
		{
			case GameSettings.audioType.ENG:
				audioEng.isOn = true;
				break;
			case GameSettings.audioType.NOR:
				audioNor.isOn = true;
				break;

		}

		switch (GameSettings.Instance.SubtitleLanguage)
		{
			case GameSettings.subtitleType.ENG:
				subEng.isOn = true;
				break;
			case GameSettings.subtitleType.NOR:
				subNor.isOn = true;
				break;
			case GameSettings.subtitleType.ESP:
				subEsp.isOn = true;
				break;
			case GameSettings.subtitleType.RUS:
				subRus.isOn = true;
				break;
			case GameSettings.subtitleType.ITA:
				subIta.isOn = true;
				break;
            case GameSettings.subtitleType.FRA:
                subFre.isOn = true;
                break;
            case GameSettings.subtitleType.DEU:
                subGer.isOn = true;
                break;
		}
	}

	/// <summary>
	/// The default of true lets a button call this without an argument, while a toggle's value
	/// event passes false when it turns off, which is ignored.
	/// </summary>
	public void SetAudioLanguageENG(bool val = true)
	{
		if(val)
			SetAudioLanguage(GameSettings.audioType.ENG);
	}

	public void SetAudioLanguageNOR(bool val = true)
	{
		if(val)
			SetAudioLanguage(GameSettings.audioType.NOR);
	}

	public void SetAudioLanguage(GameSettings.audioType val)
	{
		GameSettings.Instance.AudioLanguage = val;
	}

	public void SetSubtitleLanguageENG(bool val = true)
	{
		if(val)
			SetSubtitleLanguage(GameSettings.subtitleType.ENG);
	}


	public void SetSubtitleLanguageNOR(bool val = true)
	{
		if(val)
			SetSubtitleLanguage(GameSettings.subtitleType.NOR);
	}

	public void SetSubtitleLanguageESP(bool val = true)
	{
		if (val)
			SetSubtitleLanguage(GameSettings.subtitleType.ESP);
	}

	public void SetSubtitleLanguageRUS(bool val = true)
	{
		if (val)
			SetSubtitleLanguage(GameSettings.subtitleType.RUS);
	}
	public void SetSubtitleLanguageITA(bool val = true)
	{
		if (val)
			SetSubtitleLanguage(GameSettings.subtitleType.ITA);
	}

    public void SetSubtitleLanguageFRE(bool val = true)
    {
        if (val)
            SetSubtitleLanguage(GameSettings.subtitleType.FRA);
    }
    public void SetSubtitleLanguageGER(bool val = true)
    {
        if (val)
            SetSubtitleLanguage(GameSettings.subtitleType.DEU);
    }

    public void SetSubtitleLanguage(GameSettings.subtitleType val)
	{
		GameSettings.Instance.SubtitleLanguage = val;
	}

	/// <summary>
	/// Settings changed while the panel is open are written to file only here, when the panel is
	/// hidden.
	/// </summary>
	public void OnDisable()
	{
		GameSettings.SaveSettingsToFile();
	}

	public void VolumeSlider(float f)
	{
		GameSettings.Instance.MasterVolume = TUtilities.MapValue(f, 0.0f, Volume.maxValue, 0.0f, 1.0f);
	}

	public void CameraSensitivitySlider(float f)
	{
		// Reverse of the OnEnable mapping: a slider value of 0 gives 0.1 and the slider maximum
		// gives 2.0.
		f = TUtilities.MapValue(f, 0.0f, CameraSense.maxValue, 0.1f, 2.0f);
		GameSettings.Instance.CameraSensitivity = f;
	}
	public void BrightnessSlider(float f)
	{
		f = TUtilities.MapValue(f, 0.0f, Brightness.maxValue, 0.0f, 1.0f);
		GameSettings.Instance.GameBrightness = f;
	}

	/// <summary>
	/// Stores the audio language in the same way as SetAudioLanguage, but has no toggle guard.
	/// </summary>
	public void SetLanguage(GameSettings.audioType lang)
	{
		GameSettings.Instance.AudioLanguage = lang;

	}

	public void ToggleInvertXAxis(bool val)
	{
		GameSettings.Instance.InvertCameraX = val;
	}

	public void ToggleInvertYAxis(bool val)
	{
		GameSettings.Instance.InvertCameraY = val;
	}

	public void ToggleSubtitles(bool val)
	{
		GameSettings.Instance.DisplaySubtitles = val;
	}

}
