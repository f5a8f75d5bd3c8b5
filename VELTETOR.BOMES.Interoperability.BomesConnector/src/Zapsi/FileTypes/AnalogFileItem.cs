/*
 * Parses one semicolon-separated analog log line. Every part except the last two becomes a real
 * value, keyed from 1 upward in order, and the last two parts are the date and the time.
 */
#region Using directives

using System;
using System.Collections.Generic;

#endregion

namespace VELTETOR.BOMES.Interoperability.BomesConnector.Zapsi.FileTypes
{
public class AnalogFileItem : BaseFileItem
{
    #region Properties

    public DateTime Timestamp { get; private set; }
    public Dictionary<int, double> AnalogValues { get; } = [];

    #endregion

    #region Constructors

    public AnalogFileItem(string line) => this.Parse(line);

    #endregion

    #region Methods

    #region Private Methods

    private void Parse(string line)
    {
        var parts = line.Split(PART_SEPARATOR);

        var analogPartEndIndex = parts.Length - 2; // Most significant two parts are DATE and TIME

        // A line needs at least three parts, since one with only date and time gives 0 here and is
        // rejected.
        if (analogPartEndIndex <= 0)
        {
            throw new InvalidOperationException("Invalid line: " + line);
        }

        //
        // Parse all analog streams
        // 

        for (int i = 1; i <= analogPartEndIndex; i++)
        {
            // With four parts, parts[0] and parts[1] become keys 1 and 2, while parts[2] and
            // parts[3] form the timestamp.
            this.AnalogValues.Add(i, base.GetRealValue(parts[i - 1]));
        }

        this.Timestamp = base.GetTimestamp(parts[^2], parts[^1]);
    }

    #endregion

    #endregion
}
} // namespace VELTETOR.BOMES.Interoperability.BomesConnector.Zapsi.FileTypes
