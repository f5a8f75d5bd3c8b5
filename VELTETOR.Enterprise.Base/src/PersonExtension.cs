/*
 * Handles person names across the supported title localizations (cs, en, sk). It looks up a
 * localization's title sets and composes full and short display names from an IPerson. It also
 * parses a free-form name string into title before name, first, middle and last name, and title
 * after name. Parsing pools the titles of every localization and strips leading titles, then
 * trailing ones, matching them without diacritics, case or trailing dots. What remains is split
 * with the surname first.
 */
using System.Text;
using VELTETOR.Enterprise.BusinessModelling.Organization;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise;

public static class PersonExtension
{
    /// <summary>
    /// Keys are lower-case, so every lookup lowers the code with ToLowerInvariant. The "en" entry
    /// also serves as the fallback in GetPersonTitles.
    /// </summary>
    static Dictionary<string, IPersonSupportedTitle> SupportedLocalizations = new Dictionary<string, IPersonSupportedTitle>() { { "cs", new PersonSupportedTitleCs() }, { "en", new PersonSupportedTitleEn() }, { "sk", new PersonSupportedTitleSk() } };

    public static bool IsLocalizationPersonTitleSupported(string localizationCode)
    {
        return localizationCode != null && SupportedLocalizations.ContainsKey(localizationCode.ToLowerInvariant());
    }

    public static IPersonSupportedTitle GetPersonTitles(string localizationCode, LocalizationMode localizationNotExistsMode = LocalizationMode.ThrowException)
    {
        ElrivioArgumentException.ThrowIfNull(localizationCode, nameof(localizationCode));

        if (SupportedLocalizations.TryGetValue(localizationCode.ToLowerInvariant(), out IPersonSupportedTitle result))
        {
            return result;
        }

        // For an unknown code, ThrowException throws and ReturnDefaultValues yields the English
        // titles. Any other mode value also throws.
        switch (localizationNotExistsMode)
        {
            case LocalizationMode.ThrowException:
                throw new NotSupportedException($"Localization person titles by {localizationCode} were not found!");
            case LocalizationMode.ReturnDefaultValues:
                return SupportedLocalizations["en"];
            default:
                throw new NotSupportedException($"Value '{localizationNotExistsMode.ToString()}' of the {nameof(LocalizationMode)} enum is not supported!");
        }
    }

    /// <summary>
    /// Collects titles from every localization into one set, so a title shared by several languages
    /// appears once.
    /// </summary>
    static HashSet<string> GetAllTitlesBeforeName()
    {
        HashSet<string> allTitlesBeforeName = new HashSet<string>();
        foreach (IPersonSupportedTitle personSupportedTitle in SupportedLocalizations.Values)
        {
            foreach (string titleBeforeName in personSupportedTitle.SupportedTitlesBeforeName)
            {
                allTitlesBeforeName.Add(titleBeforeName);
            }
        }
        return allTitlesBeforeName;
    }

    static HashSet<string> GetAllTitlesAfterName()
    {
        HashSet<string> allTitlesAfterName = new HashSet<string>();
        foreach (IPersonSupportedTitle personSupportedTitle in SupportedLocalizations.Values)
        {
            foreach (string titleAfterName in personSupportedTitle.SupportedTitlesAfterName)
            {
                allTitlesAfterName.Add(titleAfterName);
            }
        }
        return allTitlesAfterName;
    }

    public static string ComposeFullName(this IPerson person)
    {
        // Gives "LastName FirstName" with the surname first. Blank parts are skipped, and when
        // only the first name exists, Trim removes the leading space.
        StringBuilder fullName = new StringBuilder(string.IsNullOrWhiteSpace(person.LastName) ? string.Empty : person.LastName);

        if (!string.IsNullOrWhiteSpace(person.FirstName))
        {
            fullName.Append(" " + person.FirstName);
        }

        return fullName.ToString().Trim();
    }

    public static string ComposeShortName(this IPerson person, int maxShortNameSize)
    {
        string firstName = person.FirstName?.Trim() ?? string.Empty;
        string shortName = string.Empty;

        if (!string.IsNullOrWhiteSpace(person.LastName))
        {
            shortName = person.LastName;
        }

        if (firstName.Length > 0)
        {
            // Last name "Novak" with first name " jan " becomes "Novak J." (8 characters). With
            // maxShortNameSize 7, the initials form from ComposeInitials(false) replaces it.
            shortName += " " + firstName.Substring(0, 1).ToUpperInvariant() + '.';
        }

        if (shortName.Length > maxShortNameSize)
        {
            shortName = person.ComposeInitials(false);
        }

        return shortName;
    }

    public static void UpdatePersonPartsByName(this IPersonFullNameBuilder personFullNameBuilder, string? name)
    {
        string? connector = null;

        // All parts are cleared first, so a blank name leaves the builder empty and no value from
        // an earlier call survives.
        personFullNameBuilder.TitleBeforeName = null;
        personFullNameBuilder.FirstName = null;
        personFullNameBuilder.MiddleName = null;
        personFullNameBuilder.LastName = null;
        personFullNameBuilder.TitleAfterName = null;

        if (string.IsNullOrWhiteSpace(name))
        {
            return;
        }

        HashSet<string> allTitlesBeforeName = GetAllTitlesBeforeName();
        HashSet<string> allTitlesAfterName = GetAllTitlesAfterName();

        // Commas count as spaces, so "Novak, Jan" and "Novak Jan" split the same way.
        List<string> parts = name.Replace(",", " ")
            .Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();

        string[] allTitlesBeforeNameNormalized = allTitlesBeforeName
            .Select((i) => { return StringUtils.StripDiacritics(i).TrimEnd('.').ToLowerInvariant(); }).ToArray();

        connector = null;
        // Tokens are compared in normalized form: no diacritics, no trailing dot, lower case. The
        // title stored is the catalogue spelling found by FirstOrDefault, not the token as typed.
        while (parts.Count > 0 && allTitlesBeforeNameNormalized.Contains(StringUtils.StripDiacritics(parts[0]).Trim().TrimEnd('.').ToLowerInvariant()))
        {
            string titleBeforeName = allTitlesBeforeName.FirstOrDefault((i) => { return StringUtils.StripDiacritics(i).TrimEnd('.').Equals(StringUtils.StripDiacritics(parts[0]).Trim().TrimEnd('.'), StringComparison.InvariantCultureIgnoreCase); });

            // The connector is null for the first title, so titles are joined by single spaces
            // with no leading space.
            personFullNameBuilder.TitleBeforeName = personFullNameBuilder.TitleBeforeName + connector + titleBeforeName;
            parts.RemoveAt(0);


            if (string.IsNullOrWhiteSpace(connector))
            {
                connector = " ";
            }
        }

        string[] allTitlesAfterNameNormalized = allTitlesAfterName
            .Select((i) => { return StringUtils.StripDiacritics(i).TrimEnd('.').ToLowerInvariant(); }).ToArray();

        connector = null;
        while (parts.Count > 0 && allTitlesAfterNameNormalized.Contains(StringUtils.StripDiacritics(parts[parts.Count - 1]).Trim().TrimEnd('.').ToLowerInvariant()))
        {
            string titleAfterName = allTitlesAfterName.FirstOrDefault((i) => { return StringUtils.StripDiacritics(i).TrimEnd('.').Equals(StringUtils.StripDiacritics(parts[parts.Count - 1]).Trim().TrimEnd('.'), StringComparison.InvariantCultureIgnoreCase); });

            // Trailing titles are consumed from the end, so each one is prepended to keep their
            // left-to-right order.
            personFullNameBuilder.TitleAfterName = titleAfterName + connector + personFullNameBuilder.TitleAfterName;
            parts.RemoveAt(parts.Count - 1);

            if (string.IsNullOrWhiteSpace(connector))
            {
                connector = " ";
            }
        }

        // With three or more tokens, everything between the first and last token becomes
        // MiddleName. For example, "Novak Jan Karel" leaves [Novak, Karel], giving LastName Novak,
        // FirstName Karel and MiddleName Jan.
        if (parts.Count >= 3)
        {
            personFullNameBuilder.MiddleName = String.Join(" ", parts.Skip(1).Take(parts.Count - 2).ToArray());
            parts.RemoveRange(1, parts.Count - 2);
        }
        if (parts.Count >= 2)
        {
            personFullNameBuilder.LastName = parts[0];
            personFullNameBuilder.FirstName = parts[1];
        }
        else if (parts.Count == 1)
        {
            personFullNameBuilder.LastName = parts[0];
        }
    }
}
