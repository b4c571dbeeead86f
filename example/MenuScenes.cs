/*
 * Builds the menu's settings, chapter and collection panels under the menu root and wires them to
 * the main and pause panels through button callbacks. Small builders such as Label, Check, Bar,
 * Scroll and BackPrompt create a named child and add one UI component; Check and Bar also give
 * their control a child Text named Label that shows the control's name. MenuPanels builds the
 * panels first and the buttons that open them after, and ends with LanguageLabels, which must run
 * last because it attaches language support to every Text then under the root, chosen by the name
 * of that Text's parent.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameScenes
{
	/// <summary>
	/// One sprite pair shared by every back prompt, one for keyboard and one for gamepad.
	/// </summary>
	static readonly Sprite keyboardBack = new Sprite { name = "Key_Escape" }, gamepadBack = new Sprite { name = "Pad_B" };

	/// <summary>The menu's panels beyond the main and pause panels (shared/JOBS.md 7-12).</summary>
	static void MenuPanels(Menu menu, MainMenuPanel main, PausePanel pause)
	{
		Transform root = menu.transform;
		// The screen overlay that the brightness setting scales.
		GameObject overlay = New("BrightnessOverlay", root);
		overlay.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Color"));
		overlay.GetComponent<MeshRenderer>().material.SetColor("_Color", Color.white);
		overlay.AddComponent<BrightnessAdjustment>();
		// A spinner image goes on the main panel.
		New("Spinner", main.transform).AddComponent<Image>().gameObject.AddComponent<ImageSpinner>();

		// Chapters and collection both take the main panel as their parent.
		ChapterPanel chapters = Chapters(root, main);
		CollectionPanel collection = Collection(root, main);
		// Settings is built before General and Graphics, because they take it as their parent.
		BasePanel settings = Panel<BasePanel>("SettingsPanel", root, main);
		GeneralPanel general = General(root, settings);
		GraphicsPanel graphics = Graphics(root, settings);
		// The General button is what the settings panel selects first.
		settings.FirstSelectedObject = ButtonTo(settings.transform, "General", () => settings.OpenPanel(general));
		ButtonTo(settings.transform, "Graphics", () => settings.OpenPanel(graphics));
		BackPrompt(settings.transform);

		// Main and pause open the same collection and settings panel objects; only main opens
		// chapters.
		ButtonTo(main.transform, "Chapters", () => main.OpenPanel(chapters));
		ButtonTo(main.transform, "Collection", () => main.OpenPanel(collection));
		ButtonTo(main.transform, "Settings", () => main.OpenPanel(settings));
		ButtonTo(pause.transform, "Collection", () => pause.OpenPanel(collection));
		ButtonTo(pause.transform, "Settings", () => pause.OpenPanel(settings));
		// Runs after every panel exists, so it reaches every Text they made.
		LanguageLabels(root);
	}

	/// <summary>The menu texts the language tables have, by the name of their button, toggle or slider.</summary>
	static readonly Dictionary<string, TextLanguageSupport.TextLabel> menuLabels = new Dictionary<string, TextLanguageSupport.TextLabel>
	{
		{ "Continue", TextLanguageSupport.TextLabel.Continue }, { "Chapters", TextLanguageSupport.TextLabel.Chapters },
		{ "Collection", TextLanguageSupport.TextLabel.Collection }, { "Settings", TextLanguageSupport.TextLabel.Settings },
		{ "Quit", TextLanguageSupport.TextLabel.Quit }, { "Resume", TextLanguageSupport.TextLabel.Resume },
		{ "Exit", TextLanguageSupport.TextLabel.Menu }, { "Back", TextLanguageSupport.TextLabel.Back },
		{ "General", TextLanguageSupport.TextLabel.GeneralSettings }, { "Graphics", TextLanguageSupport.TextLabel.GraphicsSettings },
		{ "Volume", TextLanguageSupport.TextLabel.Volume }, { "CameraSensitivity", TextLanguageSupport.TextLabel.Sensitivity },
		{ "Brightness", TextLanguageSupport.TextLabel.Brightness }, { "Subtitles", TextLanguageSupport.TextLabel.Subtitles },
		{ "InvertX", TextLanguageSupport.TextLabel.InvertHorizontalAxis }, { "InvertY", TextLanguageSupport.TextLabel.InvertVerticalAxis },
		{ "Resolution", TextLanguageSupport.TextLabel.Resolution }, { "ResolutionSlider", TextLanguageSupport.TextLabel.Resolution },
		{ "Windowed", TextLanguageSupport.TextLabel.WindowedMode }, { "Low", TextLanguageSupport.TextLabel.LowQuality },
		{ "Medium", TextLanguageSupport.TextLabel.MedQuality }, { "High", TextLanguageSupport.TextLabel.HighQuality },
		{ "VeryHigh", TextLanguageSupport.TextLabel.BestQuality }
	};

	/// <summary>Gives those texts their TextLanguageSupport, as the game's menus carry it, so they follow the subtitle language.</summary>
	static void LanguageLabels(Transform root)
	{
		// Inactive children are included, which the chapter panel and display menu need because
		// they start inactive. The key is the Text's parent's name: a Check or Bar label sits
		// under its control, so the Volume slider's text gets the Volume label, while names
		// missing from the table, such as ShadowDistance, keep their own text.
		foreach (Text text in root.GetComponentsInChildren<Text>(true))
			if (menuLabels.TryGetValue(text.transform.parent.name, out TextLanguageSupport.TextLabel label))
				text.gameObject.AddComponent<TextLanguageSupport>().Label = label;
	}

	/// <summary>The back prompt, keyboard or gamepad as the last device was.</summary>
	static void BackPrompt(Transform panel)
	{
		// The image swaps between the two shared sprites.
		ImageDeviceDependant image = New("BackPrompt", panel).AddComponent<Image>().gameObject.AddComponent<ImageDeviceDependant>();
		image.Default.keyboard = keyboardBack;
		image.Default.gamepad = gamepadBack;
		TextDeviceDependant text = New("BackLabel", panel).AddComponent<Text>().gameObject.AddComponent<TextDeviceDependant>();
		// Text that matches the sprite pair.
		text.keyboard = "Esc";
		text.gamepad = "B";
	}

	/// <summary>
	/// A bare Text child; callers set its text.
	/// </summary>
	static Text Label(Transform parent, string name)
	{
		return New(name, parent).AddComponent<Text>();
	}

	/// <summary>
	/// Without a group the toggle stands alone; with one, the ToggleGroup allows one of its toggles
	/// on at a time. The label shows the toggle's name until LanguageLabels maps it.
	/// </summary>
	static Toggle Check(Transform panel, string name, UnityAction<bool> changed, ToggleGroup group = null)
	{
		Toggle toggle = New(name, panel).AddComponent<Toggle>();
		toggle.group = group;
		toggle.onValueChanged.AddListener(changed);
		Label(toggle.transform, "Label").text = name;
		return toggle;
	}

	/// <summary>
	/// Range and callback come from the caller, and the label shows the slider's name.
	/// </summary>
	static Slider Bar(Transform panel, string name, float min, float max, UnityAction<float> changed)
	{
		Slider slider = New(name, panel).AddComponent<Slider>();
		slider.minValue = min;
		slider.maxValue = max;
		slider.onValueChanged.AddListener(changed);
		Label(slider.transform, "Label").text = name;
		return slider;
	}

	/// <summary>A scroll view: the ScrollRect with its helper, and its content.</summary>
	static ScrollRectHelper Scroll(GameObject go, out RectTransform content)
	{
		ScrollRect rect = go.AddComponent<ScrollRect>();
		// Content is created with a RectTransform so the cast holds, and parented without keeping
		// world position so its local layout stays as made.
		content = rect.content = new GameObject("Content", typeof(RectTransform)).transform as RectTransform;
		content.SetParent(go.transform, false);
		// The helper is returned, while callers get the content through the out parameter.
		return go.AddComponent<ScrollRectHelper>();
	}

	/// <summary>
	/// The chapter list: 31 chapter icons, a checkpoint button template, and previous and next
	/// buttons.
	/// </summary>
	static ChapterPanel Chapters(Transform root, BasePanel parent)
	{
		// The panel is its own scroll view, so the helper is awake before the panel selects a row.
		GameObject go = New("ChapterPanel", root);
		go.SetActive(false);
		ScrollRectHelper helper = Scroll(go, out RectTransform content);
		ChapterPanel panel = go.AddComponent<ChapterPanel>();
		panel.Parent = parent;
		panel.ContentHelper = helper;
		panel.Content = content.gameObject;
		panel.textfield = Label(go.transform, "ChapterName");
		// Icons named ChapterIcon0 to ChapterIcon30, one for each index 0 to 30.
		panel.ChapterIcons = Enumerable.Range(0, 31).Select(i => new Sprite { name = "ChapterIcon" + i }).ToArray();
		panel.BlankSprite = new Sprite { name = "Blank" };
		// The template built by this function for Host.Asset holds a button, an event trigger, two
		// labels and an icon.
		panel.CheckpointPrefab = Host.Asset(() =>
		{
			GameObject button = New("CheckpointButton");
			CheckpointButton check = button.AddComponent<CheckpointButton>();
			check.Button = button.AddComponent<Button>();
			check.EventTrigger = button.AddComponent<EventTrigger>();
			check.Name = Label(button.transform, "Name");
			check.StageName = Label(button.transform, "StageName");
			check.Icon = New("Icon", button.transform).AddComponent<Image>();
			return check;
		});
		// Previous and Next call the panel's own chapter methods.
		ButtonTo(go.transform, "Previous", panel.PreviousChapter);
		ButtonTo(go.transform, "Next", panel.NextChapter);
		BackPrompt(go.transform);
		return panel;
	}

	/// <summary>The journal: one foldable group per story, with the collectibles of the data file under them.</summary>
	static CollectionPanel Collection(Transform root, BasePanel parent)
	{
		CollectionPanel panel = Panel<CollectionPanel>("CollectionPanel", root, parent);
		panel.panelType = StoryID.StoryType.Journal;
		panel.ContentHeader = Label(panel.transform, "ContentHeader");
		panel.Contentfield = Label(panel.transform, "Contentfield");
		// The Journal header button does nothing on click; it is the panel's first selection.
		panel.headerRestButton = ButtonTo(panel.transform, "Journal", () => { }).GetComponent<Button>();
		panel.FirstSelectedObject = panel.headerRestButton.gameObject;
		GameObject view = New("ScrollView", panel.transform);
		panel.buttonContainerHelper = Scroll(view, out RectTransform content);
		panel.collectionScrollRect = view.GetComponent<ScrollRect>();
		panel.contentPanel = content;
		panel.contentParent = content;
		// The scroll slider drives the scroll view through SliderForScrollbar; its listener drops
		// the value and calls ChangeScrollPos.
		panel.scrollSlider = Bar(panel.transform, "ScrollSlider", 0f, 1f, null);
		SliderForScrollbar bar = panel.scrollSlider.gameObject.AddComponent<SliderForScrollbar>();
		bar.slider = panel.scrollSlider;
		bar.scrollRect = panel.collectionScrollRect;
		panel.scrollSlider.onValueChanged.AddListener(v => bar.ChangeScrollPos());
		// index counts every button under the content in creation order, groups and items alike,
		// so it follows sibling order: group 0 gets 0, its items take 1 to 4, and group 1 gets 5.
		int index = 0;
		for (int g = 0; g < 2; g++)
		{
			CollectibleMenuGroup group = ButtonTo(content, "Group" + g, () => { }).AddComponent<CollectibleMenuGroup>();
			group.panel = panel;
			group.selector = group.GetComponent<Button>();
			group.hierarchyIndex = index++;
			// Items get IDs g * 4 + i, so 0 to 3 and 4 to 7, and are siblings of their group under
			// the content, not its children.
			for (int i = 0; i < 4; i++, index++)
				group.items.Add(new CollectibleMenuItem { ID = g * 4 + i, Selectable = ButtonTo(content, "Item" + (g * 4 + i), () => { }).GetComponent<Button>() });
			panel.groups.Add(group);
		}
		BackPrompt(panel.transform);
		return panel;
	}

	/// <summary>
	/// General settings: three 0 to 100 sliders, three toggles, and the audio and subtitle language
	/// groups.
	/// </summary>
	static GeneralPanel General(Transform root, BasePanel parent)
	{
		GeneralPanel panel = Panel<GeneralPanel>("GeneralPanel", root, parent);
		Transform t = panel.transform;
		panel.Volume = Bar(t, "Volume", 0f, 100f, panel.VolumeSlider);
		panel.CameraSense = Bar(t, "CameraSensitivity", 0f, 100f, panel.CameraSensitivitySlider);
		panel.Brightness = Bar(t, "Brightness", 0f, 100f, panel.BrightnessSlider);
		panel.InvertHrzAxis = Check(t, "InvertX", panel.ToggleInvertXAxis);
		panel.InvertVertAxis = Check(t, "InvertY", panel.ToggleInvertYAxis);
		panel.Subtitles = Check(t, "Subtitles", panel.ToggleSubtitles);
		// The subtitles toggle swaps between an On and an Off image child.
		ToggleSpriteSwap swap = panel.Subtitles.gameObject.AddComponent<ToggleSpriteSwap>();
		swap.target = panel.Subtitles;
		swap.On = New("On", swap.transform).AddComponent<Image>();
		swap.Off = New("Off", swap.transform).AddComponent<Image>();
		// Two audio languages and seven subtitle languages, each set in its own toggle group so
		// only one of each is on.
		ToggleGroup audio = New("AudioLanguage", t).AddComponent<ToggleGroup>();
		panel.audioEng = Check(audio.transform, "AudioENG", panel.SetAudioLanguageENG, audio);
		panel.audioNor = Check(audio.transform, "AudioNOR", panel.SetAudioLanguageNOR, audio);
		ToggleGroup subs = New("SubtitleLanguage", t).AddComponent<ToggleGroup>();
		panel.subEng = Check(subs.transform, "SubENG", panel.SetSubtitleLanguageENG, subs);
		panel.subNor = Check(subs.transform, "SubNOR", panel.SetSubtitleLanguageNOR, subs);
		panel.subEsp = Check(subs.transform, "SubESP", panel.SetSubtitleLanguageESP, subs);
		panel.subRus = Check(subs.transform, "SubRUS", panel.SetSubtitleLanguageRUS, subs);
		panel.subIta = Check(subs.transform, "SubITA", panel.SetSubtitleLanguageITA, subs);
		panel.subFre = Check(subs.transform, "SubFRA", panel.SetSubtitleLanguageFRE, subs);
		panel.subGer = Check(subs.transform, "SubDEU", panel.SetSubtitleLanguageGER, subs);
		// Volume is selected first.
		panel.FirstSelectedObject = panel.Volume.gameObject;
		BackPrompt(t);
		return panel;
	}

	/// <summary>
	/// Graphics settings plus the separate display menu, which opens from the panel's Display
	/// button.
	/// </summary>
	static GraphicsPanel Graphics(Transform root, BasePanel parent)
	{
		GraphicsPanel panel = Panel<GraphicsPanel>("GraphicsPanel", root, parent);
		Transform t = panel.transform;
		panel.resolutionDynamicField = Label(t, "ResolutionText");
		panel.shadowDistanceDynamicField = Label(t, "ShadowDistanceText");
		// Resolution runs 0 to 1, shadow distance 0 to 200 and LOD multiplier 0.5 to 2.
		panel.Resolution = Bar(t, "Resolution", 0f, 1f, panel.ResolutionSlider);
		panel.ShadowDistance = Bar(t, "ShadowDistance", 0f, 200f, panel.ShadowDistanceSlider);
		panel.LODMultiplier = Bar(t, "LODMultiplier", 0.5f, 2f, panel.LODMultiplierSlider);
		// Three one-of groups follow: four shadow resolutions, three cascade counts and three
		// texture sampling rates.
		ToggleGroup res = New("ShadowResolution", t).AddComponent<ToggleGroup>();
		panel.ShadowResLow = Check(res.transform, "ShadowLow", panel.SetShadowResolutionLow, res);
		panel.ShadowResMedium = Check(res.transform, "ShadowMedium", panel.SetShadowResolutionMid, res);
		panel.ShadowResHigh = Check(res.transform, "ShadowHigh", panel.SetShadowResolutionHigh, res);
		panel.ShadowResVeryHigh = Check(res.transform, "ShadowVeryHigh", panel.SetShadowResolutionVeryHigh, res);
		ToggleGroup cascades = New("ShadowCascades", t).AddComponent<ToggleGroup>();
		panel.ShadowCascade0 = Check(cascades.transform, "Cascades0", panel.SetShadowCascade0, cascades);
		panel.ShadowCascade2 = Check(cascades.transform, "Cascades2", panel.SetShadowCascade2, cascades);
		panel.ShadowCascade4 = Check(cascades.transform, "Cascades4", panel.SetShadowCascade4, cascades);
		ToggleGroup sampling = New("TextureSampling", t).AddComponent<ToggleGroup>();
		panel.TextureSamplingFull = Check(sampling.transform, "TextureFull", panel.SetTextureSamplingFull, sampling);
		panel.TextureSamplingHalf = Check(sampling.transform, "TextureHalf", panel.SetTextureSamplingHalf, sampling);
		panel.TextureSamplingQuart = Check(sampling.transform, "TextureQuarter", panel.SetTextureSamplingQuart, sampling);
		// These toggles have no group and switch independently.
		panel.Windowed = Check(t, "Windowed", panel.ToggleFullScreen);
		panel.SSR = Check(t, "SSR", panel.ToggleSSR);
		panel.SSAO = Check(t, "SSAO", panel.ToggleSSAO);
		panel.FAKGI = Check(t, "FlashlightGI", panel.ToggleFlashlightGI);
		panel.AA = Check(t, "AA", panel.ToggleAA);
		panel.VSync = Check(t, "VSync", panel.ToggleVsync);
		panel.FirstSelectedObject = panel.Resolution.gameObject;

		// The display menu (quality level and the resolution list), opened and closed as a MenuHandlerBase.
		SettingsMenuHandler handler = panel.gameObject.AddComponent<SettingsMenuHandler>();
		// The display menu lives under the menu root, not the graphics panel, and starts inactive
		// until the handler opens it.
		GameObject go = New("DisplayMenu", root);
		go.SetActive(false);
		GraphicSettingsHandler display = go.AddComponent<GraphicSettingsHandler>();
		ButtonTo(t, "Display", () => handler.OpenMenu(display));
		// Back closes the display menu, passing true.
		ButtonTo(go.transform, "Back", () => display.CloseThisMenu(true));
		ButtonTo(go.transform, "Low", display.SetGraphicsQualityLow);
		ButtonTo(go.transform, "Medium", display.SetGraphicsQualityMedium);
		ButtonTo(go.transform, "High", display.SetGraphicsQualityHigh);
		ButtonTo(go.transform, "VeryHigh", display.SetGraphicsQualityVeryHigh);
		Check(go.transform, "Fullscreen", display.ToggleFullScreen);
		Check(go.transform, "MotionBlur", display.ToggleMotionBlur);
		Bar(go.transform, "ResolutionSlider", 0f, 1f, display.ResolutionSlider);
		ButtonTo(go.transform, "Apply", display.ApplySettings);
		// This label is named Resolution but its parent is DisplayMenu, so LanguageLabels leaves
		// it alone; the slider named ResolutionSlider gets the Resolution label on its child
		// instead.
		display.resolutionDynamicField = Label(go.transform, "Resolution");
		display.contentPanel = New("Resolutions", go.transform).transform;
		// Unlike the checkpoint template, this builder returns the button's GameObject, whose
		// ResolutionButtonInfo holds the button and its text.
		display.resolutionButtonPrefab = Host.Asset(() =>
		{
			GameObject button = New("ResolutionButton");
			ResolutionButtonInfo info = button.AddComponent<ResolutionButtonInfo>();
			info.button = button.AddComponent<Button>();
			info.textField = Label(button.transform, "Text");
			return button;
		});
		BackPrompt(t);
		return panel;
	}
}
