/*
 * Holds a command's options and applies command-line arguments to them. Add checks a 'short|long'
 * spec and indexes one ConsoleOption twice: by each name, for lookup, and by its combined id, for
 * listing and counting. ParseAndExecute handles the arguments in order, storing each value and
 * running the option's executor at once. If a later argument raises a ConsoleException, the
 * effects of earlier arguments stay in place.
 */
using System.Text;

using VELTETOR.UniversalConsole.Exceptions;
using VELTETOR.Utils;

namespace VELTETOR.UniversalConsole.Options;

/// <summary>
///     Hanles command line setting values
/// </summary>
public class OptionSet
{
    protected OptionSet(ConsoleCommand command)
    {
        Command = command;
        Options = [];
        OptionsInternal = [];
    }

    /// <summary>
    ///     Number of setting options
    /// </summary>
    public int Count => Options.Count;

    /// <summary>
    /// Keyed by FullId, with one entry per Add; Count and GetOptions read from here.
    /// </summary>
    private Dictionary<string, ConsoleOption> Options { get; }

    /// <summary>
    /// Keyed by each single name, so '-p|--param' gives two entries pointing at the same
    /// ConsoleOption; used for duplicate checks and argument lookup.
    /// </summary>
    private Dictionary<string, ConsoleOption> OptionsInternal { get; }

    private ConsoleCommand Command { get; }

    /// <summary>
    ///     List of command line options
    /// </summary>
    /// <param name="parameter">
    ///     Value of the setting that will be read from the command line.
    ///     Example -p|--param
    /// </param>
    /// <param name="description">Description to be displayed when <c>--help</c> is specified</param>
    /// <param name="executor">Executor responsible for executing the expected command</param>
    /// <param name="isRequired">
    ///     Indicates whether this option is required
    /// </param>
    /// <returns>Created option holder</returns>
    /// <exception cref="InvalidOperationException"></exception>
    /// <exception cref="ConsoleException"></exception>
    public ConsoleOption Add(string parameter, string? description, OptionExecutor executor, bool isRequired)
    {
        parameter = parameter.TrimToNull() ??
                    throw new InvalidOperationException("Argument 'parameter' cannot be null or white space!");
        description = description.TrimToNull() ?? "Description is not provided";
        if (executor is null) { throw new InvalidOperationException("Argument 'executor' cannot be null!"); }

        var fullIdBuilder = new StringBuilder();
        var arr = parameter.Split('|');
        // At most two names are allowed: '-p|--param' splits into two parts, while '-a|-b|-c'
        // gives three and is rejected.
        if (arr.Length > 2)
        {
            throw new ConsoleException(Command.Application!, Command,
                "Only one separator '|' can be used in the parameter! " + "Argument: " + parameter);
        }

        var names = new HashSet<string>();
        foreach (var p in arr)
        {
            var parm = p.TrimToNull();
            // A blank side, as in '-p|' or '| --param', has no name and is rejected.
            if (parm is null) { throw new ConsoleException(Command.Application!, Command, "Invalid parameter '" + parameter + "'"); }

            if (fullIdBuilder.Length > 0)
            {
                fullIdBuilder.Append('|');
            }

            fullIdBuilder.Append(parm);

            // Every name is checked before either dictionary is written, so a rejected Add leaves
            // the set unchanged.
            if (OptionsInternal.ContainsKey(parm))
            {
                throw new ConsoleException(Command.Application!, Command,
                    $"Parameter '{parm}' ({parameter}) is already registered");
            }

            // The HashSet drops a name repeated within one spec, so '-p|-p' stores one name
            // although FullId stays '-p|-p'.
            names.Add(parm);
        }

        var fullId = fullIdBuilder.ToString();

        var opt = new ConsoleOption(Command, executor.Type)
        {
            Description = description,
            Executor = executor,
            FullId = fullId,
            IsRequired = isRequired,
            Original = parameter,
            Names = [.. names]
        };

        foreach (var parm in names) { OptionsInternal[parm] = opt; }

        Options[fullId] = opt;

        return opt;
    }


    /// <summary>
    ///     Parses the specified setting from the command line
    /// </summary>
    /// <returns>List of unknown parameters. These will be parameters without definition.</returns>
    public string[] ParseAndExecute(IEnumerable<string> arguments)
    {
        var unknownParameters = new List<string>();

        foreach (var par in arguments)
        {
            var argument = par.TrimToNull();
            if (argument is null) { throw new ConsoleException(Command.Application!, Command, "Argument cannot be empty or white space!"); }

            // All leading dashes are removed, and the key is the text before the first '=' found
            // past index 0. For '--level=3' the key is 'level' and the value text is '3', while
            // '=3' is taken whole as the key.
            argument = argument.TrimStart('-');

            var valIndex = argument.IndexOf('=');

            var key = argument;
            if (valIndex > 0) { key = argument[..valIndex]; }

            if (!OptionsInternal.TryGetValue(key, out var opt))
            {
                var sb = new StringBuilder();
                sb.AppendLine("Parameter '" + key +
                              "' is not registered! Make sure that the characters ':' and '=' do not appear in the parameter name.");
                sb.AppendLine();
                sb.AppendLine();

                ConsoleUtils.WriteParameters(Command,
                    sb);

                throw new ConsoleException(Command.Application!, Command, sb.ToString());
            }

            OptionValue? val = null;

            if (valIndex > 0)
            {
                // Text after '=' is trimmed, and blank text becomes a null Value inside a non-null
                // OptionValue. So 'level=' counts as having a value here, and the executor
                // receives null.
                val = new OptionValue(argument[(valIndex + 1)..].TrimToNull());
            }

            // val is null only when no '=' split the argument. In that case a required option or
            // any Option-type option is rejected, and only a non-required flag goes on to run.
            if (val is null)
            {
                var helpMessage = new StringBuilder();

                if (opt.IsRequired)
                {
                    helpMessage.AppendLine("Parameter '" + opt.Original + "' must have value assigned, because it is required!");
                }
                else if (opt.Type == ConsoleOptionType.Option)
                {
                    helpMessage.AppendLine("Parameter '" + opt.Original + "' must have value assigned, because it is a Option!" +
                                           " Only Flag can be without a value.");
                }

                if (helpMessage.Length > 0)
                {
                    helpMessage.AppendLine();
                    helpMessage.AppendLine();

                    ConsoleUtils.WriteParameters(Command,
                        helpMessage);

                    throw new ConsoleException(Command.Application!, Command, helpMessage.ToString());
                }
            }
            else
            {
                opt.Value = val;
            }

            // The executor runs once per occurrence, so a name given twice fires its action twice,
            // and opt.Value keeps the last value supplied.
            opt.Executor.Execute(val?.Value);
        }

        return [.. unknownParameters];
    }

    /// <summary>
    ///     Run through the entire list of options
    /// </summary>
    public IEnumerable<ConsoleOption> GetOptions()
    {
        return Options.Values;
    }


    internal static OptionSet Create(ConsoleCommand command)
    {
        return new OptionSet(command);
    }
}
