using System.ComponentModel;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xpo;

/// <summary>
/// Represents the global and local language and regional format settings for XPO.
/// </summary>
public class XpoAppLocalization
{
	private readonly List<ElrivioLanguage> _supportedLanguages = new(2);
	private bool _isDeveloperLanguageChanging;
	private static bool isSetAtLeastOnce;

	/// <summary>
	/// Gets language codes supported by application localization.
	/// </summary>
	public IReadOnlyList<ElrivioLanguage> SupportedLanguages { get; }

	/// <summary>
	/// Gets or sets global currency symbol.
	/// </summary>
	public string? CurrencySymbol { get; set; }

	/// <summary>
	/// Gets the application global language.
	/// </summary>
	/// VELTETOR application uses a headquarters region for all XPObjects saved via the ISaveInHQAttribute.
	/// This variable informs all VELTETOR apps in which how to format their displayed ISaveInHQAttribute values.
	public ElrivioLanguage GlobalLanguage { get; private set; } = ElrivioLanguage.English;

	/// <summary>
	/// Gets the application global regional format. 
	/// </summary>
	/// VELTETOR applications, by default are HQ locales. This variable informs all VELTETOR apps in which format
	/// their ISaveInHQAttribute values are displayed in.
	public ElrivioRegionalFormat GlobalRegionalFormat { get; private set; } = ElrivioRegionalFormat.CZ;

	/// <summary>
	/// Gets the ISO 639-1 two-letter lowercase culture code associated with the current UI culture.
	/// </summary>
	public string LocalLanguageCode => this.LocalLanguageCulture.TwoLetterISOLanguageName;

	/// <summary>
	/// Gets the local language code. 
	/// </summary>
	/// User's preferred language.
	public ElrivioLanguage LocalLanguage { get; private set; } = ElrivioLanguage.English;

	/// <summary>
	/// Gets the local regional format.  
	/// </summary>
	/// User's preferred regional format.
	public ElrivioRegionalFormat LocalRegionalFormat { get; private set; } = ElrivioRegionalFormat.CZ;

	/// <summary>
	/// Gets the <see cref="System.Globalization.CultureInfo"/> for the global language code.
	/// </summary>
	public System.Globalization.CultureInfo GlobalLanguageCulture { get; private set; }

	/// <summary>
	/// Gets the <see cref="System.Globalization.CultureInfo"/> for the global regional format.
	/// </summary>
	public System.Globalization.CultureInfo GlobalRegionalFormatCulture { get; private set; }

	/// <summary>
	/// Gets the <see cref="System.Globalization.CultureInfo"/> for the local language code.
	/// </summary>
	public System.Globalization.CultureInfo LocalLanguageCulture { get; private set; }

	/// <summary>
	/// Gets the <see cref="System.Globalization.CultureInfo"/> for the local regional format.
	/// </summary>
	public System.Globalization.CultureInfo LocalRegionalFormatCulture { get; private set; }

	/// <summary>
	/// Initializes a new instance of the <see cref="XpoAppLocalization"/> class with regional and language defaults.
	/// </summary>
	public XpoAppLocalization()
	{
		// The exposed list is the same instance as the backing list, so later adds and
		// replacements show through without reassigning it.
		this.SupportedLanguages = this._supportedLanguages;
		this.GlobalLanguageCulture = this.GlobalLanguage.ToCulture();
		this.GlobalRegionalFormatCulture = this.GlobalRegionalFormat.ToCulture();

		this.LocalLanguageCulture = this.LocalLanguage.ToCulture();
		this.LocalRegionalFormatCulture = this.LocalRegionalFormat.ToCulture();
	}

	/// <summary>
	/// Adds the provided language values to the list of supported languages.
	/// </summary>
	public void AddSupportedLanguages(params ElrivioLanguage[] supportedLanguages)
	{
		this.AddSupportedLanguagesCore(supportedLanguages, false);
	}

	/// <summary>
	/// Adds the provided language values to the list of supported languages.
	/// </summary>
	public void AddSupportedLanguages(IEnumerable<ElrivioLanguage> supportedLanguages)
	{
		this.AddSupportedLanguagesCore(supportedLanguages, false);
	}

	/// <summary>
	/// Clears the existing supported languages and adds the provided languages as new values to the list.
	/// </summary>
	public void ReplaceSupportedLanguages(params ElrivioLanguage[] supportedLanguages)
	{
		this.AddSupportedLanguagesCore(supportedLanguages, true);
	}

	/// <summary>
	/// Clears the existing supported languages and adds the provided languages as new values to the list.
	/// </summary>
	public void ReplaceSupportedLanguages(IEnumerable<ElrivioLanguage> supportedLanguages)
	{
		this.AddSupportedLanguagesCore(supportedLanguages, true);
	}

	/// <summary>
	/// Sets the UI language to the developer language.
	/// </summary>
	internal void SetDeveloperLanguage()
	{
		try
		{
			// The flag must be set before SetValues runs and reset in finally, otherwise a throw
			// would leave the supported-language check switched off for every later call.
			_isDeveloperLanguageChanging = true;
			// Only the local language and local regional format are passed, so the global settings
			// and the currency symbol stay as they are.
			this.SetValues(
				language: ElrivioLanguage.English,
				regionalFormat: this.GlobalRegionalFormat);

		}
		finally
		{
			_isDeveloperLanguageChanging = false;
		}
	}

	/// <summary>
	/// Sets the language, locale format, and currency symbol formats based on provided values.
	/// </summary>
	/// If provided values are null, current values are used instead, causing no value change.
	/// Recommended only for BL apps, which have limited and known users.
	/// <exception cref="ArgumentException">Thrown if a provided language is not in the list of supported languages
	/// and the value is not changing via <see cref="SetDeveloperLanguage"/> function.
	/// </exception>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void SetValues(
		ElrivioLanguage? globalLanguage = null,
		ElrivioRegionalFormat? globalRegionalFormat = null,
		ElrivioLanguage? language = null,
		ElrivioRegionalFormat? regionalFormat = null,
		string? currencySymbol = null)
	{
		// Only the developer-language path may set a language that is not in the supported list;
		// everywhere else both language arguments are checked before any value changes, so a
		// rejected call leaves the state untouched.
		if (!_isDeveloperLanguageChanging)
		{
			if (globalLanguage is not null && !_supportedLanguages.Contains(globalLanguage.Value))
				throw new ArgumentException($"Language '{globalLanguage.Value}' is not in the SupportedLanguages list! Localization should "
					+ "be intiialized in the LibraryStartup class in the Persistent dll.", nameof(globalLanguage));
			if (language is not null && !_supportedLanguages.Contains(language.Value))
				throw new ArgumentException($"Language '{language.Value}' is not in the SupportedLanguages list! Localization should "
					+ "be intiialized in the LibraryStartup class in the Persistent dll.", nameof(language));
		}
		var oldCurrency = this.CurrencySymbol;
		// Null keeps the current symbol; an empty or whitespace string clears it to null, so
		// callers can reset the override without touching other settings.
		this.CurrencySymbol = currencySymbol is null ? this.CurrencySymbol : String.IsNullOrWhiteSpace(currencySymbol) ? null : currencySymbol;
		bool isCurrencyChanged = oldCurrency != this.CurrencySymbol;
		bool isGlobalLanguageChanged= false, isLocalLanguageChanged = false, isGlobalRegionChanged = false, isLocalRegionChanged = false;

		if (globalLanguage is not null && this.GlobalLanguage != globalLanguage)
		{
			isGlobalLanguageChanged = true;
			this.GlobalLanguage = globalLanguage.Value;
		}

		if (language is not null && this.LocalLanguage != language)
		{
			isLocalLanguageChanged = true;
			this.LocalLanguage = language.Value;
		}

		if (globalRegionalFormat is not null && this.GlobalRegionalFormat != globalRegionalFormat)
		{
			isGlobalRegionChanged = true;
			this.GlobalRegionalFormat = globalRegionalFormat.Value;
		}

		if (regionalFormat is not null && this.LocalRegionalFormat != regionalFormat)
		{
			isLocalRegionChanged = true;
			this.LocalRegionalFormat = regionalFormat.Value;
		}
		// Cultures are rebuilt only after all properties are assigned, because the currency
		// override reads the final CurrencySymbol and the final languages.
		this.ReloadChangedCultures(isGlobalLanguageChanged, isLocalLanguageChanged, isGlobalRegionChanged, isLocalRegionChanged, isCurrencyChanged);
	}

	private void ReloadChangedCultures(bool isGlobalLanguageChanged, bool isLocalLanguageChanged, bool isGlobalRegionChanged, bool isLocalRegionChanged, bool isCurrencyChanged)
	{
		// A currency change rebuilds both language cultures even when the languages stay the same,
		// so that a cleared symbol falls back to the culture's own symbol.
		if (isGlobalLanguageChanged || isCurrencyChanged)
		{
			this.GlobalLanguageCulture = this.GlobalLanguage.ToCulture();
			if (!String.IsNullOrWhiteSpace(this.CurrencySymbol) && this.GlobalLanguageCulture.NumberFormat.CurrencySymbol != this.CurrencySymbol)
			{
				// The culture from ToCulture is cloned with its NumberFormat before the symbol is
				// changed, so the override stays on this copy. For example, with symbol "EUR" and
				// English, only the clone formats 5 as "EUR5.00".
				var newCulture = this.GlobalLanguageCulture.Clone() as System.Globalization.CultureInfo;
				var newNumberFormat = newCulture.NumberFormat.Clone() as System.Globalization.NumberFormatInfo;

				newNumberFormat.CurrencySymbol = this.CurrencySymbol;
				newCulture.NumberFormat = newNumberFormat;

				this.GlobalLanguageCulture = newCulture;
			}
		}

		if (isLocalLanguageChanged || isCurrencyChanged)
		{
			// Same rule as for the global culture: rebuild from the language first, then apply any
			// currency override on a clone.
			this.LocalLanguageCulture = this.LocalLanguage.ToCulture();
			if (!String.IsNullOrWhiteSpace(this.CurrencySymbol) && this.LocalLanguageCulture.NumberFormat.CurrencySymbol != this.CurrencySymbol)
			{
				var newCulture = this.LocalLanguageCulture.Clone() as System.Globalization.CultureInfo;
				var newNumberFormat = newCulture.NumberFormat.Clone() as System.Globalization.NumberFormatInfo;

				newNumberFormat.CurrencySymbol = this.CurrencySymbol;
				newCulture.NumberFormat = newNumberFormat;

				this.LocalLanguageCulture = newCulture;
			}
		}

		// Regional format cultures never carry the currency override; only the language cultures
		// do.
		if (isGlobalRegionChanged)
			this.GlobalRegionalFormatCulture = this.GlobalRegionalFormat.ToCulture();

		if (isLocalRegionChanged)
			this.LocalRegionalFormatCulture = this.LocalRegionalFormat.ToCulture();
	}

	private void AddSupportedLanguagesCore(IEnumerable<ElrivioLanguage>? languages, bool replace)
	{
		if (replace)
			_supportedLanguages.Clear();

		// A null sequence adds nothing; with replace it still clears the list, which leaves every
		// language rejected by SetValues.
		if (languages is not null)
		{
			// Duplicates within one call are removed, but a language already in the list can still
			// be added again by a later AddSupportedLanguages call.
			foreach (var language in languages.Distinct())
				_supportedLanguages.Add(language);
		}
	}
}
