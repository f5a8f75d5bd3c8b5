/*
 * Keeps a process-wide, in-memory copy of tag names grouped by tag group, with the empty string
 * standing for tags without a group. GetCache reloads the single shared instance from the Tag
 * table when it has never been loaded or was loaded more than 8 minutes earlier.
 * RequestCacheRefresh forces the next GetCache to reload, and AddNewTag lets callers add names
 * between reloads. Reads and writes lock the same dictionary, which also guards the static load
 * time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using DevExpress.Xpo;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Tags
{
	public class TagCache
	{
		private Dictionary<string, HashSet<string>> Tags { get; } = new Dictionary<string, HashSet<string>>(5);

		private TagCache()
		{
		}

		public bool HasTag(string tag, string group)
		{
			if (group == null)
			{
				group = string.Empty;
			}

			lock (this.Tags)
			{
				return this.Tags.TryGetValue(group, out HashSet<string> tags) && tags.Contains(tag);
			}
		}

		public IReadOnlyCollection<string> GetTags(string group = "")
		{
			group = group.TrimToEmptyString().ToLowerInvariant();

			lock (this.Tags)
			{
				this.Tags.TryGetValue(group, out HashSet<string> internalTags);
				if (internalTags == null)
				{
					internalTags = new HashSet<string>();
				}

				// For a named group, the ungrouped tags are added as well; for example, with {a}
				// under "" and {b} under "order", GetTags("Order") returns {a, b}.
				if (!string.IsNullOrWhiteSpace(group) && this.Tags.TryGetValue(string.Empty, out HashSet<string> parentTags) && parentTags.Count > 0)
				{
					HashSet<string> result = new HashSet<string>(parentTags.Count + internalTags.Count);
					result.AddRange(internalTags);
					result.AddRange(parentTags);

					return result;
				}

				// A copy, so later AddNewTag calls and reloads do not change what the caller reads.
				return new HashSet<string>(internalTags);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddNewTag(string tag, string group)
		{
			if (group == null)
			{
				group = string.Empty;
			}

			lock (this.Tags)
			{
				if (!this.Tags.TryGetValue(group, out HashSet<string> entries))
				{
					entries = new HashSet<string>();
					this.Tags[group] = entries;
				}

				entries.Add(tag);
			}
		}

		#region Static members

		private static readonly TagCache Cache = new TagCache();

		private static DateTime? LastLoadingTime { get; set; }

		/// <summary>
		/// Lekéri a tag cache-t.
		/// </summary>
		public static TagCache GetCache(IElrivioSession session)
		{
			lock (Cache.Tags)
			{
				// The expiry check runs under the lock, so concurrent callers reload only once per
				// expiry.
				if (!LastLoadingTime.HasValue || (DateTimeProvider.Now - LastLoadingTime.Value).TotalMinutes > 8)
				{
					// Clearing before the reload drops names that no longer exist in the database,
					// including ones added through AddNewTag.
					Cache.Tags.Clear();
					foreach (var tagGroup in session.Query<Tag>().Select(x => new { x.Name, x.Group }))
					{
						string group = tagGroup.Group ?? string.Empty;
						if (!Cache.Tags.TryGetValue(group, out HashSet<string> entries))
						{
							entries = new HashSet<string>(10);
							Cache.Tags[group] = entries;
						}

						entries.Add(tagGroup.Name);
					}

					LastLoadingTime = DateTimeProvider.Now;
				}
			}

			return Cache;
		}

		public static void RequestCacheRefresh()
		{
			lock (Cache.Tags)
			{
				LastLoadingTime = null;
			}
		}

		#endregion
	}
}
