/*
 * Writes a summary of incoming signal values to board diagnostics, only when diagnostics are
 * enabled: the count, up to ten values in key order, a " - ..." line if more remain, then an empty
 * line. The PushContext overload forwards its values and diagnostics.
 */
using System;
using System.Collections.Generic;

using VELTETOR.BOMES.Persistent.FactoryData.Interactions;

namespace VELTETOR.BOMES.Persistent.FactoryData;

public abstract class ProcessingNodeExecutor
{
    public static void WriteIncomingValuesToDiagnostic(PushContext context)
    {
        WriteIncomingValuesToDiagnostic(context.Values, context.Diagnostics);
    }

    public static void WriteIncomingValuesToDiagnostic(SortedList<DateTime, ISignalValue> values, IBoardDiagnostics diagnostics)
    {
        if (diagnostics.IsDiagnosticEnabled)
        {
            diagnostics.WriteInfo($"Incoming values ({values.Count}):");
            int count = 0;
            foreach (var pair in values)
            {
                // With 15 values, ten value lines are written, then one ellipsis line.
                if (count < 10) {
                    diagnostics.WriteInfo($" - {pair.Value}");
                    count++;
                }
                else {
                    diagnostics.WriteInfo($" - ...");
                    break;
                }
            }
            diagnostics.WriteEmptyLine();
        }
    }
}
