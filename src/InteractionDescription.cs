/// <summary>
/// Maps an interaction type to its prompt text in the current subtitle language. Each language has
/// its own array indexed by the enum's integer value, so every array must list its entries in enum
/// order with one per member, eleven in all, and NONE maps to an empty string. GetDescription
/// switches on the subtitle language and returns an empty string for any language without a case.
/// Adding an enum member means adding a string at the same position in all seven arrays; otherwise
/// lookups for it go out of range. Example: PICK_UP is 2, so English returns "pick up".
/// </summary>
public class InteractionDescription
{
	public enum DescriptionTypes
	{
		NONE,
		READ,
		PICK_UP,
		OPEN,
		USE,

		OPEN_DOOR,
		GO_INSIDE,
		GO_OUTSIDE,
		GET_DRESSED,

		SAVE_ESPEN,
		ACCEPT
	}
	static string[] descriptionsENG=
	{
		string.Empty,
		"read",
		"pick up",
		"open",
		"use",
		"open door",
		"go inside",
		"go outside",
		"get dressed",
		"save Espen",
		"accept"
	};

	static string[] descriptionsNOR=
	{
		string.Empty,
		"les",
		"plukk opp",
		"åpne",
		"bruk",
		"åpne dør",
		"gå inn",
		"gå ut",
		"kle på deg",
		"redd Espen",
		"godta"
	};

	static string[] descriptionsRUS = 
	{
		string.Empty,
		"Читать",
		"Подобрать",
		"Открыть",
		"Использовать",
		"Открыть дверь", 
		"Войти в помещение",
		"Выйти на улицу",
		"одеваться",
		"Спасти Эспена", 
		"Принять"
	};

	static string[] descriptionsFRA = 
	{
		string.Empty,
		"lire",
		"ramasser",
		"ouvrir",
		"allumer",
		"porte ouverte",
		"entrer",
		"sortir",
		"s'habiller",
		"save Espen",
		"acceptez"
	};

	static string[] descriptionsDEU=
	{
		string.Empty,
		"lesen",
		"abholen",
		"öffnen",
		"benutzen",
		"offene tür",
		"rein gehen",
		"geh nach draussen",
		"zieh dich an",
		"Espen retten",
		"akzeptieren",
	};

	static string[] descriptionsESP = 
	{
		string.Empty,
		"leer",
		"recoger",
		"abierto",
		"utilizar",
		"abierto", 
		"ve adentro",
		"salir al exterior",
		"vestirse", 
		"salvar Espen", 
		"aceptar"
	};

	static string[] descriptionsITA = 
	{
		string.Empty,
		"leggi",
		"raccogliere",
		"aprire",
		"uso",
		"aprire", 
		"entrare",
		"vai fuori",
		"vestirsi", 
		"salvare Espen", 
		"accettare"
	};
	
	#region METHODS

	public static string GetDescription( DescriptionTypes dType )
	{
		switch (GameSettings.Instance.SubtitleLanguage)
		{
		case GameSettings.subtitleType.ENG:
			return descriptionsENG[(int)dType];
		case GameSettings.subtitleType.NOR:
			return descriptionsNOR[(int)dType];
		case GameSettings.subtitleType.RUS:
			return descriptionsRUS[(int)dType];
		case GameSettings.subtitleType.FRA:
			return descriptionsFRA[(int)dType];
		case GameSettings.subtitleType.DEU:
			return descriptionsDEU[ (int) dType];
		case GameSettings.subtitleType.ESP:
			return descriptionsESP[(int)dType];
		case GameSettings.subtitleType.ITA:
			return descriptionsITA[(int)dType];
		}

		return string.Empty;
	}

	#endregion //METHODS
}
