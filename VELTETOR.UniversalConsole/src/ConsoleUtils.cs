/*
 * Static helpers that print or collect a command's options in three layouts: the plain text list
 * placed in missing-parameter errors, the parsed-command view showing each option's current value,
 * and the help and command-summary screens with aligned descriptions. Each layout splits options
 * into required and optional groups, sorts them and prints "-" for an empty group, counting rows
 * in a local helper to detect that case.
 */
using VELTETOR.UniversalConsole.Options;
using System.Text;

namespace VELTETOR.UniversalConsole;

public static class ConsoleUtils
{
    /// <summary>
    /// Writes into the caller's builder and not to the console, so CheckRequiredArgumentsInternal
    /// can put the list inside its exception message; options are sorted by Original.
    /// </summary>
    public static void WriteParameters(ConsoleCommand command, StringBuilder builder)
    {
        builder.AppendLine("Available Parameters (required): ");
        if (WriteParameterValues(command.GetOptions().Where(x => x.IsRequired)) == 0) builder.AppendLine("   -");

        builder.AppendLine("Available Parameters (optional): ");
        if (WriteParameterValues(command.GetOptions().Where(x => !x.IsRequired)) == 0) builder.AppendLine("   -");

        int WriteParameterValues(IEnumerable<ConsoleOption> options)
        {
            int count = 0;
            foreach (var option in options.OrderBy(x => x.Original))
            {
                builder.AppendLine($"   {option.Original}");
                count++;
            }
            return count;
        }
    }

    internal static void ShowParsedCommand(ConsoleApplication application, ConsoleCommand command)
    {
        application.WriteInfoLine("Description: ");
        application.WriteLine("   " + command.Description, ConsoleColor.Gray);

        application.WriteInfoLine("Available Parameters (required): ");
        if (WriteParameterValues(command.GetOptions().Where(x => x.IsRequired)) == 0)
        {
            string space = "   -";
            application.WriteLine(space, ConsoleColor.Gray);
        }

        application.WriteInfoLine("Available Parameters (optional):");
        if (WriteParameterValues(command.GetOptions().Where(x => !x.IsRequired)) == 0)
        {
            string space = "   -";
            application.WriteLine(space, ConsoleColor.Gray);
        }

        // Options are sorted by FullId; an option with a value prints as "name= value" with the
        // value in dark yellow, and one without prints just the name.
        int WriteParameterValues(IEnumerable<ConsoleOption> options)
        {
            int count = 0;
            foreach (var option in options.OrderBy(x => x.FullId))
            {
                string? equalSign = null;
                string? value      = null;
                if (option.Value != null)
                {
                    value     = $" {option.Value}";
                    equalSign = "=";
                }
                application.Write("   " + option.FullId + equalSign, ConsoleColor.Gray);
                application.WriteLine(value ?? "", ConsoleColor.DarkYellow);

                count++;
            }
            return count;
        }
    }

    internal static void ShowSummaryOfCommands(ConsoleApplication consoleApplication, IEnumerable<ConsoleCommand> commands)
    {
        consoleApplication.WriteSeparator(false, false);
        consoleApplication.WriteInfoLine("    Available commands");
        consoleApplication.WriteSeparator(false, true);

        const string HELP_TEXT   = "<CommandName> help";
        List<ConsoleCommand> list = commands.ToList();
        // HELP_TEXT (18 characters) is included in the Max, so the sequence is never empty and the
        // help row lines up with the commands; with a longest name of 16 characters, maxLength is
        // 19 and the format becomes "    {0,-19}- {1}".
        int maxLength             = list.Select((ConsoleCommand c) => c.Name).Concat(new string[1] { HELP_TEXT })
                                    .Max((string c) => c.Length)
                                    + 1;
        string formatString = "    {0,-" + maxLength + "}- {1}";
        foreach (ConsoleCommand item in list.OrderBy(x => x.Name))
        {
            consoleApplication.WriteLine(string.Format(formatString, item.Name, item.Description), ConsoleColor.Gray);
        }
        consoleApplication.WriteSeparator();
        consoleApplication.WriteLine(string.Format(formatString, HELP_TEXT, "For help with one of the above commands"), ConsoleColor.Gray);
        consoleApplication.WriteSeparator();
    }

    internal static void ShowCommandHelp(ConsoleApplication application, ConsoleCommand command)
    {
        // Column width is the longest FullId plus one; Enumerable.Max throws on an empty sequence,
        // and commands built by the public constructor always carry the five built-in options.
        int maxLength = command.GetOptions().Max(c => c.FullId.Length) + 1;
        string commandFormatString = "    {0,-" + maxLength + "}- {1}";
        application.WriteSeparator(false, false);
        application.WriteInfoLine("    " + command.Name + " - Help");
        application.WriteSeparator(false, true);
        application.WriteInfoLine("Description:");
        application.WriteLine("    " + command.Description, ConsoleColor.Gray);
        application.WriteInfoLine("Available Parameters (required):");
        if (WriteParameters(command.GetOptions().Where(x => x.IsRequired)) == 0)
        {
            application.WriteLine("    -", ConsoleColor.Gray);
        }
        application.WriteInfoLine("Available Parameters (optional):");
        if(WriteParameters(command.GetOptions().Where(x=>!x.IsRequired)) == 0)
        {
            application.WriteLine("    -", ConsoleColor.Gray);
        }
        int WriteParameters(IEnumerable<ConsoleOption> options)
        {
            int count = 0;
            // Each row pads the FullId to the shared width so the descriptions start in one
            // column.
            foreach (var option in options.OrderBy(x => x.FullId))
            {
                var formatted = string.Format(commandFormatString, option.FullId, option.Description);
                application.WriteLine(formatted, ConsoleColor.Gray);
                count++;
            }

            return count;
        }
        application.WriteSeparator(true, true);
    }

}
