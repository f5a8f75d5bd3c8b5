/*
 * Picks one element of a sequence at random through RandomProvider after copying it into an array.
 */
using VELTETOR.Utils;

namespace VELTETOR.Utils;
public static class RandomProviderExtension
{
	public static T Next<T>(this IEnumerable<T> collection)
	{
		if (collection == null)
		{
			throw new ArgumentNullException(nameof(collection), $"Argument '{nameof(collection)}' of the 'RandomProviderExtension.GetNext' method can not be NULL.");
		}

		// Copying enumerates the sequence once and gives the length that bounds the index.
		var items = collection.ToArray();
		if (items.Length < 1)
		{
			throw new ArgumentException(string.Format("Unable to get random item from collection. Provided collection is empty."));
		}

		int rndIdx = RandomProvider.Next(0, items.Length);
		return items[rndIdx];
	}
}
