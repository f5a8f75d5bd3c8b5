/*
 * Extension helpers for converting values, wrapping a value as a one-item sequence, splitting
 * sequences into batches, clearing event handlers through reflection, and dumping objects to text.
 * Batch chooses a strategy from the runtime type of the sequence and refills one reused Batch<T>
 * object through FillBatch before each yield. ClearEventInvocations relies on GetEventField to
 * find the backing field up the inheritance chain. The dump overloads check the requested depth
 * against MAX_LEVEL and hand it to a new ObjectDumper.
 */
using VELTETOR.Utils;
using VELTETOR.Utils.Collections;
using VELTETOR.Utils.Converters;
using VELTETOR.Utils.Text;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace VELTETOR.Utils;

public static class ObjectExtension
{
	/// <summary>
	/// Largest depth the dump overloads accept; a larger level throws before any dumping starts.
	/// </summary>
	private const int MAX_LEVEL = 7;

	public static T ConvertTo<T>(this object value)
	{
		T result = default;

		// A value already of type T is returned as is; null skips conversion and returns default,
		// for example 0 when T is int.
		if (value is T obj)
		{
			result = obj;
		}
		else if (value != null)
		{
			// Only InvalidCastException from the converter becomes default; any other exception
			// reaches the caller.
			try
			{
				result = DefaultConverter.ConvertToTypeFromNotNull<T>(value);
			}
			catch (InvalidCastException)
			{
				result = default;
			}
		}
		return result;
	}

	public static IEnumerable<T> ToEnumerable<T>(this T obj, bool nullAsEmptyEnumerable = false)
	{
		// As this is an iterator, the null check runs on the first MoveNext, not at the call; with
		// nullAsEmptyEnumerable set, null gives an empty sequence.
		if (obj is null)
		{
			if (!nullAsEmptyEnumerable)
			{
				ElrivioArgumentException.ThrowIfNull(obj, nameof(obj));
			}
		}
		else
		{
			yield return obj;
		}
	}

	/// <summary>
	/// Overwrites every property of the shared batch object, so a batch handed out earlier changes
	/// when the next one is filled.
	/// </summary>
	static void FillBatch<T>(Batch<T> batch, IEnumerable<T> enumerable, int count, bool isLast, int batchIndex)
	{
		batch.Enumerable = enumerable;
		batch.Count = count;
		batch.IsLast = isLast;
		batch.BatchIndex = batchIndex;
	}

	/// <summary>
	/// Splits the specified sequence into consecutive sub sequences (batches)
	/// according to the specified maximum batch size
	/// </summary>
	/// <typeparam name="T">The type.</typeparam>
	/// <param name="enumerable">The enumerable.</param>
	/// <param name="batchSize">Size of the batch.</param>
	/// <returns>A sequence of consecutive batches wrapped into <see cref="Batch{T}"/> class</returns>
	public static IEnumerable<Batch<T>> Batch<T>(this IEnumerable<T> enumerable, int batchSize)
	{
		// These checks also run only on the first MoveNext, since the method is an iterator.
		ElrivioArgumentException.ThrowIfNull(enumerable, nameof(enumerable));
		if (batchSize <= 0)
		{
			throw new ArgumentException("Maximum size must be greater then 0!", nameof(batchSize));
		}

		// The same Batch<T> is yielded for every batch, and for lists and the fallback path so is
		// its buffer, so callers must finish with each batch before advancing.
		var batch = new Batch<T>();
		bool handled = false;
		switch (enumerable)
		{
			case T[] array:
				{
					// An array that fits in one batch is yielded whole; an empty array gives one
					// batch with Count 0.
					if (array.Length <= batchSize)
					{
						handled = true;
						FillBatch(batch, enumerable, array.Length, true, 0);
						yield return batch;
						break;
					}

					int offset = 0;
					int count = batchSize;
					int batchIndex = 0;
					do
					{
						// Example: length 10, batchSize 4 gives segments at offsets 0, 4, 8 with
						// counts 4, 4, 2; only the third sets IsLast, as offset reaches 12.
						if (offset + batchSize > array.Length)
						{
							count = array.Length - offset;
						}

						var arraySegment = new ArraySegment<T>(array, offset, count);
						offset += batchSize;
						FillBatch(batch, arraySegment, count, offset >= array.Length, batchIndex++);
						yield return batch;
					} while (offset < array.Length);
					handled = true;
					break;
				}
			case List<T> list:
				{
					if (list.Count <= batchSize)
					{
						FillBatch(batch, enumerable, list.Count, true, 0);
						yield return batch;
						handled = true;
						break;
					}

					int batchIndex = 0;
					int localBatchSize = batchSize;
					// One buffer is reused, so each segment views data that the next CopyTo
					// overwrites.
					var array = new T[batchSize];
					for (int i = 0; i < list.Count; i += batchSize)
					{
						// Example: Count 10, batchSize 4 gives i = 0, 4, 8 and sizes 4, 4, 2;
						// IsLast is true only at i = 8, since 12 >= 10.
						localBatchSize = Math.Min(batchSize, list.Count - i);
						list.CopyTo(i, array, 0, localBatchSize);
						var arraySegment = new ArraySegment<T>(array, 0, localBatchSize);
						FillBatch(batch, arraySegment, localBatchSize, i + batchSize >= list.Count, batchIndex++);
						yield return batch;
					}
					handled = true;
					break;
				}
			// Arrays and List<T> also implement this interface but match the earlier cases; a
			// larger collection leaves handled false and goes to the streaming fallback.
			case ICollection<T> col:
				{
					if (col.Count > batchSize)
					{
						break; // We cannot fulfill the batch size with available items, we default it to ToList()
					}

					handled = true;
					FillBatch(batch, enumerable, col.Count, true, 0);
					yield return batch;
					break;
				}
			case System.Collections.ICollection col:
				{
					if (col.Count > batchSize)
					{
						break; // We cannot fulfill the batch size with available items, we default it to ToList()
					}

					handled = true;
					FillBatch(batch, enumerable, col.Count, true, 0);
					yield return batch;
					break;
				}
			// A larger read-only collection also leaves handled false and is batched below.
			case IReadOnlyCollection<T> col:
				{
					if (col.Count <= batchSize)
					{
						handled = true;
						FillBatch(batch, enumerable, col.Count, true, 0);
						yield return batch;
					}
					break;
				}
		}

		// Streams any sequence not handled above; unlike the array case, an empty sequence yields
		// no batch.
		if (!handled)
		{
			int batchIndex = 0; // Index davky
			// Caps the initial capacity at 5000 so a huge batchSize does not preallocate that many
			// slots.
			int capacity = batchSize <= 5000 ? batchSize : 5000;
			var list = new List<T>(capacity);

			foreach (var item in enumerable)
			{
				// A full list is yielded only when another item arrives, so IsLast false holds;
				// clearing it afterwards empties the batch just handed out. Example: 8 items, size
				// 4 gives batch 0 at the fifth item and batch 1 after the loop with IsLast true.
				if (list.Count == batchSize)
				{
					FillBatch(batch, list, list.Count, false, batchIndex);
					yield return batch;
					list.Clear();
					batchIndex++;
				}
				list.Add(item);
			}
			if (list.Count > 0)
			{
				FillBatch(batch, list, list.Count, true, batchIndex);
				yield return batch;
			}
		}
	}

	/// <summary>
	/// Clears the event invocations.
	/// </summary>
	/// <param name="obj">The object.</param>
	/// <param name="eventName">Name of the event.</param>
	/// <remarks>
	/// <see href="http://stackoverflow.com/a/13245554/4566569"/>
	/// </remarks>
	[RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
	public static void ClearEventInvocations(this object obj, string eventName)
	{
		var fi = GetEventField(obj.GetType(), eventName);
		if (fi == null)
			return;

		// If the found field is static, clearing it affects every instance of the type, not only
		// obj.
		fi.SetValue(obj, null);
	}

	[RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
	private static FieldInfo? GetEventField(this Type type, string eventName)
	{
		FieldInfo? field = default;
		// GetField on a derived type does not return private fields of its base, so the search
		// climbs BaseType and returns null if no type matches.
		while (type != null)
		{
			// can get any access event
			field = type.GetField(eventName, BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic);
			// The field named like the event counts only if it is delegate-typed; the EVENT_
			// lookup accepts a field of any type.
			if (field != null && (field.FieldType == typeof(MulticastDelegate) || field.FieldType.IsSubclassOf(typeof(MulticastDelegate))))
			{
				break;
			}

			field = type.GetField("EVENT_" + eventName.ToUpperInvariant(), BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic);
			if (field != null)
			{
				break;
			}

			type = type.BaseType;
		}

		return field;
	}

	[RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
	public static string DumpObjectToStringByReflection(this object obj)
	{
		return DumpObjectToStringByReflection(obj, 0, false);
	}

	[RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
	public static string DumpObjectToStringByReflection(this object obj, int level, bool isExpandCollectionItemsEnabled)
	{
		if (level > MAX_LEVEL)
		{
			throw new ArgumentException($"Parameter {nameof(level)} cannot be larger than {MAX_LEVEL}!");
		}

		// The level becomes maxLvl with the walk starting at currLvl 0; a new dumpedObjects list
		// per call keeps dumps independent.
		return new ObjectDumper().Dump(obj: obj, prefix: string.Empty, currLvl: 0, maxLvl: level, dumpedObjects: new List<object>(), isExpandCollectionItemsEnabled, maxInheritanceType: null, isForeachCollectionsEnabled: true);
	}

	[RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
	public static string DumpObjectToStringByReflection(this object obj, int level, bool isExpandCollectionItemsEnabled, Type maxInheritanceType)
	{
		if (level > MAX_LEVEL)
		{
			throw new ArgumentException($"Parameter {nameof(level)} cannot be larger than {MAX_LEVEL}!");
		}

		return new ObjectDumper().Dump(obj: obj, prefix: string.Empty, currLvl: 0, maxLvl: level, dumpedObjects: new List<object>(), isExpandCollectionItemsEnabled, maxInheritanceType: maxInheritanceType, isForeachCollectionsEnabled: true);
	}

	[RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
	public static string DumpObjectToStringByReflection(this object obj, int level, bool isExpandCollectionItemsEnabled, Type maxInheritanceType, bool isForeachCollectionsEnabled)
	{
		if (level > MAX_LEVEL)
		{
			throw new ArgumentException($"Parameter {nameof(level)} cannot be larger than {MAX_LEVEL}!");
		}

		return new ObjectDumper().Dump(obj: obj, prefix: string.Empty, currLvl: 0, maxLvl: level, dumpedObjects: new List<object>(), isExpandCollectionItemsEnabled, maxInheritanceType: maxInheritanceType, isForeachCollectionsEnabled: isForeachCollectionsEnabled);
	}
}
