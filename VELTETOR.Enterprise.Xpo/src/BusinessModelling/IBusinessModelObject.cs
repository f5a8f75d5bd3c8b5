using System;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.Tags;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// The standard members of a business model object: identification, naming, audit stamps and
    /// authors, owner, flags, tags, soft deletion, picture, comments, documents and ordering.
    /// </summary>
    public interface IBusinessModelObject
    {
        int Id { get; }
        Guid Guid { get; }
        string IdOriginal { get; set; }
        string Name { get; }
        string ShortName { get; }
        string Code { get; }
        string Description { get; }
        DateTime DateInsert { get; }
        DateTime DateUpdate { get; }

        /// <summary>
        /// User who created the object, with the name and id kept beside the reference.
        /// </summary>
        IElrivioPermissionPolicyUser ObjectAuthor { get; }
        string ObjectAuthorName { get; }
        int? ObjectAuthorId { get; }

        /// <summary>
        /// User who owns the object, with the name and id kept beside the reference.
        /// </summary>
        IElrivioPermissionPolicyUser ObjectOwner { get; }
        string ObjectOwnerName { get; }
        int? ObjectOwnerId { get; }

        string ObjectLastUpdateAuthorName { get; }
        int? ObjectLastUpdateAuthorId { get; }

        bool IsSystemObject { get; }
        bool IsEnabled { get; set; }

        /// <summary>
        /// The tags stored in <see cref="Tags"/>, as a collection.
        /// </summary>
        TagCollection TagCollection { get; }
        string Tags { get; }

        /// <summary>
        /// Null means the object is not deleted.
        /// </summary>
        DateTime? DateSafelyDeleted { get; }
        byte[] Picture { get; }
        bool HasComments { get; }
        bool HasDocuments { get; }
        int OrderIndex { get; set; }
    }
}
