using System;

namespace VELTETOR.Enterprise.WebAPI.Security.Abstractions
{
    /// <summary>
    /// A token as exposed by the token repository; Value is the token text.
    /// </summary>
    public interface IWebApiToken
    {
        public int Id { get; }
        public int OwnerId { get; }
        public string Value { get; }
        /// <summary>
        /// For example: an e-mail address or similiar,
        /// usefull for revocation or logging etc.
        /// </summary>
        public string Issuer { get; }
        /// <summary>
        /// It can be companyXYZ or a json nested in serialized string, for abitrary usefull data.
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// For revocation, so you don't have to go through all your tokens.
        /// </summary>
        public DateTime DateOfLastUse { get; }
    }
    /// <summary>
    /// Settable implementation used to build token instances.
    /// </summary>
    public class WebApiToken : IWebApiToken
    {
        public int Id { get; set; }
        public int OwnerId { get; set; }
        public string Value { get; set; }
        public string Issuer { get; set; }
        public string Name { get; set; }
        public DateTime DateOfLastUse { get; set; }
    }
}
