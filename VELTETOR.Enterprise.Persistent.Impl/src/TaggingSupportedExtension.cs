using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Xpo;
using System;

namespace VELTETOR.Enterprise;

/// <summary>
/// The tagging members that need this library's TagService; the tag collection members are in
/// VELTETOR.Enterprise.Xpo's TaggingSupportedExtension.
/// </summary>
public static class TaggingSupportedImplExtension
{
    /// <summary>
    /// Platí pro typy tagů, které se budou vytvářet automaticky
    /// </summary>
    public static bool CreateAtomatically(this TagCreationStrategy strategy) => strategy < TagCreationStrategy.Manual;

    /// <summary>
    /// Does nothing unless the tags changed and the unit of work is not nested, so registration
    /// happens only at the outer unit of work.
    /// </summary>
    public static void RegisterTagHandling<T>(this T tagOwner) where T : ElrivioBaseObject, ITaggingSupported
    {
        if ((tagOwner != null && tagOwner.Tags != null && tagOwner.Tags.IsChanged) && tagOwner.ElrivioUnitOfWork?.IsNested != true)
        {
            if (tagOwner.ElrivioUnitOfWork == null)
            {
                throw new ArgumentException("Session must implement 'IElrivioUnitOfWork' interface");
            }
            // The tag service is created once per unit of work and reused for later owners.
            if (tagOwner.ElrivioUnitOfWork.TagService == null)
            {
                tagOwner.ElrivioUnitOfWork.TagService = new TagService(((IElrivioDataAccessor)tagOwner.ElrivioSession).DatabaseProvider);
            }
            tagOwner.ElrivioUnitOfWork.TagService.RegisterTagOwner(tagOwner);
        }
    }
}
