/*
 * Saves tags as ordinary Tag objects in the unit of work. Begin loads the keys of the existing
 * tags, AddTag creates a Tag only for a key not yet seen, and Execute commits.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.Tags;

internal sealed class TagPersistenceInMemory : TagPersistence
{
    private HashSet<string> ExistingTags { get; } = new();

    public override void Begin(IElrivioUnitOfWork uow)
    {
        ExistingTags.Clear();

        foreach (Tag tag in uow.Query<Tag>())
        {
            string group = tag.Group ?? "";
            // The key joins group and name with an underscore, and a null group counts as empty,
            // so group "a_b" with name "c" gives the same key as group "a" with name "b_c".
            ExistingTags.Add(group + "_" + tag.Name);
        }
    }

    public override void AddTag(IElrivioUnitOfWork uow, string tag, string group)
    {
        // HashSet.Add returns true only for a new key, so exists is true when the tag is not yet
        // known and a Tag must be created.
        bool exists = ExistingTags.Add(group + "_" + tag);
        if (exists)
        {
            new Tag(uow.Session) { Name = tag, Group = group };
        }
    }

    public override void End(IElrivioUnitOfWork uow)
    {
    }

    public override void Execute(IElrivioUnitOfWork uow)
    {
        ITagService tagService = uow.TagService;
        try
        {
            // The tag service is detached during the commit and is restored in finally, even when
            // the commit throws.
            uow.TagService = null;
            uow.CommitChanges();
        }
        finally
        {
            uow.TagService = tagService;
        }
    }
}
