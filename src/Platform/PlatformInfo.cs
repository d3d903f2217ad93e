/*
 * Answers platform questions for the application core from Unity's Application state: it can quit,
 * report the running platform family and give a language code for the system language.
 */
namespace Platform
{
	using UnityEngine;

	public class PlatformInfo : Core.IPlatformService
	{
		public void Quit()
		{
			Application.Quit();
		}

		public Components.PlatformType GetPlatformType()
		{
			// Editor and player targets of the same system map to one family, web players of
			// either system report Web, and any platform not listed gives Unknown.
			switch (Application.platform) {
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.WindowsEditor:
				return Components.PlatformType.Windows;
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.OSXDashboardPlayer:
				return Components.PlatformType.MacOS;
			case RuntimePlatform.LinuxPlayer:
				return Components.PlatformType.Linux;
			case RuntimePlatform.IPhonePlayer:
				return Components.PlatformType.IOS;
			case RuntimePlatform.Android:
				return Components.PlatformType.Android;
			case RuntimePlatform.OSXWebPlayer:
			case RuntimePlatform.WindowsWebPlayer:
				return Components.PlatformType.Web;
			}
			return Components.PlatformType.Unknown;
		}

		public string GetLanguageCode()
		{
			SystemLanguage systemLanguage = Application.systemLanguage;
			// Each listed language returns its own string table entry; any other system language
			// yields an empty string, so an empty result means there is no mapping.
			switch (systemLanguage) {
			case SystemLanguage.English:
				return db.StringTable.Get(47402);
			case SystemLanguage.German:
				return db.StringTable.Get(47410);
			case SystemLanguage.French:
				return db.StringTable.Get(47418);
			case SystemLanguage.Italian:
				return db.StringTable.Get(47426);
			case SystemLanguage.Russian:
				return db.StringTable.Get(47434);
			case SystemLanguage.Czech:
				return db.StringTable.Get(47442);
			case SystemLanguage.Polish:
				return db.StringTable.Get(47450);
			case SystemLanguage.Dutch:
				return db.StringTable.Get(47458);
			case SystemLanguage.Spanish:
				return db.StringTable.Get(47466);
			case SystemLanguage.Japanese:
				return db.StringTable.Get(47474);
			case SystemLanguage.Chinese:
				return db.StringTable.Get(47482);
			}
			return string.Empty;
		}
	}
}
