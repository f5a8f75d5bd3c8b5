using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xpo.DB.DatabaseSequences
{
	/// <summary>
	/// Class SequenceHelper.
	/// </summary>
	internal static class SequenceHelper
	{
		/// <summary>
		/// Prefix for auto generated sequences.
		/// </summary>
		public const string SEQUENCE_PREFIX = "seq_";

		/// <summary>
		/// The prefix is added only when it is missing, so "seq_x" and "x" name the same sequence.
		/// A null or whitespace name throws.
		/// </summary>
		public static string NormalizeSequenceName(string sequenceName)
		{
			ElrivioArgumentException.ThrowIfNullOrWhiteSpace(sequenceName, nameof(sequenceName));

			return sequenceName.StartsWith(SEQUENCE_PREFIX) ? sequenceName : $"{SEQUENCE_PREFIX}{sequenceName}";
		}
	}
}
