/*
 * Collects tagged objects during a unit of work and, after the commit, writes any new tag names to
 * the Tag table and to the shared TagCache. Owners are registered with RegisterTagOwner and
 * processed by HandleTagsOnCommitted, which asks the static Behaviour whether to create tags and
 * under which group. It uses a TagPersistence chosen by database provider. SynchronizeTags
 * separately rebuilds the Tag table from the tags actually stored on objects. Behaviour is shared
 * by all instances, while the owner list belongs to one service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using Microsoft.Extensions.Logging;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.Tags;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;

using DevExpress.Xpo.DB;

namespace VELTETOR.Enterprise.BusinessModelling.Tags
{
	public class TagService : ITagService
	{
		/// <summary>
		/// Default behaviour: tags are always created automatically; the type-name group is used
		/// only when a strategy is AutoWithGroup, which this behaviour never returns.
		/// </summary>
		private sealed class DefaultTagBegaviour : ITagBehaviour
		{
			#region ITagBehaviour Members

			public TagCreationStrategy GetTagCreationStrategy(ITaggingSupported tagOwner)
			{
				return TagCreationStrategy.Auto;
			}

			public string GetTagGroup(ElrivioTypeInfo typeInfo)
			{
				return typeInfo.Name;
			}

			#endregion
		}

		public static ITagBehaviour Behaviour { get; private set; } = new DefaultTagBegaviour();
		private Dictionary<Guid, ITaggingSupported> TagOwners { get; } = new Dictionary<Guid, ITaggingSupported>(10);

		public DatabaseProviderType DatabaseProvider { get; }

		public TagService(DatabaseProviderType databaseProvider)
		{
			this.DatabaseProvider = databaseProvider;
		}
		/// <summary>
		/// Replaces the behaviour for every TagService instance at once; null is rejected.
		/// </summary>
		public static void ChangeBehaviour(ITagBehaviour behaviour)
		{
			ElrivioArgumentException.ThrowIfNull(behaviour, nameof(behaviour));
			Behaviour = behaviour;
		}
		public static void ResetBehaviour()
		{
			if (Behaviour is not DefaultTagBegaviour)
			{
				Behaviour = new DefaultTagBegaviour();
			}
		}
		#region ITagService Members

		public void Dispose()
		{
			this.TagOwners.Clear();
			GC.SuppressFinalize(this);
		}

		public void RegisterTagOwner<T>(T tagOwner) where T : ElrivioBaseObject, ITaggingSupported
		{
			// Keyed by the object's session identificator, so registering the same object twice
			// keeps one entry.
			this.TagOwners[tagOwner.GetSessionIdentificator()] = tagOwner;
		}

		public void HandleTagsOnCommitted(IElrivioUnitOfWork uow)
		{
			try
			{
				if (this.TagOwners.Count > 0)
				{
					TagCache cache = TagCache.GetCache(uow);

					TagPersistence tagPersistence = this.GetTagPersistence();
					tagPersistence.Begin(uow);

					HashSet<string> alreadyAddedTags = new HashSet<string>(20);

					// Owners whose tags did not change are skipped here and dropped when the list
					// is cleared below.
					foreach (ITaggingSupported owner in this.TagOwners.Values.Where(x => x.Tags.IsChanged))
					{
						TagCreationStrategy strategy = Behaviour.GetTagCreationStrategy(owner);
						if (strategy.CreateAtomatically())
						{
							string tagGroup = strategy == TagCreationStrategy.AutoWithGroup
												? Behaviour.GetTagGroup(owner.TypeInfo).TrimToEmptyString().ToLowerInvariant()
												: string.Empty;

							foreach (string tag in owner.Tags.Items)
							{
								// Deduplicates across owners within one call; the key joins name
								// and group, so tag "red" gives "red_" in group "" and "red_order"
								// in group "order".
								if (alreadyAddedTags.Add(tag + "_" + tagGroup))
								{
									tagPersistence.AddTag(uow, tag, tagGroup);
									cache.AddNewTag(tag, tagGroup);
								}
							}
						}

						// This runs for every changed owner, also when the strategy creates no
						// tags, so the change flag is reset either way.
						owner.Tags.MarkAsSaved();
					}

					tagPersistence.End(uow);
					tagPersistence.Execute(uow);

					this.TagOwners.Clear();
				}
			}
			catch (Exception ex)
			{
				// Errors in any step, including an unsupported provider, are logged instead of
				// rethrown; the owner list is then not cleared, so those owners stay registered
				// for the next call.
				ElrivioLogger.Get(this).LogError(ex, "Error while creating tags.");
			}
		}

		private TagPersistence GetTagPersistence()
		{
			switch (this.DatabaseProvider)
			{
				case DatabaseProviderType.MsSql:
					return new TagPersistenceMssql();
				case DatabaseProviderType.Postgre:
					return new TagPersistencePostgres();
				case DatabaseProviderType.InMemory:
					return new TagPersistenceInMemory();
				case DatabaseProviderType.Sqlite:
					return new TagPersistenceSqlite();
				default:
					// Providers not listed here throw, which surfaces as the logged error above on
					// the first commit that has registered owners.
					throw ElrivioNotSupportedException.Create(this.DatabaseProvider);
			}
		}

		#endregion

		public static void SynchronizeTags(IUnitOfWorkFactory uowFactory)
		{
			using (IElrivioUnitOfWork uow = uowFactory.CreateUnitOfWork())
			{
				XPClassInfo[] tagOwnerTypes = uow.Dictionary.Classes.OfType<XPClassInfo>().Where(x => typeof(ITaggingSupported).IsAssignableFrom(x.ClassType)).ToArray();

				Dictionary<string, Tag> firstInstances = new Dictionary<string, Tag>();
				// Blank names and repeats of an already seen name are deleted, keeping the first
				// Tag read for each name; groups are not compared.
				foreach (Tag tag in uow.Query<Tag>().ToArray())
				{
					if (string.IsNullOrWhiteSpace(tag.Name) || (firstInstances.ContainsKey(tag.Name)))
					{
						tag.Delete();
					}
					else
					{
						firstInstances[tag.Name] = tag;
					}
				}

				HashSet<string> usedTags = new HashSet<string>();
				foreach (XPClassInfo ownerType in tagOwnerTypes)
				{
					// Only members declared on the class itself are searched, trying the
					// lower-case name before the capitalised one.
					XPMemberInfo tagMember = ownerType.OwnMembers.FirstOrDefault(x => x.Name == "tags");
					if (tagMember == null)
					{
						tagMember = ownerType.OwnMembers.FirstOrDefault(x => x.Name == "Tags");
					}

					if (tagMember != null && tagMember.IsPersistent)
					{
						using (ElrivioXPView view = new ElrivioXPView(uow, ownerType.ClassType))
						{
							view.AddProperty("Tags", tagMember.MappingField, true);

							CriteriaOperator baseCriteria = CriteriaOperator.Parse("IsNullOrEmpty(" + tagMember.MappingField + ") == False");
							
							// Safely deleted objects are left out only when the type implements
							// IBaseSafeDeleting and declares DateSafelyDeleted itself; otherwise
							// their tags also count as used.
							if (typeof(IBaseSafeDeleting).IsAssignableFrom(ownerType.ClassType) && ownerType.OwnMembers.Any(x => x.Name == "DateSafelyDeleted"))
							{
								view.Criteria = CriteriaOperator.And(baseCriteria, new UnaryOperator(UnaryOperatorType.IsNull, "DateSafelyDeleted"));
							}
							else
							{
								view.Criteria = baseCriteria;
							}

							foreach (ViewRecord record in view)
							{
								foreach (string tag in TagCollection.ConvertStringTagCollectionToEnumerable((string)record["Tags"]))
								{
									usedTags.Add(tag);
								}
							}
						}
					}
				}

				// Tagek létrehozása ahol az adatbázisban nem létezik még a tag
				foreach (string tag in usedTags)
				{
					// New tags go into firstInstances, so the cleanup loop below finds their names
					// in usedTags and keeps them.
					if (!firstInstances.ContainsKey(tag))
					{
						firstInstances[tag] = new Tag(uow.Session)
						{
							Name = tag
						};
					}
				}

				// Felesleges tagok törlése
				foreach (Tag tag in firstInstances.Values)
				{
					// A tag whose name no stored object uses is deleted; all creations and
					// deletions are saved by the single commit below.
					if (!usedTags.Contains(tag.Name))
					{
						tag.Delete();
					}
				}

				uow.CommitChanges();
			}
		}
	}
}
