using System;

namespace VELTETOR.Enterprise.Emailing
{
    /// <summary>
    /// Represents e-mail address with optional display name.
    /// </summary>
    public class MailAddress : IEquatable<MailAddress>
    {
        /// <summary>
        /// E-mail address. It is kept as given; MailKitConverter parses it when the message is
        /// converted for sending or saving.
        /// </summary>
        public string Address { get; }

        /// <summary>
        /// The displayed name; null keeps any name written in the address itself.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="address">Email address.</param>
        /// <param name="displayName">The displayed name.</param>
        public MailAddress(string address, string displayName = null)
        {
            Address = address;
            DisplayName = displayName;
        }

        /// <summary>
        /// Creates mail address. Unlike the constructor, a null or blank address gives null, so an
        /// optional sender can be assigned directly.
        /// </summary>
        /// <param name="address">Email address.</param>
        /// <param name="displayName">The displayed name.</param>
        /// <returns>New mail address or null.</returns>
        public static MailAddress Create(string address, string displayName = null)
        {
            if (String.IsNullOrWhiteSpace(address))
            {
                return null;
            }
            return new MailAddress(address, displayName);
        }

        /// <summary>
        /// Addresses are equal when their address parts match ignoring case, so the recipient sets
        /// of MailMessage hold each address once.
        /// </summary>
        public bool Equals(MailAddress other)
        {
            return other != null && String.Equals(Address, other.Address, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MailAddress);
        }

        public override int GetHashCode()
        {
            return Address == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Address);
        }

        /// <summary>
        /// Returns "DisplayName &lt;Address&gt;", or the address alone when there is no display name.
        /// </summary>
        public override string ToString()
        {
            return String.IsNullOrWhiteSpace(DisplayName) ? Address : $"{DisplayName} <{Address}>";
        }
    }
}
