/*
 * Shows a chapter-select menu whose checkpoints appear as buttons; a button starts the game at its
 * checkpoint once the save file's Progression has reached it. Awake picks the chapter array for
 * the current subtitle language and builds one button per checkpoint, grouped by chapter in
 * checkpointHelpers. Those buttons are built once and reused for every language. Each OnEnable
 * picks the language again, relabels every button and sets its icon from Progression, then shows
 * chapter 0. Left and right menu input cycles chapters through SelectChapterMenu, which activates
 * only the chosen chapter's buttons and selects its first one. The seven language arrays must keep
 * one shape, because buttons are indexed by chapter and checkpoint position in whichever array is
 * active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Derives from BasePanel: Update calls base.Update first, and OnEnable assigns
/// FirstSelectedObject, a member this class inherits.
/// </summary>
public class ChapterPanel : BasePanel
{
    /// <summary>
    /// Title text. SelectChapterMenu writes the chosen chapter's Name from the active language
    /// array into it.
    /// </summary>
    public Text textfield;
    /// <summary>
    /// Indexed by a running position across all chapters in order, not by position within a
    /// chapter. With the arrays as shown there are 2+3+14+4+4+4 = 31 checkpoints, so OnEnable may
    /// read positions 0 to 30. Example: Id 22 follows 2 and 3 checkpoints and is third in its
    /// chapter, so it uses ChapterIcons[7].
    /// </summary>
    public Sprite[] ChapterIcons;
    /// <summary>
    /// Icon shown on every checkpoint whose Id the save file's Progression has not yet reached.
    /// </summary>
    public Sprite BlankSprite;
    /// <summary>
    /// Parent for the buttons of every chapter. Switching chapters hides all buttons but one
    /// chapter's under it; nothing is rebuilt.
    /// </summary>
    public GameObject Content;
    /// <summary>
    /// Instantiated once per checkpoint in SetupButton. Its CheckpointButton must expose an
    /// EventTrigger, because four trigger entries are added to it.
    /// </summary>
    public CheckpointButton CheckpointPrefab;
    /// <summary>
    /// Receives the selected button's position within its chapter, counted from 0, whenever a
    /// button is selected.
    /// </summary>
    public ScrollRectHelper ContentHelper;

    /// <summary>
    /// Index of the shown chapter. NextChapter and PreviousChapter keep it between 0 and
    /// chapters.Length - 1, and OnEnable resets it to 0.
    /// </summary>
    private int menuindex;

    /// <summary>
    /// Cache behind the eventSystem property.
    /// </summary>
    private EventSystem _es;

    /// <summary>
    /// Finds the scene's EventSystem on first use and caches it. Unity's == reports a destroyed
    /// object as null, so a destroyed one is looked up again.
    /// </summary>
    private EventSystem eventSystem
    {
        get
        {
            if (_es == null)
            {
                _es = FindObjectOfType<EventSystem>();
            }
            return _es;
        }
    }

    /// <summary>
    /// Points at one of the language arrays below, as chosen by OnSubLanguageChange. Only the
    /// reference changes; the holder objects are shared, not copied.
    /// </summary>
    private ChapterHolder[] chapters;
    /// <summary>
    /// Buttons grouped as [chapter][checkpoint position]. Awake fills it once from the array active
    /// at that moment. OnEnable and SelectChapterMenu later index it with positions from whichever
    /// array is active then.
    /// </summary>
    private List<List<CheckpointButton>> checkpointHelpers = new List<List<CheckpointButton>>();

    /// <summary>
    /// Every language array lists six chapters with 2, 3, 14, 4, 4 and 4 checkpoints, using the
    /// same Ids in the same order; only the display text differs. Adding or removing an entry in
    /// one array but not the others misaligns the shared buttons in checkpointHelpers and the
    /// running index into ChapterIcons.
    /// </summary>
    private ChapterHolder[] chaptersENG =
    {
        new ChapterHolder()
        {
            // Chapter Name is what textfield shows. Checkpoint Ids are compared numerically with
            // Progression, so a checkpoint counts as reached exactly when Progression is at or
            // above its Id. With the Ids as listed, Progression 35 unlocks 30 to 33 in this
            // array's third chapter and leaves 40 onward locked.
            Name = "Chapter: 0",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 0, Name = "The Cabin"},
                new CheckpointHolder() {Id = 1, Name = "Espen?"},
            }
        },
        new ChapterHolder()
        {
            Name = "Chapter: 1",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 10, Name = "Wet Landing"},
                new CheckpointHolder() {Id = 11, Name = "Myrkstad"},
                new CheckpointHolder() {Id = 12, Name = "Lost & Found"},
            }
        },
        new ChapterHolder()
        {
            Name = "Chapter: 2",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 20, Name = "Tusse land"},
                new CheckpointHolder() {Id = 21, Name = "First Encounter"},
                new CheckpointHolder() {Id = 22, Name = "Thursvik"},
                new CheckpointHolder() {Id = 30, Name = "Uphill!"},
                new CheckpointHolder() {Id = 31, Name = "Forsborg"},
                new CheckpointHolder() {Id = 32, Name = "Huldrvei"},
                new CheckpointHolder() {Id = 33, Name = "Beware of Huldr"},
                new CheckpointHolder() {Id = 40, Name = "Through His Woods"},
                new CheckpointHolder() {Id = 41, Name = "Reidvind"},
                new CheckpointHolder() {Id = 42, Name = "Unstable Road"},
                new CheckpointHolder() {Id = 43, Name = "Troll Fighting"},
                new CheckpointHolder() {Id = 44, Name = "Almost There"},
                new CheckpointHolder() {Id = 50, Name = "Eriks Cabin"},
                new CheckpointHolder() {Id = 51, Name = "Lost Once Again"},
            }
        },
        new ChapterHolder()
        {
            Name = "Chapter: 3",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 60, Name = "Ravine"},
                new CheckpointHolder() {Id = 61, Name = "Smells Human"},
                new CheckpointHolder() {Id = 62, Name = "Portalgap"},
                new CheckpointHolder() {Id = 63, Name = "Fight For It!"},
            }
        },
        new ChapterHolder()
        {
            Name = "Chapter: 4",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 70, Name = "Vidarsby"},
                new CheckpointHolder() {Id = 71, Name = "Swamp"},
                new CheckpointHolder() {Id = 72, Name = "Hel's Gate"},
                new CheckpointHolder() {Id = 73, Name = "Visions"},
            }
        },
        new ChapterHolder()
        {
            Name = "Chapter: 5",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 80, Name = "Utheim"},
                new CheckpointHolder() {Id = 81, Name = "Vidar's Resting Place"},
                new CheckpointHolder() {Id = 82, Name = "The End of Times"},
                new CheckpointHolder() {Id = 90, Name = "Bravest Hero"},
            }
        },
    };

    /// <summary>
    /// Chosen for subtitleType.NOR; chapter layout and Ids match chaptersENG.
    /// </summary>
    private ChapterHolder[] chaptersNOR =
    {
        new ChapterHolder()
        {
            Name = "Kapittel: 0",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 0, Name = "Hytta"},
                new CheckpointHolder() {Id = 1, Name = "Espen?"},
            }
        },
        new ChapterHolder()
        {
            Name = "Kapittel: 1",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 10, Name = "Våt landing"},
                new CheckpointHolder() {Id = 11, Name = "Myrkstad"},
                new CheckpointHolder() {Id = 12, Name = "Mistet og funnet"},
            }
        },
        new ChapterHolder()
        {
            Name = "Kapittel: 2",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 20, Name = "Tusse land"},
                new CheckpointHolder() {Id = 21, Name = "Første møte"},
                new CheckpointHolder() {Id = 22, Name = "Thursvik"},
                new CheckpointHolder() {Id = 30, Name = "Oppoverbakke!"},
                new CheckpointHolder() {Id = 31, Name = "Forsborg"},
                new CheckpointHolder() {Id = 32, Name = "Huldrvei"},
                new CheckpointHolder() {Id = 33, Name = "Pass Deg For Huldra"},
                new CheckpointHolder() {Id = 40, Name = "Inni Hennes Skog"},
                new CheckpointHolder() {Id = 41, Name = "Reidvind"},
                new CheckpointHolder() {Id = 42, Name = "Ustødig Vei"},
                new CheckpointHolder() {Id = 43, Name = "Kjempende Troll"},
                new CheckpointHolder() {Id = 44, Name = "Nesten Der"},
                new CheckpointHolder() {Id = 50, Name = "Erik's Hytte"},
                new CheckpointHolder() {Id = 51, Name = "Borte Igjen"},
            }
        },
        new ChapterHolder()
        {
            Name = "Kapittel: 3",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 60, Name = "Ravine"},
                new CheckpointHolder() {Id = 61, Name = "Lukter Menneske"},
                new CheckpointHolder() {Id = 62, Name = "Portalgap"},
                new CheckpointHolder() {Id = 63, Name = "Sloss For Det!"},
            }
        },
        new ChapterHolder()
        {
            Name = "Kapittel: 4",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 70, Name = "Vidarsby"},
                new CheckpointHolder() {Id = 71, Name = "Myra"},
                new CheckpointHolder() {Id = 72, Name = "Hel's Port"},
                new CheckpointHolder() {Id = 73, Name = "Syn"},
            }
        },
        new ChapterHolder()
        {
            Name = "Kapittel: 5",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 80, Name = "Utheim"},
                new CheckpointHolder() {Id = 81, Name = "Vidar's Hvilested"},
                new CheckpointHolder() {Id = 82, Name = "Sluttider"},
                new CheckpointHolder() {Id = 90, Name = "Modigste Helten"},
            }
        },
    };

    /// <summary>
    /// Chosen for subtitleType.RUS; chapter layout and Ids match chaptersENG.
    /// </summary>
    private ChapterHolder[] chaptersRUS =
    {
        new ChapterHolder()
        {
            Name = "глава: 0",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 0, Name = "Хижина"},
                new CheckpointHolder() {Id = 1, Name = "Эспен?"},
            }
        },
        new ChapterHolder()
        {
            Name = "глава: 1",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 10, Name = "Мокрая посадка"},
                new CheckpointHolder() {Id = 11, Name = "Мыркстад"},
                new CheckpointHolder() {Id = 12, Name = "Бюро находок"},
            }
        },
        new ChapterHolder()
        {
            Name = "глава: 2",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 20, Name = "Страна гномов"},
                new CheckpointHolder() {Id = 21, Name = "Первая встреча"},
                new CheckpointHolder() {Id = 22, Name = "Тхурсвик"},
                new CheckpointHolder() {Id = 30, Name = "Вверх!"},
                new CheckpointHolder() {Id = 31, Name = "Форсборг"},
                new CheckpointHolder() {Id = 32, Name = "Хулдрвеи"},
                new CheckpointHolder() {Id = 33, Name = "Осторожно, хульдра"},
                new CheckpointHolder() {Id = 40, Name = "В ее лесу"},
                new CheckpointHolder() {Id = 41, Name = "Реидвинд"},
                new CheckpointHolder() {Id = 42, Name = "Зыбкая тропа"},
                new CheckpointHolder() {Id = 43, Name = "Дерущиеся тролли"},
                new CheckpointHolder() {Id = 44, Name = "Почти на месте"},
                new CheckpointHolder() {Id = 50, Name = "Хижина Эрика"},
                new CheckpointHolder() {Id = 51, Name = "Снова пропал"},
            }
        },
        new ChapterHolder()
        {
            Name = "глава: 3",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 60, Name = "Ущелье"},
                new CheckpointHolder() {Id = 61, Name = "Запах человека"},
                new CheckpointHolder() {Id = 62, Name = "Portalgap"},
                new CheckpointHolder() {Id = 63, Name = "Сражайся за победу!"},
            }
        },
        new ChapterHolder()
        {
            Name = "глава: 4",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 70, Name = "Видарсбы"},
                new CheckpointHolder() {Id = 71, Name = "Болото"},
                new CheckpointHolder() {Id = 72, Name = "Ворота Хель"},
                new CheckpointHolder() {Id = 73, Name = "Видения"},
            }
        },
        new ChapterHolder()
        {
            Name = "глава: 5",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 80, Name = "Утхеим"},
                new CheckpointHolder() {Id = 81, Name = "Отдых Видара"},
                new CheckpointHolder() {Id = 82, Name = "Конец Времен"},
                new CheckpointHolder() {Id = 90, Name = "Отважный герой"},
            }
        },
    };

    /// <summary>
    /// Chosen for subtitleType.ESP; chapter layout and Ids match chaptersENG.
    /// </summary>
    private ChapterHolder[] chaptersESP =
    {
        new ChapterHolder()
        {
            Name = "Capítulo: 0",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 0, Name = "La Cabaña"},
                new CheckpointHolder() {Id = 1, Name = "¿Espen?"},
            }
        },
        new ChapterHolder()
        {
            Name = "Capítulo: 1",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 10, Name = "Empantanada"},
                new CheckpointHolder() {Id = 11, Name = "Myrkstad"},
                new CheckpointHolder() {Id = 12, Name = "Objetos Perdidos"},
            }
        },
        new ChapterHolder()
        {
            Name = "Capítulo: 2",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 20, Name = "¡Hay Tusses!"},
                new CheckpointHolder() {Id = 21, Name = "Primer encontronazo"},
                new CheckpointHolder() {Id = 22, Name = "Thursvik"},
                new CheckpointHolder() {Id = 30, Name = "¡Cuesta arriba!"},
                new CheckpointHolder() {Id = 31, Name = "Forsborg"},
                new CheckpointHolder() {Id = 32, Name = "Huldrvei"},
                new CheckpointHolder() {Id = 33, Name = "Cuidado Con la Huldra"},
                new CheckpointHolder() {Id = 40, Name = "En Su Aposentos"},
                new CheckpointHolder() {Id = 41, Name = "Reidvind"},
                new CheckpointHolder() {Id = 42, Name = "Camino Inestable"},
                new CheckpointHolder() {Id = 43, Name = "Trols Luchando"},
                new CheckpointHolder() {Id = 44, Name = "Casi Estamos"},
                new CheckpointHolder() {Id = 50, Name = "La cabaña de Erik"},
                new CheckpointHolder() {Id = 51, Name = "Desaparecidos Otra Vez"},
            }
        },
        new ChapterHolder()
        {
            Name = "Capítulo: 3",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 60, Name = "Barranco"},
                new CheckpointHolder() {Id = 61, Name = "Huele a Humana"},
                new CheckpointHolder() {Id = 62, Name = "Portalgap"},
                new CheckpointHolder() {Id = 63, Name = "¡Lucha Por Ello!"},
            }
        },
        new ChapterHolder()
        {
            Name = "Capítulo: 4",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 70, Name = "Vidarsby"},
                new CheckpointHolder() {Id = 71, Name = "La Ciénaga"},
                new CheckpointHolder() {Id = 72, Name = "La Puerta de Hel"},
                new CheckpointHolder() {Id = 73, Name = "Visiones"},
            }
        },
        new ChapterHolder()
        {
            Name = "Capítulo: 5",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 80, Name = "Utheim"},
                new CheckpointHolder() {Id = 81, Name = "El Descanso de Vidar"},
                new CheckpointHolder() {Id = 82, Name = "El Fin de los Tiempos"},
                new CheckpointHolder() {Id = 90, Name = "El Héroe Más Valiente"},
            }
        },
    };

    /// <summary>
    /// Chosen for subtitleType.FRA; chapter layout and Ids match chaptersENG.
    /// </summary>
    private ChapterHolder[] chaptersFRA =
    {
        new ChapterHolder()
        {
            Name = "Chapitre: 0",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 0, Name = "La cabine"},
                new CheckpointHolder() {Id = 1, Name = "Espen?"},
            }
        },
        new ChapterHolder()
        {
            Name = "Chapitre: 1",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 10, Name = "Atterrissage mouillé"},
                new CheckpointHolder() {Id = 11, Name = "Myrkstad"},
                new CheckpointHolder() {Id = 12, Name = "Objets Trouvés"},
            }
        },
        new ChapterHolder()
        {
            Name = "Chapitre: 2",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 20, Name = "La Pays des Tussers"},
                new CheckpointHolder() {Id = 21, Name = "Première Confrontation"},
                new CheckpointHolder() {Id = 22, Name = "Thursvik"},
                new CheckpointHolder() {Id = 30, Name = "Ça Monte !"},
                new CheckpointHolder() {Id = 31, Name = "Forsborg"},
                new CheckpointHolder() {Id = 32, Name = "Huldrvei"},
                new CheckpointHolder() {Id = 33, Name = "Attention aux Huldres"},
                new CheckpointHolder() {Id = 40, Name = "Dans Ses Bois"},
                new CheckpointHolder() {Id = 41, Name = "Reidvind"},
                new CheckpointHolder() {Id = 42, Name = "Une Route Escarpée"},
                new CheckpointHolder() {Id = 43, Name = "Combat de Trolls"},
                new CheckpointHolder() {Id = 44, Name = "On y est Presque"},
                new CheckpointHolder() {Id = 50, Name = "La Cabine d'Erik"},
                new CheckpointHolder() {Id = 51, Name = "À Nouveau Disparus"},
            }
        },
        new ChapterHolder()
        {
            Name = "Chapitre: 3",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 60, Name = "Le Ravin"},
                new CheckpointHolder() {Id = 61, Name = "Ça Sent l'Humain"},
                new CheckpointHolder() {Id = 62, Name = "Portalgap"},
                new CheckpointHolder() {Id = 63, Name = "Bats-toi !"},
            }
        },
        new ChapterHolder()
        {
            Name = "Chapitre: 4",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 70, Name = "Vidarsby"},
                new CheckpointHolder() {Id = 71, Name = "Le Bourbier"},
                new CheckpointHolder() {Id = 72, Name = "La Porte de Hel"},
                new CheckpointHolder() {Id = 73, Name = "Les Visions"},
            }
        },
        new ChapterHolder()
        {
            Name = "Chapitre: 5",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 80, Name = "Utheim"},
                new CheckpointHolder() {Id = 81, Name = "Le Repos de Vidar"},
                new CheckpointHolder() {Id = 82, Name = "La Fin des Temps"},
                new CheckpointHolder() {Id = 90, Name = "Le Plus Courageux des Héro"},
            }
        },
    };

    /// <summary>
    /// Chosen for subtitleType.ITA; chapter layout and Ids match chaptersENG.
    /// </summary>
    private ChapterHolder[] chaptersITA =
    {
        new ChapterHolder()
        {
            Name = "Capitolo: 0",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 0, Name = "La Capanna"},
                new CheckpointHolder() {Id = 1, Name = "Espen?"},
            }
        },
        new ChapterHolder()
        {
            Name = "Capitolo: 1",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 10, Name = "Atterraggio sul bagnato"},
                new CheckpointHolder() {Id = 11, Name = "Myrkstad"},
                new CheckpointHolder() {Id = 12, Name = "Oggetti smarriti"},
            }
        },
        new ChapterHolder()
        {
            Name = "Capitolo: 2",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 20, Name = "Il paese di Tusse"},
                new CheckpointHolder() {Id = 21, Name = "Primo Incontro"},
                new CheckpointHolder() {Id = 22, Name = "Thursvik"},
                new CheckpointHolder() {Id = 30, Name = "In salita!"},
                new CheckpointHolder() {Id = 31, Name = "Forsborg"},
                new CheckpointHolder() {Id = 32, Name = "Huldrvei"},
                new CheckpointHolder() {Id = 33, Name = "Attenti a Huldr"},
                new CheckpointHolder() {Id = 40, Name = "Nei Suoi Boschi"},
                new CheckpointHolder() {Id = 41, Name = "Reidvind"},
                new CheckpointHolder() {Id = 42, Name = "Strada Precaria"},
                new CheckpointHolder() {Id = 43, Name = "Battaglia tra Troll"},
                new CheckpointHolder() {Id = 44, Name = "Quasi al Traguardo"},
                new CheckpointHolder() {Id = 50, Name = "La Capanna di Erik"},
                new CheckpointHolder() {Id = 51, Name = "Via Ancora Una Volta"},
            }
        },
        new ChapterHolder()
        {
            Name = "Capitolo: 3",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 60, Name = "Burrone"},
                new CheckpointHolder() {Id = 61, Name = "Odore di Umano"},
                new CheckpointHolder() {Id = 62, Name = "Portalgap"},
                new CheckpointHolder() {Id = 63, Name = "Combatti!"},
            }
        },
        new ChapterHolder()
        {
            Name = "Capitolo: 4",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 70, Name = "Vidarsby"},
                new CheckpointHolder() {Id = 71, Name = "La Palude"},
                new CheckpointHolder() {Id = 72, Name = "Il Cancello di Hel"},
                new CheckpointHolder() {Id = 73, Name = "Visioni"},
            }
        },
        new ChapterHolder()
        {
            Name = "Capitolo: 5",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 80, Name = "Utheim"},
                new CheckpointHolder() {Id = 81, Name = "Il Riposo di Vidar"},
                new CheckpointHolder() {Id = 82, Name = "La Fine dei Tempi"},
                new CheckpointHolder() {Id = 90, Name = "L’Eroe Più Coraggioso"},
            }
        },
    };

    /// <summary>
    /// Chosen for subtitleType.DEU; chapter layout and Ids match chaptersENG.
    /// </summary>
    private ChapterHolder[] chaptersDEU =
    {
        new ChapterHolder()
        {
            Name = "Kapitel: 0",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 0, Name = "Die Hütte"},
                new CheckpointHolder() {Id = 1, Name = "Espen?"},
            }
        },
        new ChapterHolder()
        {
            Name = "Kapitel: 1",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 10, Name = "Nasse Ankunft"},
                new CheckpointHolder() {Id = 11, Name = "Myrkstad"},
                new CheckpointHolder() {Id = 12, Name = "Fundbüro"},
            }
        },
        new ChapterHolder()
        {
            Name = "Kapitel: 2",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 20, Name = "Tusse-Land"},
                new CheckpointHolder() {Id = 21, Name = "Erste Begegnung"},
                new CheckpointHolder() {Id = 22, Name = "Thursvik"},
                new CheckpointHolder() {Id = 30, Name = "Bergauf!"},
                new CheckpointHolder() {Id = 31, Name = "Forsborg"},
                new CheckpointHolder() {Id = 32, Name = "Huldrvei"},
                new CheckpointHolder() {Id = 33, Name = "Warnung vor der Huldra"},
                new CheckpointHolder() {Id = 40, Name = "In ihren Wald"},
                new CheckpointHolder() {Id = 41, Name = "Reidvind"},
                new CheckpointHolder() {Id = 42, Name = "Unsichere Straße"},
                new CheckpointHolder() {Id = 43, Name = "Kämpfende Trolle"},
                new CheckpointHolder() {Id = 44, Name = "Fast da"},
                new CheckpointHolder() {Id = 50, Name = "Eriks Hütte"},
                new CheckpointHolder() {Id = 51, Name = "Wieder fort"},
            }
        },
        new ChapterHolder()
        {
            Name = "Kapitel: 3",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 60, Name = "Schlucht"},
                new CheckpointHolder() {Id = 61, Name = "Riecht wie Mensch"},
                new CheckpointHolder() {Id = 62, Name = "Portalgap"},
                new CheckpointHolder() {Id = 63, Name = "Kämpfe dafür!"},
            }
        },
        new ChapterHolder()
        {
            Name = "Kapitel: 4",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 70, Name = "Vidarsby"},
                new CheckpointHolder() {Id = 71, Name = "Der Sumpf"},
                new CheckpointHolder() {Id = 72, Name = "Hels Tor"},
                new CheckpointHolder() {Id = 73, Name = "Visionen"},
            }
        },
        new ChapterHolder()
        {
            Name = "Kapitel: 5",
            Checkpoints = new List<CheckpointHolder>()
            {
                new CheckpointHolder() {Id = 80, Name = "Utheim"},
                new CheckpointHolder() {Id = 81, Name = "Vidars Ruhestätte"},
                new CheckpointHolder() {Id = 82, Name = "Endzeit"},
                new CheckpointHolder() {Id = 90, Name = "Mutigster Held"},
            }
        },
    };

    /// <summary>
    /// Builds the buttons once, against the language active at this moment. Later language changes
    /// reuse these buttons, and OnEnable only rewrites their text and icons.
    /// </summary>
    private void Awake()
    {
        // Must run before the loop, because chapters stays unset until a language array has been
        // chosen.
        OnSubLanguageChange(GameSettings.Instance.SubtitleLanguage);

        // Setup all checkpoint buttons.
        // Reason why it isn't in Start() method is because we then take control of the activity of the UI.
        for (int i = 0; i < chapters.Length; i++)
        {
            ChapterHolder chapter = chapters[i];
            // Adds one inner list per chapter before that chapter's buttons, so
            // checkpointHelpers[i] lines up with chapters[i].
            checkpointHelpers.Add(new List<CheckpointButton>());
            for (int j = 0; j < chapter.Checkpoints.Count; j++)
            {
                // j is the position inside this chapter, not a running count. It becomes the index
                // the button's Select trigger reports to ContentHelper.
                checkpointHelpers[i].Add(SetupButton(Content.transform, j, chapter.Checkpoints[j]));
            }
        }
    }

    /// <summary>
    /// Runs each time the panel is shown. On the first show it runs after Awake, so
    /// checkpointHelpers is already filled.
    /// </summary>
    private void OnEnable()
    {
        // Picks up a subtitle language changed while the panel was hidden. The buttons from Awake
        // are reused and relabelled below.
        OnSubLanguageChange(GameSettings.Instance.SubtitleLanguage);
        SaveManager.ReadSaveFile();
        menuindex = 0;
        // The panel always opens on chapter 0 with that chapter's first checkpoint as its first
        // selected object. This needs chapter 0 to hold at least one checkpoint.
        FirstSelectedObject = checkpointHelpers[0][0].Button.gameObject;
        // Hides every chapter but the first and moves the EventSystem selection onto that
        // chapter's first button.
        SelectChapterMenu(menuindex);

        // Running position across all chapters, used only to pick from ChapterIcons.
        int index = 0;

        for (int c = 0; c < chapters.Length; c++)
        {
            for (int i = 0; i < chapters[c].Checkpoints.Count; i++)
            {
                CheckpointHolder cp = chapters[c].Checkpoints[i];
                // Uses the same [chapter][position] indexing as Awake. This holds only while every
                // language array keeps the same shape.
                CheckpointButton btn = checkpointHelpers[c][i];

                btn.Name.text = cp.Name;

                // Each iteration reads Progression from the save file again. Example: Progression
                // 11 unlocks Ids 0, 1, 10 and 11, and shows ??? with BlankSprite for Id 12 and
                // everything after it.
                if (SaveManager.ReadSaveFile().Progression >= cp.Id)
                {
                    btn.Name.text = cp.Name;
                    btn.StageName.text = string.Empty;
                    // index also advances past locked checkpoints, so each checkpoint keeps the
                    // same icon slot whether or not earlier ones are unlocked.
                    btn.Icon.sprite = ChapterIcons[index];
                }
                else
                {
                    btn.Name.text = "???";
                    btn.StageName.text = string.Empty;
                    btn.Icon.sprite = BlankSprite;
                }
                index++;
            }
        }
    }

    /// <summary>
    /// Wraps past the last chapter. With six chapters, menuindex 5 becomes (5 + 1) % 6 = 0.
    /// </summary>
    public void NextChapter()
    {
        menuindex = (menuindex + 1) % chapters.Length;
        SelectChapterMenu(menuindex);
    }

    public void PreviousChapter()
    {
        // Wraps below zero with a comparison instead of %, because in C# -1 % 6 is -1. From 0 this
        // goes to chapters.Length - 1, which is 5 with six chapters.
        menuindex = (menuindex - 1 >= 0) ? (menuindex - 1) : chapters.Length - 1;
        SelectChapterMenu(menuindex);
    }

    /// <summary>
    /// base.Update runs first on every frame. The chapter switch happens only on a frame where
    /// PlayerInput reports the left/right menu button down.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (PlayerInput.GetButtonDown(PlayerInput.Buttons.MENU_LEFT_RIGHT))
        {
            // A negative value goes back one chapter. Any other value, zero included, goes
            // forward.
            if (PlayerInput.GetValue(PlayerInput.Buttons.MENU_LEFT_RIGHT) < 0)
                PreviousChapter();
            else
                NextChapter();
        }
    }

    /// <summary>
    /// Only swaps which array chapters points to. Nothing on screen changes until OnEnable or
    /// SelectChapterMenu writes text from it.
    /// </summary>
    private void OnSubLanguageChange(GameSettings.subtitleType language)
    {
        switch (language)
        {
            case GameSettings.subtitleType.ENG:
                chapters = chaptersENG;
                break;
            case GameSettings.subtitleType.NOR:
                chapters = chaptersNOR;
                break;
            case GameSettings.subtitleType.DEU:
                chapters = chaptersDEU;
                break;
            case GameSettings.subtitleType.ESP:
                chapters = chaptersESP;
                break;
            case GameSettings.subtitleType.FRA:
                chapters = chaptersFRA;
                break;
            case GameSettings.subtitleType.RUS:
                chapters = chaptersRUS;
                break;
            case GameSettings.subtitleType.ITA:
                chapters = chaptersITA;
                break;
            // Any language without its own array falls back to English.
            default:
                chapters = chaptersENG;
                break;
        }
    }

    /// <summary>
    /// Builds one checkpoint button and wires its input; index is the checkpoint's position within
    /// its chapter. Each lambda captures its own cp, index and checkObj, because they are
    /// parameters or locals of this call rather than a shared loop variable.
    /// </summary>
    private CheckpointButton SetupButton(Transform parent, int index, CheckpointHolder cp)
    {
        // Kept on the holder of the language array that is active during Awake.
        GameObject checkObj = cp.gameobject = Instantiate(
            CheckpointPrefab.gameObject
        );

        // The component is stored on the holder as well. The caller keeps it in checkpointHelpers.
        CheckpointButton check = cp.buttonGUIHelper = checkObj.GetComponent<CheckpointButton>();

        EventTrigger.Entry EnterEvent = new EventTrigger.Entry()
        {
            eventID = EventTriggerType.PointerEnter
        };

        // Hovering with the mouse moves the EventSystem selection onto this button. The
        // EventTrigger then receives a select event, which fires the Select entry below.
        EnterEvent.callback.AddListener((eventData) =>
        {
            EventSystem.current.SetSelectedGameObject(checkObj);
        });

        check.EventTrigger.triggers.Add(EnterEvent);

        EventTrigger.Entry SelectEvent = new EventTrigger.Entry()
        {
            eventID = EventTriggerType.Select
        };

        SelectEvent.callback.AddListener((eventData) =>
        {
            // Reports the position within the chapter rather than the running position across
            // chapters, which matches the single chapter that is visible.
            ContentHelper.SetSelectedItem(index);
        });

        check.EventTrigger.triggers.Add(SelectEvent);

        EventTrigger.Entry SubmitEvent = new EventTrigger.Entry()
        {
            eventID = EventTriggerType.Submit
        };

        // Reads Progression from the save file at the moment of input. A checkpoint that is not
        // yet reached (one showing ???) does nothing when submitted.
        SubmitEvent.callback.AddListener((eventData) =>
        {
            if (SaveManager.ReadSaveFile().Progression >= cp.Id)
            {
                // Sets the menu type to Pause, then loads the checkpoint by its Id. Because the Id
                // is language independent, the holder captured at Awake still names the right
                // checkpoint.
                Menu.MenuType = Menu.MenuTypes.Pause;
                SceneHandler.LoadCheckPoint(cp.Id, true);
            }
        });

        check.EventTrigger.triggers.Add(SubmitEvent);

        EventTrigger.Entry MouseClickEvent = new EventTrigger.Entry()
        {
            eventID = EventTriggerType.PointerClick
        };

        // Mouse counterpart of the Submit entry, with the same unlock test and the same load.
        MouseClickEvent.callback.AddListener((eventData) =>
        {
            if (SaveManager.ReadSaveFile().Progression >= cp.Id)
            {
                Menu.MenuType = Menu.MenuTypes.Pause;
                SceneHandler.LoadCheckPoint(cp.Id, true);
            }
        });

        check.EventTrigger.triggers.Add(MouseClickEvent);

        // Set the parent of the object to the gui setup in the inspector.
        // i.e where it actually lives in the game!
        checkObj.transform.SetParent(Content.transform, false);

        return check;
    }

    /// <summary>
    /// index must be a valid chapter index in both chapters and checkpointHelpers, and that chapter
    /// needs at least one button. Buttons are never destroyed, only shown or hidden per chapter.
    /// </summary>
    private void SelectChapterMenu(int index)
    {
        textfield.text = chapters[index].Name;

        for (int i = 0; i < checkpointHelpers.Count; i++)
        {
            List<CheckpointButton> checkpoints = checkpointHelpers[i];

            for (int k = 0; k < checkpoints.Count; k++)
            {
                // A button is active only when its outer chapter index matches the chosen one. For
                // example, choosing 2 shows that chapter's 14 buttons and hides the other 17.
                checkpoints[k].Button.gameObject.SetActive(i == index);
            }
        }

        // The buttons are shared by every language array. Inactive objects cannot hold the
        // selection, which is why this comes after the SetActive loop.
        eventSystem.SetSelectedGameObject(checkpointHelpers[index][0].gameObject);
    }

    /// <summary>
    /// Name fills textfield. The order of Checkpoints sets the button order, the ChapterIcons slot
    /// and the position reported to ContentHelper.
    /// </summary>
    public class ChapterHolder
    {
        public string Name = string.Empty;
        public List<CheckpointHolder> Checkpoints;
    }

    public class CheckpointHolder
    {
        /// <summary>
        /// Serves as both the checkpoint loaded by SceneHandler and the threshold compared with the
        /// save file's Progression.
        /// </summary>
        public int Id;
        public string Name = string.Empty;
        public Sprite Img;
        /// <summary>
        /// Filled only on the holders of the language array that was active during Awake.
        /// </summary>
        public GameObject gameobject;
        /// <summary>
        /// Set together with gameobject in SetupButton, so the same rule about which language array
        /// holds it applies.
        /// </summary>
        public CheckpointButton buttonGUIHelper;
    }
}
