/*
 * Wraps an owner's Tags collection with argument checks for adding, removing, clearing and
 * querying tags, and for reading its NewTags and RemovedTags, which ResetTagChanges resets through
 * Tags.ResetChanges. The add and remove methods reject a null Tags. HasTag, ClearTags,
 * HasRemovedTag and the HasNewTag overload that takes a tag instead treat a null Tags as having no
 * tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise;

public static class TaggingSupportedExtension
{
    public static void ResetTagChanges(this ITaggingSupported tagOwner)
    {
        ElrivioArgumentException.ThrowIfNull(tagOwner, nameof(tagOwner));

        tagOwner.Tags.ResetChanges();
    }

    public static void AddTag(this ITaggingSupported tagOwner, string tag)
    {
        ElrivioArgumentException.ThrowIfNull(tagOwner, nameof(tagOwner));
        ElrivioArgumentException.ThrowIfNull(tagOwner.Tags, "tagOwner.Tags");

        tagOwner.Tags.Add(tag);
    }

    /// <summary>
    /// Добавление метки
    /// </summary>
    public static void AddTags(this ITaggingSupported tagOwner, IEnumerable<String> tags)
    {
        ElrivioArgumentException.ThrowIfNull(tagOwner, nameof(tagOwner));
        ElrivioArgumentException.ThrowIfNull(tagOwner.Tags, "tagOwner.Tags");

        tagOwner.Tags.AddRange(tags);
    }

    /// <summary>
    /// Добавление метки
    /// </summary>
    public static void AddTags(this ITaggingSupported tagOwner, TagCollection tags)
    {
        ElrivioArgumentException.ThrowIfNull(tagOwner, nameof(tagOwner));
        ElrivioArgumentException.ThrowIfNull(tagOwner.Tags, "tagOwner.Tags");

        // The items of the given collection are added, not the collection object itself.
        tagOwner.Tags.AddRange(tags.Items);
    }

    public static void RemoveTag(this ITaggingSupported tagOwner, string tag)
    {
        ElrivioArgumentException.ThrowIfNull(tagOwner, nameof(tagOwner));
        ElrivioArgumentException.ThrowIfNull(tagOwner.Tags, "tagOwner.Tags");


        tagOwner.Tags.Remove(tag);
    }

    /// <summary>
    /// Удаление тэга
    /// </summary>
    public static void RemoveTags(this ITaggingSupported tagOwner, IEnumerable<String> tags)
    {
        ElrivioArgumentException.ThrowIfNull(tagOwner, nameof(tagOwner));
        ElrivioArgumentException.ThrowIfNull(tagOwner.Tags, "tagOwner.Tags");

        tagOwner.Tags.RemoveRange(tags);
    }

    public static void ClearTags(this ITaggingSupported tagOwner)
    {
        ElrivioArgumentException.ThrowIfNull(tagOwner, nameof(tagOwner));

        // A null or empty Tags is left alone, so Clear runs only when there is something to
        // remove.
        if (tagOwner.Tags != null && tagOwner.Tags.Count > 0)
        {
            tagOwner.Tags.Clear();
        }
    }

    public static bool HasTag(this ITaggingSupported tagOwner, string tag)
    {
        ElrivioArgumentException.ThrowIfNull(tagOwner, nameof(tagOwner));

        // A null Tags gives false instead of an exception.
        return tagOwner.Tags?.HasTag(tag) ?? false;
    }

    /// <summary>
    /// Получение признака наличия метки с указаным значением
    /// </summary>
    /// <param name="tagOwner">Объект для поиска меток</param>
    /// <param name="tag">Значение метки</param>
    /// <returns>Возвращает признак наличия метки с указаным значением</returns>
    public static bool HasNewTag(this ITaggingSupported tagOwner, string tag = null)
    {
        ElrivioArgumentException.ThrowIfNull(tagOwner, nameof(tagOwner));

        // A tag is searched for only after the collection reports at least one new tag. For
        // example, if "a" is new and "b" is asked for, the result is true, then Contains("b")
        // makes it false. A null or whitespace tag returns whether any tag is new.
        var result = tagOwner.Tags?.HasNewTag ?? false;

        if (result && !string.IsNullOrWhiteSpace(tag))
        {
            result = tagOwner.Tags.NewTags.Contains(tag);
        }

        return result;
    }

    /// <summary>
    /// A call without a tag argument binds to this overload rather than the one above, because C#
    /// prefers a candidate that needs no default arguments. This overload reads Tags directly.
    /// </summary>
    public static bool HasNewTag(this ITaggingSupported tagOwner)
	{
		ElrivioArgumentException.ThrowIfNull(tagOwner, nameof(tagOwner));

		return tagOwner.Tags.HasNewTag;
	}

    public static IReadOnlyCollection<string> GetNewTags(this ITaggingSupported tagOwner)
    {
        ElrivioArgumentException.ThrowIfNull(tagOwner, nameof(tagOwner));

        // Returns the collection's own NewTags without a null check on Tags.
        return tagOwner.Tags.NewTags;
    }
	
	public static IReadOnlyCollection<string> GetRemovedTags(this ITaggingSupported tagOwner)
    {
        ElrivioArgumentException.ThrowIfNull(tagOwner, nameof(tagOwner));

        return tagOwner.Tags.RemovedTags;
    }

    /// <summary>
    /// Получение признака наличия метки с указаным значением
    /// </summary>
    /// <param name="tagOwner">Объект для поиска меток</param>
    /// <param name="tag">Значение метки</param>
    /// <returns>Возвращает признак наличия метки с указаным значением</returns>
    public static bool HasRemovedTag(this ITaggingSupported tagOwner, string tag = null)
    {
        ElrivioArgumentException.ThrowIfNull(tagOwner, nameof(tagOwner));

        // Mirrors HasNewTag: a null Tags gives false, and a blank tag asks only whether any tag
        // was removed.
        var result = tagOwner.Tags?.HasRemovedTag ?? false;

        if (result && !string.IsNullOrWhiteSpace(tag))
        {
            result = tagOwner.Tags.RemovedTags.Contains(tag);
        }

        return result;
    }
}
