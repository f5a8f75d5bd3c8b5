/*
 * Builds a person's initials from the first letters of the first and last name, in that order.
 * They are either dotted ("J.N.") or simple ("JN"), and the Update methods write them back to the
 * person only when AreInitialsSynchronized is set.
 */
using System.Text;
using VELTETOR.Enterprise.BusinessModelling.Organization;

namespace VELTETOR.Enterprise;

public static class PersonWithInitialsExtension
{
    public const char INITIALS_SEPARATOR = '.';

    public static void UpdateSimpleInitials(this IPersonWithInitials person)
    {
        if (person.AreInitialsSynchronized)
        {
            person.SimpleInitials = person.ComposeSimpleInitials();
        }
    }

    public static void UpdateInitials(this IPersonWithInitials person)
    {
        if (person.AreInitialsSynchronized)
        {
            person.Initials = person.ComposeInitials();
        }
    }

    public static string ComposeSimpleInitials(this IPersonWithInitials person)
    {
        return person.ComposeInitials(true);
    }

    public static string ComposeInitials(this IPersonWithInitials person)
    {
        return person.ComposeInitials(false);
    }

    public static string ComposeInitials(this IPersonWithInitials person, bool composeSimpleInitials)
    {
        // Names are trimmed before the first character is taken, so leading spaces never become
        // initials. A missing or blank name contributes nothing, and letters keep their original
        // case.
        string firstName = (person.FirstName != null ? person.FirstName.Trim() : string.Empty);
        string lastName = (person.LastName != null ? person.LastName.Trim() : string.Empty);

        StringBuilder initials = new StringBuilder();
        if (firstName.Length > 0)
        {
            initials.Append(firstName.AsSpan(0, 1));
            if (!composeSimpleInitials)
            {
                initials.Append(INITIALS_SEPARATOR);
            }
        }

        if (lastName.Length > 0)
        {
            initials.Append(lastName.AsSpan(0, 1));
            if (!composeSimpleInitials)
            {
                initials.Append(INITIALS_SEPARATOR);
            }
        }

        return initials.ToString();
    }
}
