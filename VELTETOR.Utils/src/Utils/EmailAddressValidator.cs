using System.Net.Mail;

namespace VELTETOR.Utils;

/// <summary>
/// Checks the form of an e-mail address (local part '@' domain with at least one dot).
/// </summary>
public static class EmailAddressValidator
{
    /// <param name="email">The address alone, without a display name.</param>
    /// <param name="allowInternational">Whether characters outside ASCII are allowed.</param>
    public static bool IsValid(string email, bool allowInternational)
    {
        if (string.IsNullOrWhiteSpace(email) || email.Trim() != email)
        {
            return false;
        }

        if (!allowInternational && email.Any(c => c > 127))
        {
            return false;
        }

        try
        {
            var address = new MailAddress(email);
            string domain = address.Host;
            return address.Address == email
                   && address.User.Length > 0
                   && domain.Contains('.')
                   && !domain.StartsWith('.')
                   && !domain.EndsWith('.');
        }
        catch (FormatException)
        {
            return false;
        }
    }
}
