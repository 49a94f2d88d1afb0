using System;
using System.Globalization;
using System.IO;

namespace SELTARIX.Locale
{
	/// <summary>
	/// Run-time translation through LocaleManager.Global; a text without translation stays as written.
	/// </summary>
	public static class Texts
	{
		public static string _(string text)
		{
			return _(null, text);
		}

		public static string _(string id, string text)
		{
			return LocaleManager.Global?.Translate(id, text) ?? text;
		}

		public static string Format(string format, params object[] args)
		{
			return string.Format(_(format), args);
		}

		public static string FormatContext(string id, string format, params object[] args)
		{
			return string.Format(_(id, format), args);
		}

		[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
		public class DescriptionAttribute : System.ComponentModel.DescriptionAttribute
		{
			public DescriptionAttribute(string description) : base(description) { }

			public TextQuantifier Quantifier { get; set; } = TextQuantifier.None;

			public override string Description => _(DescriptionValue);
		}
	}

	public abstract class LocaleManager
	{
		public static LocaleManager Global { get; set; }

		/// <summary>
		/// The translation of a text (by id if given, else by original), null if there is none.
		/// </summary>
		public abstract string Translate(string id, string original);
	}

	/// <summary>
	/// Answers from the language pack of the culture among the LangPack XML files in langPath.
	/// </summary>
	public class LangpackLocaleManager : LocaleManager
	{
		protected LangPacks langPacks = new LangPacks();
		protected LangPack langPack;

		public LangpackLocaleManager(CultureInfo culture, string langPath)
		{
			if (Directory.Exists(langPath))
				foreach (var file in Directory.GetFiles(langPath, "*.xml"))
					langPacks.Add(new LangPack(file));
			langPack = langPacks.FindCulture(culture.Name);
		}

		public override string Translate(string id, string original)
		{
			if (langPack == null) return null;
			var text = (id != null ? langPack.FindText(id) : null) ?? langPack.FindOriginalWithoutId(original);
			return string.IsNullOrEmpty(text?.Translation) ? null : text.Translation;
		}
	}
}
