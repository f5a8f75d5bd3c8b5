/*
 * Models one directory entry as a non-persistent object for listing and import.
 * InitializeBySearchResultEntry copies the attributes of an LDAP search result into the
 * properties, using the first value of each attribute. It also parses userAccountControl, so
 * IsEnabled can report whether the account is disabled. The static helpers each read one attribute
 * and return null when it is absent. The raw search entry is kept in SearchResultEntry.
 */
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Persistent.Impl.AccountManagement.LDAP;
using VELTETOR.Enterprise.Xpo;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.DirectoryServices.Protocols;
using System.IO;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents
{
    /// <summary>
    /// Represents a LDAP user.
    /// Must be not persistent.
    /// </summary>
    [DomainComponent]
    [ModelDefault("AllowNew", ModelDefaultValue.False)]
    [TypeId("270f6682-b274-418d-87a8-6d00de229d49")]
    public class LDAPUser : BaseNonPersistentClass
    {
        /// <summary>
        /// Set by the first InitializeBySearchResultEntry call and reused by later calls.
        /// </summary>
        public SearchResultEntry? SearchResultEntry { get; set; }

        /// <summary>
        /// Filled from the binary objectguid attribute; null when the entry lacks it.
        /// </summary>
        public Guid? ActiveDirectoryObjectGuid { get; set; }

        #region Picture

        /// <summary>
        /// The thumbnail bytes are shown with a picture editor in both list and detail views.
        /// </summary>
        [ImageEditor(ListViewImageEditorMode = ImageEditorMode.PictureEdit,
        DetailViewImageEditorMode = ImageEditorMode.PictureEdit)]
        [Size(SizeAttribute.Unlimited)]
        [VisibleInListView(true)]
        [Delayed(true)]
        public byte[]? Picture
        {
            get
            {
                return picture;
            }
            set
            {
                SetPropertyValue(nameof(Picture), ref picture, value);
            }
        }

        private byte[]? picture;

        #endregion

        /// <summary>
        /// Declared non-nullable, but set to null when the entry has no distinguishedName.
        /// </summary>
        public string DistinguishedName { get; set; }

        public string? Email { get; set; }

        public string? DisplayName { get; set; }

        public string? UserName { get; set; }

        public string? PhoneNumber { get; set; }

        public string? EmployeeId { get; set; }

        public string? StreetAddress { get; set; }

        public string? City { get; set; }

        public string? LastName { get; set; }

        public string? FirstName { get; set; }

        public string? PostOfficeBox { get; set; }

        public string? State { get; set; }

        public string? PostalCode { get; set; }

        public string? CountryName { get; set; }

        /// <summary>
        /// Holds only the first memberOf value, so a user in several groups shows a single group
        /// here.
        /// </summary>
        public string? MemberOf { get; set; }

        public string? Title { get; set; }

        public string? Department { get; set; }

        public string? Company { get; set; }

        public string? Division { get; set; }

        public string? RoomNumber { get; set; }

        public string? UserPrincipalName { get; set; }

        /// <summary>
        /// Indicates the result from UseraccountControl AD Attribute
        /// Whether the user account is disabled
        /// </summary>
        [Browsable(false)]
        public LDAPUserAccountControl? AccountControl { get; set; }

        public LDAPUser(Session session) : base(session)
        {

        }

        /// <summary>
        /// Only the first entry passed in is kept. Example: calling with entry A and then entry B
        /// leaves every property mapped from A.
        /// </summary>
        public void InitializeBySearchResultEntry(SearchResultEntry searchResultEntry)
        {
            if (SearchResultEntry == null)
            {
                SearchResultEntry = searchResultEntry;
            }

            MapResultToPerson(SearchResultEntry, this);
        }

        /// <summary>
        /// Every property is overwritten, so an attribute missing from the entry sets its property
        /// to null. AccountControl is the exception: it keeps its old value when the attribute is
        /// absent or can't be parsed. The method returns the same user it receives.
        /// </summary>
        private LDAPUser MapResultToPerson(SearchResultEntry result, LDAPUser user)
        {

            user.Picture = GetPicturePropertyFromResult(result);

            user.ActiveDirectoryObjectGuid = GetGuidPropertyFromResult(result, "objectguid");

            user.DistinguishedName = GetStringPropertyFromResult(result, "distinguishedName");

            user.Email = GetStringPropertyFromResult(result, "mail");

            user.UserName = GetStringPropertyFromResult(result, "sAMAccountName");

            user.UserPrincipalName = GetStringPropertyFromResult(result, "userPrincipalName");

            user.DisplayName = GetStringPropertyFromResult(result, "displayname");

            user.FirstName = GetStringPropertyFromResult(result, "givenName");

            user.LastName = GetStringPropertyFromResult(result, "sn");

            user.StreetAddress = GetStringPropertyFromResult(result, "streetAddress");

            user.PostOfficeBox = GetStringPropertyFromResult(result, "postOfficeBox");

            user.City = GetStringPropertyFromResult(result, "l");

            user.State = GetStringPropertyFromResult(result, "st");

            user.PostalCode = GetStringPropertyFromResult(result, "postalCode");

            user.CountryName = GetStringPropertyFromResult(result, "c");

            user.MemberOf = GetStringPropertyFromResult(result, "memberOf");

            user.PhoneNumber = GetStringPropertyFromResult(result, "telephoneNumber");

            user.Title = GetStringPropertyFromResult(result, "title");

            user.Department = GetStringPropertyFromResult(result, "department");

            user.Company = GetStringPropertyFromResult(result, "company");

            user.Division = GetStringPropertyFromResult(result, "division");

            user.RoomNumber = GetStringPropertyFromResult(result, "roomNumber");

            user.EmployeeId = GetStringPropertyFromResult(result, "employeeID");

            if (result.Attributes.Contains("userAccountControl"))
            {
                // Takes the first value as text. Enum.TryParse accepts numeric strings, including
                // flag combinations that have no named member.
                string? accControlStr = result.Attributes["userAccountControl"][0]?.ToString();

                if (Enum.TryParse<LDAPUserAccountControl>(accControlStr, out LDAPUserAccountControl resultAccountControl))
                {
                    user.AccountControl = resultAccountControl;
                }

            }

            return user;
        }

        /// <summary>
        /// A null AccountControl, meaning the attribute was absent or unparsable, counts as
        /// enabled. Otherwise the ACCOUNTDISABLE flag alone decides.
        /// </summary>
        public bool IsEnabled()
        {
            if (AccountControl != null)
            {
                return !((LDAPUserAccountControl)AccountControl).HasFlag(LDAPUserAccountControl.ACCOUNTDISABLE);
            }

            return true;
        }

        #region Static helper methods

        private static Guid? GetGuidPropertyFromResult(SearchResultEntry result, string key)
        {
            if (result.Attributes.Contains(key))
            {
                // The first value must be a 16-byte array, or the Guid(byte[]) constructor throws.
                return new Guid((byte[])result.Attributes[key][0]);
            }

            return null;
        }

        private static string? GetStringPropertyFromResult(SearchResultEntry result, string key)
        {

            if (result.Attributes.Contains(key))
            {
                // Casts the first value to string, so the attribute must have been returned as
                // text rather than bytes.
                return (string?)result.Attributes[key][0];
            }

            return null;
        }

        private static byte[]? GetPicturePropertyFromResult(SearchResultEntry result)
        {
            byte[]? data;

            if (result.Attributes.Contains("thumbnailPhoto"))
            {
                // ToArray copies the stream contents, so the result is a new array rather than the
                // attribute's own buffer.
                using (MemoryStream ms = new MemoryStream((result.Attributes["thumbnailPhoto"][0] as byte[])!))
                {
                    data = ms.ToArray();
                }
            }
            else
            {
                return null;
            }

            return data;
        }
        #endregion

    }
}
