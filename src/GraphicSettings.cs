using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.PostProcessing;

[System.Serializable]
public class GraphicSettings
{
    // Enums
    public enum Qualities
    {
        Low,
        Medium,
        High,
        VeryHigh
    }

    // Serialize the resolutions because there will be problems with unity serializing them

    [System.Serializable]
    public class SerializableResolution
    {
        public int height;
        public int width;
        public int refreshRate;

        public SerializableResolution(Resolution res)
        {
            height = res.height;
            width = res.width;
            refreshRate = res.refreshRate;
        }

        // Create a regular resolution from the serializable on request
        public Resolution resolution
        {
            get
            {
                return new Resolution { height = this.height, width = this.width, refreshRate = this.refreshRate };
            }
        }
    }

    // Serialized data
    [SerializeField]
    private SerializableResolution serializedResolution;

    [SerializeField]
    private Qualities graphicsQuality = Qualities.VeryHigh;

    [SerializeField]
    private bool fullscreen = true;

    [SerializeField]
    private bool useVsync = true;

    [SerializeField]
    private float lodMultiplier = 1;

    [SerializeField]
    private int shadowResolution = 3;

    [SerializeField]
    private int shadowCascades = 2;

    [SerializeField]
    private float shadowDistance = 100;

    [SerializeField]
    private bool useSSR = true;

    [SerializeField]
    private bool useSSAO = true;

    [SerializeField]
    private bool useFakeGI = true;

    [SerializeField]
    private bool useAA = true;

    [SerializeField]
    private int textureDownscaling;

    // Singleton

    private static GraphicSettings _instance;

    // Path for the json file
    static private string _datapath = "GraphicSettings.json";

    static private string DataPath
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, _datapath);
        }
    }

    // Singleton accessors
    public static GraphicSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                // Load sets _instance before apply; apply then saves again, so first access writes
                // the file twice.
                LoadGraphicsFile();
                _instance.ApplyAllSettings();
            }

            return _instance;
        }
    }

    // Get list of current resolutions
    public Resolution[] AllResolutions
    {
        get
        {
            return Screen.resolutions;
        }
    }

    // Current resolution is determined by the index in the list, so we avoid outside problems in the case we have a wrong value there
    public Resolution CurrentResolution
    {
        get
        {
            // Throws when the platform reports no resolutions, since the clamp then gives index
            // -1; ApplyResolution checks the length first.
            return AllResolutions[ResolutionIndex];
        }
    }


    // Accessors
    public Qualities GraphicsQuality
    {
        get
        {
            return graphicsQuality;
        }
        set
        {
            // The quality level is applied here only on change; ApplyAllSettings applies a loaded
            // value at start.
            if (value != graphicsQuality)
            {
                graphicsQuality = value;
                ApplyGraphicsQualityLevel();
            }
        }
    }

    int resolutionIndex;
    public int ResolutionIndex
    {
        get
        {
            // Clamped on read too, because the resolution list can change size after the index was
            // set.
            return Mathf.Clamp(resolutionIndex, 0, AllResolutions.Length - 1);
        }
        set
        {
            // Comparison is against the raw stored value, so an out-of-range value still gets
            // clamped and stored.
            if (value != resolutionIndex)
            {
                resolutionIndex = Mathf.Clamp(value, 0, AllResolutions.Length - 1);
            }
        }
    }

    public bool Fullscreen
    {
        get
        {
            return fullscreen;
        }
        set
        {
            if (value != fullscreen)
            {
                fullscreen = value;
                ApplyResolution();
            }
        }
    }

    public int TextureDownscaling
    {
        get
        {
            return textureDownscaling;
        }

        set
        {
            if (value != textureDownscaling)
            {
                textureDownscaling = Mathf.Clamp(value, 0, 2);
                ApplyQualitySettings();
            }
        }
    }

    public bool UseVSync
    {
        get
        {
            return useVsync;
        }
        set
        {
            if (value != useVsync)
            {
                useVsync = value;
                ApplyQualitySettings();
            }
        }
    }

    public float LodMultiplier
    {
        get
        {
            return lodMultiplier;
        }
        set
        {
            // The check uses the unclamped value, so setting 5 while already at 2 stores 2 and
            // reapplies.
            if (value != lodMultiplier)
            {
                lodMultiplier = Mathf.Clamp(value, 0.5f, 2);
                ApplyQualitySettings();
            }
        }
    }

    public int ShadowResolution
    {
        get
        {
            return shadowResolution;
        }
        set
        {
            if (value != shadowResolution)
            {
                shadowResolution = Mathf.Clamp(value, 0, 3);
                ApplyQualitySettings();
            }
        }
    }

    public int ShadowCascades
    {
        get
        {
            return shadowCascades;
        }
        set
        {
            if (value != shadowCascades)
            {
                // After clamping to 0..4, 1 and 3 become 2, so the stored value is only ever 0, 2
                // or 4.
                shadowCascades = Mathf.Clamp(value, 0, 4);
                // Don't allow 1 or 3
                if (shadowCascades == 1 || shadowCascades == 3)
                    shadowCascades = 2;
                ApplyQualitySettings();
            }
        }
    }

    public float ShadowDistance
    {
        get
        {
            return shadowDistance;
        }
        set
        {
            if (value != shadowDistance)
            {
                shadowDistance = Mathf.Clamp(value, 0, 200);
                ApplyQualitySettings();
            }
        }
    }

    // The following need to be updated in the actual graphics

    public bool UseSSR
    {
        get
        {
            return useSSR;
        }
        set
        {
            if (value != useSSR)
            {
                useSSR = value;
                ApplySceneSettings();
            }
        }
    }

    public bool UseSSAO
    {
        get
        {
            return useSSAO;
        }
        set
        {
            if (value != useSSAO)
            {
                useSSAO = value;
                ApplySceneSettings();
            }
        }
    }

    public bool UseFakeGI
    {
        get
        {
            return useFakeGI;
        }
        set
        {
            if (value != useFakeGI)
            {
                useFakeGI = value;
                ApplySceneSettings();
            }
        }
    }

    public bool UseAA
    {
        get
        {
            return useAA;
        }
        set
        {
            if (value != useAA)
            {
                useAA = value;
                ApplySceneSettings();
            }
        }
    }

    public bool UseMotionBlur
    {
        get
        {
            return false;
        }
        set
        {
        }
    }

    // Class functions

    // Apply all settings (might cause the game to freeze)
    public void ApplyAllSettings()
    {
        ApplyResolution();
        ApplyGraphicsQualityLevel();
        ApplyQualitySettings();
        ApplySceneSettings();
        SaveGraphicsFile();
    }

    // Apply resolution settings to the application. Might freeze the game
    public void ApplyResolution()
    {
        if (AllResolutions.Length > 0)
        {
            // Each CurrentResolution read looks up Screen.resolutions again.
            Screen.SetResolution(CurrentResolution.width, CurrentResolution.height, Fullscreen, CurrentResolution.refreshRate);
            // Records what was applied so the save holds this resolution.
            serializedResolution = new SerializableResolution(CurrentResolution);
        }
        else
            Debug.LogWarning("No resolutions available!");
    }

    // Used when the graphics quality enum is changed in-game
    void ApplyGraphicsQualityLevel()
    {
        // Default is the highest defined level; the switch always overrides it for the four enum
        // values.
        int finalGraphicsLevel = QualitySettings.names.Length - 1;

        switch (GraphicsQuality)
        {
            case Qualities.VeryHigh:
                finalGraphicsLevel = 3;
                break;
            case Qualities.High:
                finalGraphicsLevel = 2;
                break;
            case Qualities.Medium:
                finalGraphicsLevel = 1;
                break;
            case Qualities.Low:
                finalGraphicsLevel = 0;
                break;
            default:
                finalGraphicsLevel = 3;
                break;
        }
        
        // Keeps the level valid when the project defines fewer than four quality levels, e.g. with
        // two levels VeryHigh maps to 1.
        finalGraphicsLevel = Mathf.Clamp(finalGraphicsLevel, 0, QualitySettings.names.Length - 1);
        QualitySettings.SetQualityLevel(finalGraphicsLevel);
    }

    // Apply specific quality settings without changing the whole quality level
    void ApplyQualitySettings()
    {
        QualitySettings.masterTextureLimit = textureDownscaling;
        QualitySettings.vSyncCount = (useVsync ? 1 : 0);
        QualitySettings.lodBias = lodMultiplier;
        // Values 0 to 3 cast directly to Unity's ShadowResolution enum, 0 being the lowest.
        QualitySettings.shadowResolution = (ShadowResolution)shadowResolution;
        QualitySettings.shadowCascades = shadowCascades;
        QualitySettings.shadowDistance = shadowDistance;
    }

    // Apply post-processing settings
    void ApplySceneSettings()
    {
        // Apply post processing
        PostProcessingBehaviour[] postScripts = GameObject.FindObjectsOfType<PostProcessingBehaviour>();
        foreach (PostProcessingBehaviour post in postScripts)
        {
            // The profile is a shared asset, so this changes every user of it.
            post.profile.screenSpaceReflection.enabled = useSSR;
            post.profile.ambientOcclusion.enabled = useSSAO;
            post.profile.antialiasing.enabled = useAA;
        }

        // Set fake GI
        Flashlight[] lightScripts = GameObject.FindObjectsOfType<Flashlight>();
        foreach (Flashlight light in lightScripts)
        {
            light.fakeGISettings.useFakeGI = useFakeGI;
        }
    }

    // Used to retrieve the ideal resolution
    static Resolution FindBestResolution(Resolution[] resolutions)
    {
        Resolution TargetRes = new Resolution();

        for (int i = 0; i < resolutions.Length; ++i)
        {
            if (resolutions[i].width <= 1920 && resolutions[i].height <= 1080)
            {
                // A larger area replaces the pick, and the same size with a higher refresh rate. With
                // no entry at or below 1920x1080 the result stays all zero.
                if (resolutions[i].width * resolutions[i].height > TargetRes.width * TargetRes.height || (resolutions[i].width == TargetRes.width && resolutions[i].height == TargetRes.height && resolutions[i].refreshRate > TargetRes.refreshRate))
                    TargetRes = resolutions[i];
            }
        }

        return TargetRes;
    }

    // Loads a file if it exists, else makes a default one to start the game
    public static void LoadGraphicsFile()
    {
        // don't reset instance if it already exists or the file exists and is valid
        bool do_not_reset_instance = _instance != null;

        // don't even go through this if instance
        if (_instance == null)
        {
            // Attempt to load a file if it exists
            try
            {
                // Just try to read the settings file for graphics. In case of error, ignore it
                if (File.Exists(DataPath))
                {
                    string jsonin;

                    // Read the json file
                    using (StreamReader DataFile = File.OpenText(DataPath))
                    {
                        jsonin = DataFile.ReadToEnd();
                    }

                    // FromJson leaves fields absent from the file at the defaults declared on this
                    // class.
                    _instance = JsonUtility.FromJson<GraphicSettings>(jsonin);
                    do_not_reset_instance = true;

                    Debug.Log("Read graphics settings file from: " + DataPath);
                }
            }
            // Case of error, start with default settings
            catch
            {
                Debug.LogError("Error reading or creating graphics settings file. Starting game with default graphics settings.");
            }
        }

        // If nothing worked, create it from the current resolution
        if (!do_not_reset_instance || _instance == null)
        {
            // On load, find an ideal resolution
            _instance = new GraphicSettings();
            // FindBestResolution may return an all-zero resolution when nothing fits, which then
            // fails the Contains check below.
            _instance.serializedResolution = new SerializableResolution(FindBestResolution(_instance.AllResolutions));
        }

        // Match the saved resolution up with the current resolution

        List<Resolution> allResolutions = new List<Resolution>(_instance.AllResolutions);

        // If the serialized resolution is in the resolutions list, just find its index and we're done
        if (allResolutions.Contains(_instance.serializedResolution.resolution))
        {
            _instance.ResolutionIndex = allResolutions.IndexOf(_instance.serializedResolution.resolution);
        }
        // Else, just find the imperfect resolution with the same ideal resolution function as before
        else
        {
            // IndexOf returns -1 when the best match is not in the list; the ResolutionIndex
            // setter clamps that to 0.
            _instance.ResolutionIndex = allResolutions.IndexOf(FindBestResolution(_instance.AllResolutions));
        }

        // Writes straight back so a new or repaired file exists after the first load.
        SaveGraphicsFile();
    }

    // Save settings file
    public static void SaveGraphicsFile()
    {
        // in case graphics isn't loaded at that point
        if (_instance == null)
        {
            LoadGraphicsFile();
        }

        // Try to save (will also create the file if it doesn't exist)
        try
        {
            // Only serialized fields are written; resolutionIndex is not, and is rebuilt from
            // serializedResolution on load.
            string json = JsonUtility.ToJson(_instance);

            using (StreamWriter DataFile = File.CreateText(DataPath))
            {
                DataFile.Write(json);
            }

            Debug.Log("Wrote graphics settings file to: " + DataPath);
        }
        // Case of error, just log an error
        catch
        {
            Debug.LogError("Error writing graphics settings file. Graphics settings not saved.");
        }
    }
}
