/*
 * Keeps the supported language codes and their font names in one static table, and maps platform
 * locale codes onto those codes. HasLanguage and GetFontName read the table. CheckLanguage and
 * SetNextLanguage pick a code from the reported locale or from GetCurLanguage, then pass it to
 * SetCurLanguage, which first checks it against the table.
 */
using System.Collections.Generic;

public class MutiLanguage
{
	private static string sDefaultLanguage;
	/// <summary>
	/// The keys double as the set of valid language codes that HasLanguage checks.
	/// </summary>
	private static Dictionary<string, string> s_FontNameList;
	
	private MutiLanguage()	
	{
	}
	
	static MutiLanguage()
	{
		sDefaultLanguage = 	"TW";
		s_FontNameList = new Dictionary<string, string>()
		{
			{"ENG", "arial"}, 
			{"TW", 	"MSJH2"},
			{"CN", 	"DFGB5"}
		};
	}
	
	/// <summary>
	/// Both underscore and hyphen forms of the Chinese script tags are accepted. Any other code,
	/// including a regional one such as "en-US", matches no branch and does nothing.
	/// </summary>
	public static void CheckLanguage(string sLanguageCode)
	{
		if(sLanguageCode == "zh_Hant" || sLanguageCode == "zh-Hant")
		{
			SetCurLanguage("TW");
		}
		else if(sLanguageCode == "zh_Hans" || sLanguageCode == "zh-Hans")
		{
			SetCurLanguage("CN");
		}
		else if(sLanguageCode == "en")
		{
			SetCurLanguage("ENG");
		}
	}
	
	public static string GetCurLanguage()
	{
		return "TW";
	}
	
	public static bool HasLanguage(string language)
	{
		return s_FontNameList.ContainsKey(language);
	}

	public static void SetCurLanguage( string language)
	{
		if(!HasLanguage(language))
		{
			return;
		}
	}
	
	/// <summary>
	/// Rotates ENG → TW → CN → ENG. An unknown current code falls back to sDefaultLanguage. Since
	/// GetCurLanguage returns "TW", a call passes "CN".
	/// </summary>
	public static void SetNextLanguage()
	{
		string language = GetCurLanguage();
		switch(language)
		{
		case "ENG":
			SetCurLanguage("TW");
			break;
		case "TW":
			SetCurLanguage("CN");
			break;
		case "CN":
			SetCurLanguage("ENG");
			break;
		default:
			SetCurLanguage(sDefaultLanguage);
			break;
		} 
	}
	
	/// <summary>
	/// An unknown code yields string.Empty rather than throwing KeyNotFoundException.
	/// </summary>
	public static string GetFontName(string language)
	{
		if (!s_FontNameList.ContainsKey(language))
		{
			return string.Empty;
		}
		return s_FontNameList[language];
	}
	
	public static string GetCurFontName()
	{
		return GetFontName(GetCurLanguage());
	}
}
