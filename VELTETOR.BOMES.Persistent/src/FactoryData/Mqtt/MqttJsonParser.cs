/*
 * Parses the text settings of the MQTT JSON reader: a single-line dotted property path such as
 * 'data[].value', and filter lines of the form 'path: [value]' or 'path: null'. Both parsers
 * ignore blank lines and lines starting with '//'. Problems are appended to the returned object's
 * ErrorMessages rather than thrown. ParseMqttJsonPath turns each dotted path into linked
 * MqttJsonPath parts for both callers.
 */
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData.Mqtt;

public static class MqttJsonParser
{
    /// <summary>
    /// Returns null when the text has no data line, which Create reports as an empty setting. A
    /// second data line adds an error and leaves Path null, which makes the property invalid.
    /// </summary>
    public static MqttJsonProperty ParseJsonProperty(string plainText)
    {
        MqttJsonProperty parser = new MqttJsonProperty(plainText);

        string dataLine = null;

        foreach (string line in (plainText ?? string.Empty).ToLines())
        {
            string trimmed = line.TrimToNull();

            if (trimmed != null && !trimmed.StartsWith("//"))
            {
                if (dataLine != null)
                {
                    parser.ErrorMessages.Add("JSON property must be a single line!");
                    break;
                }
                else
                    dataLine = trimmed;
            }
        }

        if (string.IsNullOrWhiteSpace(dataLine))
            return null;

        // The path is parsed only from a single clean line, so Path stays null after a multi-line
        // error.
        if (parser.ErrorMessages.Count == 0)
        {
            string pathMoreThanOneCharMessage =
                $"Invalid JSON property. Path must have a text between '.' characters.";

            string pathMoreThanOneCharIndexMessage =
               $"Invalid JSON property. Path to array must have format " +
               $"'pathName[]' or with constant number index 'pathName[1]'.";
            
            MqttJsonPath jsonPath = ParseMqttJsonPath(dataLine, 
                parser.ErrorMessages, 
                pathMoreThanOneCharMessage,
                pathMoreThanOneCharIndexMessage);

            parser.Path = jsonPath;
        }
        
        return parser;
    }

    /// <summary>
    /// Splits on '.' and trims each part. 'name[]' becomes an unindexed array part, 'name[3]' an
    /// indexed one, and anything else a plain key. On the first bad part, one message is added and
    /// parsing stops, returning the parts added so far, so callers must check their error lists
    /// rather than Path alone.
    /// </summary>
    private static MqttJsonPath ParseMqttJsonPath(string pathInString, 
        List<string> errorMessages, 
        string textBetweenPartsMessage,
        string invalidArrayPartMessage)
    {
        if (string.IsNullOrWhiteSpace(pathInString))
            return null;

        MqttJsonPath jsonPath = new MqttJsonPath();

        bool ok = true;
        foreach (string rawPath in pathInString.Split('.'))
        {
            string path = rawPath.TrimToEmptyString();
            if (string.IsNullOrEmpty(path))
            {
                errorMessages.Add(textBetweenPartsMessage);
                ok = false;
                break;
            }

            int bracketStartIndex = path.IndexOf('[');
            int bracketEndIndex = path.IndexOf(']');

            bool isArray = false;
            int? arrayIndex = null;
            string pathJson = path;

            // A lone ']' or a lone '[' is rejected, as is a ']' that comes before '['.
            if (bracketStartIndex < 0 && bracketEndIndex >= 0)
                ok = false;

            else if (bracketStartIndex >= 0 && bracketEndIndex < 0)
                ok = false;

            else if (bracketStartIndex >= 0 && bracketEndIndex >= 0)
            {
                isArray = true;
                pathJson = path.Substring(0, bracketStartIndex);

                if (bracketStartIndex < bracketEndIndex)
                {
                    // Empty brackets leave arrayIndex null. Otherwise the text between them must
                    // parse as ushort, so indexes run from 0 to 65535 and '-1' or 'x' fail.
                    if (bracketStartIndex + 1 < bracketEndIndex)
                    {
                        bracketStartIndex++;
                        if (ushort.TryParse(path[bracketStartIndex..bracketEndIndex], out ushort val))
                            arrayIndex = val;
                        else
                            ok = false;
                    }
                }
                else
                    ok = false;
            }

            if (!ok)
            {
                errorMessages.Add(invalidArrayPartMessage);
                break;
            }

            // PathOriginal keeps the brackets for messages and FullPath. PathJson is only the key
            // before '[', used for the object lookup.
            jsonPath.AddItem(path, pathJson, isArray, arrayIndex);
        }
        
        return jsonPath;
    }

    /// <summary>
    /// Each line is split at its first ':' into a path and a value. The value must be 'null' or
    /// bracketed, and the brackets are removed, so 'a.b: [x:y]' gives path 'a.b' and value 'x:y',
    /// and '[]' gives an empty string. Each bad line adds a numbered error. Lines with a bad value
    /// are skipped; lines with a bad path are still added with their partial path.
    /// </summary>
    public static MqttJsonFilter ParseJsonFilter(string plainText)
    {
        MqttJsonFilter filter = new MqttJsonFilter();
        string[] lines = (plainText ?? string.Empty).ToLines();
        if (lines != null && lines.Length > 0)
        {
            int lineNumber = 0;
            foreach (string line in lines)
            {
                lineNumber++;

                string trimmed = line.TrimToNull();
                if (trimmed != null && !trimmed.StartsWith("//"))
                {
                    int dotPos = trimmed.IndexOf(':');
                    if (dotPos < 0)
                    {
                        string error = 
                            $"Every Mqtt filter line must have a ':' character! " +
                            $"Line ({lineNumber}): [{trimmed}]";

                        filter.ErrorMessages.Add(error);
                    }
                    else
                    {
                        string rawPath = dotPos == 0 
                            ? string.Empty : trimmed.Substring(0, dotPos);
                        rawPath = rawPath.TrimToNull();

                        if (rawPath == null)
                        {
                            string error = $"Filter line must have non empty path before " +
                                $"':' character. Line ({lineNumber}: [{trimmed}])";

                            filter.ErrorMessages.Add(error);
                        }
                        else
                        {
                            string? val = trimmed.Substring(dotPos + 1).TrimToNull();
                            if (val != null && val == "null")
                                val = null;
                            else if (val != null && val[0] == '['
                                && val[val.Length - 1] == ']')
                            {
                                val = val.Substring(1, val.Length - 1 - 1);
                            }
                            else
                            {
                                string error =
                                    $"Invalid filter value after the ':' character. " +
                                    $"Supported values are either 'null' or must be " +
                                    $"enclosed in square brackets, starting with '[' " +
                                    $"and ending with ']'. Line ({lineNumber}): [{trimmed}])";

                                filter.ErrorMessages.Add(error);
                                continue;
                            }

                            var item = new MqttJsonFilterItem();

                            string pathMoreThanOneCharMessage =
                                $"Invalid JSON path before the ':' character. Path must have text between " +
                                $"'.' characters. Line ({lineNumber}): [{trimmed}])";

                            string pathMoreThanOneCharIndexMessage =
                                $"Invalid filter path before the ':' character. Path to array must have format " +
                                $"'pathName[]' or with constant number index 'pathName[1]'. Line ({lineNumber}): [{trimmed}])";

                            MqttJsonPath jsonPath = ParseMqttJsonPath(rawPath,
                                filter.ErrorMessages,
                                pathMoreThanOneCharMessage,
                                pathMoreThanOneCharIndexMessage);

                            item.Path = jsonPath;
                            item.Value = val;
                            filter.Items.Add(item);
                        }
                    }
                }
            }
        }
        return filter;
    }
}
