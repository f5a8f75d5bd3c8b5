/*
 * Converts byte arrays to Base64 text and back, with guards that reject null input and, on
 * decoding, empty or whitespace strings.
 */
using VELTETOR.Utils;

namespace VELTETOR.Utils;

public static class SerializeUtils
{
	public static string SerializeByteArray(this byte[] byteArrayToSerialize)
	{
		GuardByteArrayToSerialize(byteArrayToSerialize);
		return Convert.ToBase64String(byteArrayToSerialize);
	}

	public static byte[] DeserializeBinaryString(this string binaryString)
	{
		GuardBinaryString(binaryString);
		return Convert.FromBase64String(binaryString);
	}

	#region Guards
	private static void GuardByteArrayToSerialize(byte[] byteArrayToSerialize)
	{
		if (byteArrayToSerialize == null)
			throw new ArgumentException("Argument 'byteArrayToSerialize' cannot be null!");
	}

	private static void GuardBinaryString(string binaryString)
	{
		// An empty array serializes to an empty string, which this guard rejects, so it does not
		// round-trip.
		if (string.IsNullOrWhiteSpace(binaryString))
			throw new ArgumentException("Argument 'binaryString' cannot be null or empty!");
	}
	#endregion Guards
}
