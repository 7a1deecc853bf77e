// Stand-in for the Mgl i18n library (Mgl.I18n): string tables per locale, read from
// Resources/Locales/<locale>.json (a flat JSON object key -> text) with LitJson.
using LitJson;
using UnityEngine;

namespace Mgl
{
	public class I18n
	{
		static readonly string[] locales = { "en-US", "zh-TW", "zh-CN" };
		static I18n instance;
		static string currentLocale = "en-US";
		static JsonData config;

		public static I18n Instance => instance ?? (instance = new I18n());

		public static string[] GetLocaleArray() => locales;

		public static void SetLocale(string locale = null)
		{
			currentLocale = locale ?? locales[0];
			config = null;
		}

		public string __(string key, params object[] args)
		{
			if (config == null)
			{
				TextAsset asset = Resources.Load<TextAsset>("Locales/" + currentLocale);
				config = asset != null ? JsonMapper.ToObject(asset.text) : new JsonData();
			}
			string text = key;
			if (key != null && config.IsObject && config.ContainsKey(key))
				text = (string)config[key];
			return (args != null && args.Length > 0) ? string.Format(text, args) : text;
		}
	}
}
