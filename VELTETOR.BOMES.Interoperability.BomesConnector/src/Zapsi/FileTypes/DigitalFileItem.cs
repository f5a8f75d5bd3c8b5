/*
 * Parses one semicolon-separated digital log line into nullable states keyed 1 upward by position,
 * with the last two parts taken as date and time.
 */
#region Using directives

using System;
using System.Collections.Generic;

#endregion

namespace VELTETOR.BOMES.Interoperability.BomesConnector.Zapsi.FileTypes;

/// <summary>
/// One line from  digital file!
/// </summary>
public class DigitalFileItem : BaseFileItem
{
    #region Properties

    public DateTime Timestamp { get; private set; }
    public Dictionary<int, bool?> DigitalValues { get; } = [];

    #endregion

    #region Constructors

    public DigitalFileItem(string line) => this.Parse(line);

    #endregion

    #region Methods

    #region Private Methods

    private void Parse(string line)
    {
        var parts = line.Split(PART_SEPARATOR);

        var digitalPartEndIndex = parts.Length - 2; // Most significant two parts are DATE and TIME

        // Fewer than three parts leaves no state column, so the line is rejected.
        if (digitalPartEndIndex <= 0)
        {
            throw new InvalidOperationException("Invalid line: " + line);
        }

        //
        // Parse all digital streams
        // 

        for (int i = 1; i <= digitalPartEndIndex; i++)
        {
            // Each state is null for "x", false for "0" and true otherwise; the helper is virtual,
            // so a subclass can change this mapping.
            this.DigitalValues.Add(i, this.GetDigitalInputState(parts[i - 1]));
        }

        this.Timestamp = this.GetTimestamp(parts[^2], parts[^1]);
    }

    #endregion

    #endregion
}
