using System;

using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace VELTETOR.Enterprise.Xpo.DB
{
    /// <summary>
    /// Generates unique sequential numbers, optionally rotating at an upper limit.
    /// </summary>
    public interface ISequenceGenerator
    {
        /// <summary>
        /// Gets the next unique number in the sequence.
        /// To facilitate being called in static contexts, the default values are used only when
        /// a database record for the sequence doesn't exist and need to be created.
        /// </summary>
        /// <param name="sequenceName">Sequence to get next unique number from.</param>
        /// <param name="defaultStep">Step to use when creating the sequence when it doesn't exist. Ignored otherwise.</param>
        /// <param name="defaultMaxValue">Max value to use when creating the sequence when it doesn't exist. Ignored otherwise.</param>
        /// <param name="defaultRotate">Rotate option to use when creating the sequence when it doesn't exist. Ignored otherwise.</param>
        /// <returns>A unique number within the sequence.</returns>
        int GetNextValue(string sequenceName, int defaultStep = 1, int defaultMaxValue = Int32.MaxValue, bool defaultRotate = true);

        /// <summary>
        /// Just like <see cref="GetNextValue(string, int, int, bool)"/>, but asynchronous.
        /// </summary>
        Task<int> GetNextValueAsync(string sequenceName, int defaultStep = 1, int defaultMaxValue = Int32.MaxValue, bool defaultRotate = true, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Sets the value for a sequence directly.
        /// </summary>
        /// <param name="sequenceName">Sequence to set the value for.</param>
        /// <param name="value">Value to set.</param>
        /// <param name="defaultStep">Step to use when creating the sequence when it doesn't exist. Ignored otherwise.</param>
        /// <param name="defaultMaxValue">Max value to use when creating the sequence when it doesn't exist. Ignored otherwise.</param>
        /// <param name="defaultRotate">Rotate option to use when creating the sequence when it doesn't exist. Ignored otherwise.</param>
        void SetValue(string sequenceName, int value, int defaultStep = 1, int defaultMaxValue = Int32.MaxValue, bool defaultRotate = true);

        /// <summary>
        /// Just like <see cref="SetValue(string, int, int, int, bool)"/>, but asynchronous.
        /// </summary>
        Task SetValueAsync(string sequenceName, int value, int defaultStep = 1, int defaultMaxValue = Int32.MaxValue, bool defaultRotate = true, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Ensures the next value delivered by <see cref="GetNextValue"/> will be step.
        /// To facilitate being called in static contexts, the default values are used only when
        /// a database record for the sequence doesn't exist and need to be created.
        /// </summary>
        /// <param name="sequenceName">Sequence to reset.</param>
        /// <param name="defaultStep">Step to use when creating the sequence when it doesn't exist. Ignored otherwise.</param>
        /// <param name="defaultMaxValue">Max value to use when creating the sequence when it doesn't exist. Ignored otherwise.</param>
        /// <param name="defaultRotate">Rotate option to use when creating the sequence when it doesn't exist. Ignored otherwise.</param>
        void Reset(string sequenceName, int defaultStep = 1, int defaultMaxValue = Int32.MaxValue, bool defaultRotate = true);

        /// <summary>
        /// Just like <see cref="Reset(string, int, int, bool)"/>, but asynchronous.
        /// </summary>
        Task ResetAsync(string sequenceName, int defaultStep = 1, int defaultMaxValue = Int32.MaxValue, bool defaultRotate = true, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Deletes the sequence.
        /// </summary>
        /// <param name="sequenceName">Sequence to delete.</param>
        void Delete(string sequenceName);

        /// <summary>
        /// Just like <see cref="Delete(string)"/>, but asynchronous.
        /// </summary>
        Task DeleteAsync(string sequenceName, CancellationToken cancellationToken = default(CancellationToken));
    }

    /// <summary>
    /// Generates unique sequential numbers, optionally rotating at an upper limit.
    /// Contrary to <see cref="ISequenceGenerator"/> sequences handled here are defined by their database back-end.
    /// </summary>
    /// <remarks>
    /// Whether the sequence is rotational or not is determined by database back-end configuration.
    /// </remarks>
    public interface IDatabaseSequenceGenerator
    {
        /// <summary>
        /// Gets the next unique number in the sequence.
        /// </summary>
        /// <param name="sequenceName">Sequence to get next unique number from.</param>
        /// <returns>A unique number within the sequence.</returns>
        int GetNextValue(string sequenceName);

        /// <summary>
        /// Ensures the next value delivered by <see cref="GetNextValue"/> will be 1.
        /// </summary>
        /// <param name="sequenceName">Sequence to reset.</param>
        void Reset(string sequenceName);

        /// <summary>
        /// Sets the value for a sequence directly.
        /// </summary>
        /// <param name="sequenceName">Sequence to set the value for.</param>
        /// <param name="value">Value to set.</param>
        void SetValue(string sequenceName, int value);
    }
}
