/*
 * Fills a UI Text with a fixed label in the current subtitle language, and rewrites it whenever
 * that language changes while the component is enabled. Each label is an enum value whose integer
 * indexes one static string table per language. GetDescription picks the table from
 * GameSettings.Instance.SubtitleLanguage. Awake caches the Text, OnEnable subscribes to
 * GameSettings.OnSubtitleChange and refreshes at once, and OnDisable unsubscribes. The chosen
 * StringType then keeps the table's casing or forces lower or upper case.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextLanguageSupport : MonoBehaviour
{
    /// <summary>
    /// Casing applied to the looked-up string before it is shown. None keeps the table's casing, so
    /// the English Menu entry stays MENU, while lower would show it as menu.
    /// </summary>
    public enum StringType
    {
        None,
        lower,
        upper
    }
    /// <summary>
    /// Labels are numbered from zero in declaration order, so Continue is 0, Back is 37 and
    /// FlashlightTutorialKeyboard is 50. Each language table needs a string at the matching index,
    /// so a new member must be inserted at the same position in all seven arrays. A table shorter
    /// than the enum throws IndexOutOfRangeException for the labels it lacks.
    /// </summary>
    public enum TextLabel
    {
        // Menu
        Continue,
        Collection,
        Chapters,
        Settings,
        Quit,
        Credits,
        Resume,
        Controls,
        Records,
        Items,

        // Settings
        GeneralSettings,
        GraphicsSettings,
        Volume,
        Sensitivity,
        InvertHorizontalAxis,
        InvertVerticalAxis,
        Subtitles,
        SpokenLanguage,
        SubtitleLanguage,
        QualityDescription,
        LowQuality,
        MedQuality,
        HighQuality,
        BestQuality,
        Resolution,
        Brightness,
        WindowedMode,
        Controller,
        Keyboard,
        Menu,

        // Credits
        Sneak,
        Interact,
        Run,
        Move,
        Camera,
        ClickFlashlight,

        //Fields. 
        Text,
        Back,

        //Other
        Zoom,
        ZoomOut,
        Pan,
        Vestlandet,
        /// <summary>
        /// The four gamepad prompts (42 to 45) and the five keyboard prompts (46 to 50) are
        /// separate labels. This component shows whichever one Label names and does not look at the
        /// input device.
        /// </summary>
        SneakTutorialGamepad,
        RunTutorialGamepad,
        TorchTutorialGamepad,
        FlashlightTutorialGamepad,
        WalkTutorialKeyboard,
        SneakTutorialKeyboard,
        RunTutorialKeyboard,
        TorchTutorialKeyboard,
        FlashlightTutorialKeyboard

    }

    /// <summary>
    /// Which entry to show. It is only read when the text is refreshed, so changing it at runtime
    /// takes effect at the next language change or re-enable.
    /// </summary>
    public TextLabel Label;

    /// <summary>
    /// Casing rule applied in OnLanguageChange; the default None shows the table string unchanged.
    /// </summary>
    public StringType Type;

    /// <summary>
    /// Cached in Awake; RequireComponent ensures a Text exists on the same GameObject.
    /// </summary>
    private Text Text;
    //THIS LIST MUST STAY IN THE SAME ORDER AS THE ENUM!
    static string[] descriptionsENG =
    {
        // Menu
        "continue",
        "collection",
        "chapters",
        "settings",
        "quit",
        "credits",
        "resume",
        "controls",
        "archive",
        "items",

        // Settings
        "General",
        "Graphics",
        "Volume",
        "Sensitivity",
        "Invert x axis",
        "Invert y axis",
        "Subtitles",
        "Spoken language",
        "Subtitle language",
        "Quality",
        "low",
        "medium",
        "high",
        "best",
        "Resolution",
        "Brightness",
        "Windowed mode",
        "Controller",
        "Keyboard",
        "MENU",

        // Credits
        "Sneak",
        "Interact",
        "Run",
        "Move",
        "Camera",
        "Click: Flashlight",

        // Fields
        "Text",
        "Back",

        // Other
        "Zoom in",
        "Zoom out",
        "Pan",

        "Western Norway",

        "hold LEFT TRIGGER to sneak",
        "hold RIGHT TRIGGER to run",
        "press X to wave the torch",
        "press RIGHT STICK for the flashlight",

        "hold WASD to walk",
        "hold CTRL to sneak",
        "hold SHIFT to run",
        "press E to wave the torch",
        "press LMB for the flashlight"
    };
    /// <summary>
    /// Norwegian table, used when SubtitleLanguage is NOR. Continue and Resume share the same word
    /// here, which is fine because lookup goes by index, not by text.
    /// </summary>
    static string[] descriptionsNOR =
    {
        // Menu
        "fortsett",
        "samling",
        "kapitler",
        "instillinger",
        "avslutt",
        "rulletekst",
        "fortsett",
        "kontroller",
        "arkiv",
        "objekter",

        // Settings
        "generelt",
        "grafikk",
        "volum",
        "sensitivitet",
        "omvendt x-akse",
        "omvendt y-akse",
        "undertekst",
        "tale",
        "tekst",
        "kvalitet",
        "lav",
        "med",
        "høy",
        "best",
        "oppløsning",
        "lysstyrke",
        "vindusmodus",
        "kontroll",
        "tastatur",
        "MENY",

        // Credits
        "snike",
        "interaksjon",
        "løpe",
        "bevegelse",
        "kamera",
        "klikk lommelykt",

        // Fields
        "tekst",
        "tilbake",

        // Other
        "zoom",
        "zoom ut",
        "panorere",

        "Vestlandet",

        "hold VENSTRE TRIGGER for å snike",
        "hold HØYRE TRIGGER for å løpe",
        "trykk X for å veive fakkelen",
        "trykk HØYRE ANALOG for lommelykt",

        "trykk WASD for å gå",
        "hold CTRL for å snike",
        "hold SHIFT for å løpe",
        "trykk E for å veive fakkelen",
        "trykk VMT for lommelykt"
    };
    /// <summary>
    /// Russian table for RUS. It ends with a trailing comma, which C# allows and which adds no
    /// extra element.
    /// </summary>
    static string[] descriptionsRUS =
    {
        // Menu
        "Продолжить",
        "Коллекция",
        "Главы",
        "Настройки",
        "Выход",
        "Авторы",
        "Продолжить",
        "Управление",
        "архив",
        "Предметы",

        // Settings
        "Общие",
        "Графика",
        "Громкость",
        "Чувствительность",
        "Инвертировать ось X",
        "Инвертировать ось Y",
        "Субтитры",
        "Язык речи",
        "Язык субтитров",
        "Качество",
        "низкое",
        "среднее",
        "высокое",
        "лучшее",
        "Разрешение",
        "Яркость",
        "Оконный режим",
        "Контроллер",
        "Клавиатура",
        "МЕНЮ",

        // Credits
        "Красться",
        "Действие",
        "Бег",
        "Движение",
        "Камера",
        "Включить фонарик",

        // Fields
        "Описание",
        "Назад",

        // Other
        "Приблизить",
        "Отдалить",
        "панорамирование",

        "Западная Норвегия",

        "удерживайте ЛЕВЫЙ ТРИГГЕР, чтобы красться",
        "удерживайте ПРАВЫЙ ТРИГГЕР, чтобы бежать",
        "нажмите X, чтобы взмахнуть факелом",
        "нажмите ПРАВЫЙ МИНИ-ДЖОЙСТИК, чтобы включить фонарик",

        "удерживайте WASD, чтобы идти",
        "удерживайте CTRL, чтобы красться",
        "удерживайте SHIFT, чтобы бежать",
        "нажмите E, чтобы взмахнуть факелом",
        "нажмите левую кнопку мыши, чтобы включить фонарик",
    };
    /// <summary>
    /// French table for FRA. The same text at Move (33) and Pan (40) is allowed, since each label
    /// reads only its own index.
    /// </summary>
    static string[] descriptionsFRA =
    {
        // Menu
        "continuer",
        "collection",
        "chapitres",
        "Paramètres",
        "quitter le jeu",
        "Crédits",
        "reprendre",
        "Commandes",
        "archive",
        "objets",

        // Settings
        "général",
        "graphismes",
        "volume",
        "Sensibilité",
        "inverser l'axe x",
        "inverser l'axe y",
        "sous-titres",
        "langue parlée",
        "Langue des sous-titres",
        "qualité",
        "basse",
        "moyenne",
        "élevée",
        "meilleur",
        "résolution",
        "luminosité",
        "mode fenêtré",
        "manette",
        "Clavier",
        "MENU",

        // Credits
        "se faufiler",
        "interagir",
        "courir",
        "se déplacer",
        "Caméra",
        "Lampe de poche (clic)",

        // Fields
        "texte",
        "retour",

        // Other
        "Zoom avant",
        "Zoom arrière",
        "se déplacer",
        
        "Vestlandet",

        "maintenez GÂCHETTE GAUCHE pour se faufiler",
        "maintenez GÂCHETTE DROIT pour courir",
        "appuyez sur X pour agiter le flambeau",
        "appuyez sur STICK DROIT pour la lampe",

        "maintenez WASD pour marcher",
        "maintenez CTRL pour se faufiler",
        "maintenez SHIFT pour courir",
        "appuyez sur E pour agiter le flambeau",
        "appuyez sur BGS pour la lampe"
    };
    /// <summary>
    /// German table for DEU, where Settings (3) gives Einstellungen. The blank line after the Pan
    /// entry adds no element, so Vestlandet still sits at index 41.
    /// </summary>
    static string[] descriptionsDEU =
    {
        // Menu
        "fortfahren",
        "sammlung",
        "kapitel",
        "Einstellungen",
        "Beenden",
        "mitwirkende",
        "Fortsetzen",
        "steuerung",
        "Archiv",
        "Gegenstände",

        // Settings
        "allgemein",
        "grafik",
        "lautstärke",
        "Sensitivität",
        "x-achse umkehren",
        "y-achse umkehren",
        "untertitel",
        "Sprachausgabe",
        "Untertitelsprache",
        "qualität",
        "niedrig",
        "mittel",
        "hoch",
        "sehr hoch",
        "auflösung",
        "helligkeit",
        "fenstermodus",
        "Controller",
        "tastatur",
        "MENÜ",

        // Credits
        "schleichen",
        "Interagieren",
        "Rennen",
        "bewegung",
        "Kamera",
        "Klicken: Taschenlampe",

        // Fields
        "texte",
        "zurück",

        // Other
        "Heranzoomen",
        "Herauszoomen",
        "Bewegen",
        

        "Vestlandet",

        "halten LINKER SCHALTER zu schleichen",
        "halten sie RECHTER SCHALTER zum laufen",
        "drücken sie X zum schwenken die fackel",
        "drücken sie RECHTER STICK für taschenlampe",

        "halten WASD zu gehen",
        "halten CTRL zu schleichen",
        "halten SHIFT zu laufen",
        "drücken sie E zum schwenken die fackel",
        "drücken sie LMT für taschenlampe"
    };
    /// <summary>
    /// Spanish table for ESP, laid out position by position like the enum.
    /// </summary>
    static string[] descriptionsESP =
    {
        // Menu
        "continuar",
        "Colecciones",
        "Capítulos",
        "Ajustes",
        "salir",
        "créditos",
        "Continuar",
        "controles",
        "archivos",
        "objetos",

        // Settings
        "general",
        "gráficos",
        "volumen",
        "sensibilidad",
        "invertir eje x",
        "invertir eje y",
        "Subtítulos",
        "Idioma hablado",
        "Idioma de subtítulos",
        "calidad",
        "baja",
        "media",
        "alta",
        "la mejor",
        "resolución",
        "brillo",
        "modo ventana",
        "Mando",
        "Teclado",
        "MENÚ",

        // Credits
        "sigilo",
        "Interactuar",
        "Correr",
        "Moverse",
        "Cámara",
        "Haz clic: Linterna",

        // Fields
        "texto",
        "atrás",

        // Other
        "Acercar",
        "Alejar",
        "Panorámica",

        "Vestlandet",

        "mantener pulsado el GATILLO IZQUIERDO para modo sigiloso",
        "mantener pulsado el GATILLO DERECHO para esprintar",
        "presione X para agitar la antorcha",
        "presione STICK DERECHO para encender/apagar la linterna",

        "mantener pulsado WASD para caminar",
        "mantener pulsado CTRL para modo sigiloso",
        "mantener pulsado SHIFT para esprintar",
        "presione E para agitar la antorcha",
        "presione BOTÓN IZQUIERDO del ratón para encender/apagar la linterna"
    };
    /// <summary>
    /// Italian table for ITA. Like the others it has no bounds check of its own, so a missing entry
    /// shows up as an exception when that label is looked up.
    /// </summary>
    static string[] descriptionsITA =
    {
        // Menu
        "continua",
        "Raccolta",
        "capitoli",
        "Impostazioni",
        "Esci",
        "Crediti",
        "Riprendi",
        "Controlli",
        "archivio",
        "oggetti",

        // Settings
        "generale",
        "Grafica",
        "volume",
        "sensibilità",
        "inverti asse x",
        "inverti asse y",
        "sottotitoli",
        "Lingua Audio",
        "Lingua Sottotitoli",
        "qualità",
        "bassa",
        "media",
        "alta",
        "massima",
        "Risoluzione",
        "luminosità",
        "Modalità finestra",
        "controller",
        "Tastiera",
        "MENU",

        // Credits
        "di nascosto",
        "interazione",
        "correre",
        "movimento",
        "guardarsi",
        "clicca per torcia",

        // Fields
        "Testo",
        "indietro",

        // Other
        "Zoom vicino",
        "Zoom lontano",
        "panoramica",

        "Vestlandet",

        "tenere GRILLETTO SINOSTRO per di nascosto",
        "tenere GRILLETTO DESTRO per correre",
        "premete X per onda il fuoco",
        "premere LEVETTA DESTRA per la torcia",

        "tenere WASD per muoversi",
        "tenere premuto CTRL di nascosto",
        "tenere SHIFT DESTRO per correre",
        "premete E per onda il fuoco",
        "premete TSM per correre"
    };

    /// <summary>
    /// Returns a label's string in the current subtitle language by indexing that language's table
    /// with the enum's integer value. For example, Back (37) with NOR gives tilbake. Being static,
    /// it needs no component instance.
    /// </summary>
    public static string GetDescription(TextLabel tType)
    {
        switch (GameSettings.Instance.SubtitleLanguage)
        {
            case GameSettings.subtitleType.ENG:
                return descriptionsENG[(int)tType];
            case GameSettings.subtitleType.NOR:
                return descriptionsNOR[(int)tType];
            case GameSettings.subtitleType.RUS:
                return descriptionsRUS[(int)tType];
            case GameSettings.subtitleType.FRA:
                return descriptionsFRA[(int)tType];
            case GameSettings.subtitleType.DEU:
                return descriptionsDEU[(int)tType];
            case GameSettings.subtitleType.ESP:
                return descriptionsESP[(int)tType];
            case GameSettings.subtitleType.ITA:
                return descriptionsITA[(int)tType];
        }
        // Reached only for a language value with no case above. The label then shows as empty text
        // instead of throwing.
        return string.Empty;
    }

    /// <summary>
    /// Runs before OnEnable on the same component, so Text is assigned before the first refresh.
    /// </summary>
    private void Awake()
    {
        if (Text == null)
        {
            Text = GetComponent<Text>();
        }
    }

    /// <summary>
    /// The event's language argument is ignored, because GetDescription reads
    /// GameSettings.Instance.SubtitleLanguage itself. The displayed text therefore depends on that
    /// setting already holding the new value when OnSubtitleChange fires.
    /// </summary>
    private void OnLanguageChange(GameSettings.subtitleType type)
    {      
        switch (Type)
        {
            case StringType.None:
                Text.text = GetDescription(Label);
                break;
            case StringType.lower:
                // ToLower and ToUpper use the current culture's casing rules; for example, MENÜ
                // becomes menü and Продолжить becomes ПРОДОЛЖИТЬ.
                Text.text = GetDescription(Label).ToLower();
                break;
            case StringType.upper:
                Text.text = GetDescription(Label).ToUpper();
                break;
        }
    }

    /// <summary>
    /// Subscribing here rather than in Awake means disabled labels get no language updates. The
    /// immediate call below picks up any change made while the label was disabled.
    /// </summary>
    private void OnEnable()
    {
        GameSettings.OnSubtitleChange += OnLanguageChange;
        OnLanguageChange(GameSettings.Instance.SubtitleLanguage);
    }

    /// <summary>
    /// Removing the handler stops the static event from calling into disabled or destroyed
    /// components. Paired with the += in OnEnable, it keeps repeated enable and disable cycles from
    /// stacking duplicate subscriptions.
    /// </summary>
    private void OnDisable()
    {
        GameSettings.OnSubtitleChange -= OnLanguageChange;
    }
}
