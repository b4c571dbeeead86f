/*
 * Keeps a UI Image showing the gamepad or keyboard sprite that matches the last input device,
 * updating it every frame. With LanguageSupport on, the Default pair is swapped for the pair of
 * the current subtitle language. The swap happens when the object is enabled and whenever
 * GameSettings raises its subtitle change event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ImageDeviceDependant : MonoBehaviour
{
    [Serializable]
    public class SpritePair
    {
        public Sprite gamepad;
        public Sprite keyboard;
    }

    public SpritePair Default;
    public bool LanguageSupport;

    public SpritePair ENG;
    public SpritePair NOR;
    public SpritePair RUS;
    public SpritePair FRA;
    public SpritePair DEU;
    public SpritePair ESP;
    public SpritePair ITA;

    Image image;

    /// <summary>
    /// Caches the Image on this object, which Update uses without a null check.
    /// </summary>
    void Awake()
    {
        if (image == null)
        {
            image = GetComponent<Image>();
        }
    }

    void Update() {
        // Runs every frame, so switching between gamepad and keyboard changes the sprite on the
        // next frame.
        image.sprite = GetImageDevice(Default, PlayerInput.lastInputDevice);
    }

    void OnEnable()
    {
        GameSettings.OnSubtitleChange += OnLanguageChange;

        // When the object is enabled we update the language sprites to match the current settings
        if (LanguageSupport)
        {
            OnLanguageChange(GameSettings.Instance.SubtitleLanguage);
        }
    }

    void OnDisable()
    {
        // Unsubscribes from the static event so a disabled object stops reacting to language
        // changes.
        GameSettings.OnSubtitleChange -= OnLanguageChange;
    }

    void OnLanguageChange(GameSettings.subtitleType language)
    {
        if (LanguageSupport)
        {
            // Overwrites Default, so the pair set in the inspector is replaced after the first
            // language change.
            Default = GetImageLanguage(language);
        }
    }

    SpritePair GetImageLanguage(GameSettings.subtitleType type)
    {
        switch (GameSettings.Instance.SubtitleLanguage)
        {
            case GameSettings.subtitleType.ENG:
                return ENG;
            case GameSettings.subtitleType.NOR:
                return NOR;
            case GameSettings.subtitleType.RUS:
                return RUS;
            case GameSettings.subtitleType.FRA:
                return FRA;
            case GameSettings.subtitleType.DEU:
                return DEU;
            case GameSettings.subtitleType.ESP:
                return ESP;
            case GameSettings.subtitleType.ITA:
                return ITA;
            default:
                return null;
        }
    }

    Sprite GetImageDevice(SpritePair pair, PlayerInput.Devices device)
    {
        switch (device)
        {
            case PlayerInput.Devices.GAMEPAD:
                return pair.gamepad;

            case PlayerInput.Devices.KEYBOARD_MOUSE:
                return pair.keyboard;

            // Any device other than the two named falls back to the gamepad sprite.
            default:
                return pair.gamepad;
        }
    }
}
