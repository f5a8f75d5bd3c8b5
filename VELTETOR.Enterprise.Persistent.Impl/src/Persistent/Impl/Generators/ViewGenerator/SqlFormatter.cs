/*
 * Re-indents SQL text by putting a line break and tabs before the lowercase keywords case, when,
 * else, end, select, from, inner join, left join and where when they appear outside single-quoted
 * literals. Format walks the string once, one character at a time, and calls IsKeyWord to test
 * each position for a whole-word match. Indent depth comes from two stacks and a nullable level
 * kept on the instance. A case pushes its level so the matching end can return to it, a when
 * pushes its level so the next else lines up with it, and select and from-style clauses inside an
 * open case share LastSelectedTabs. Format clears this state at the start of each call with
 * non-blank input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VELTETOR.Enterprise.Persistent.Impl.Generators.ViewGenerator
{
    internal sealed class SqlFormatter
    {
        private string Sql { get; set; }

        /// <summary>
        /// Indent levels of the case expressions still open, pushed at case and popped at end; its
        /// count also tells Format whether the scan is inside a case.
        /// </summary>
        private Stack<int> EndClosers { get; set; }

        /// <summary>
        /// Indent level of each when, popped by the next else so that the else lines up with it.
        /// </summary>
        private Stack<int> ElseClosers { get; set; }

        /// <summary>
        /// Indent for a select, and for its from, join and where lines, inside a case; case, when,
        /// else and end set it back to null, and it stays null until a select sets it.
        /// </summary>
        private int? LastSelectedTabs { get; set; }

        public SqlFormatter(string sql)
        {
            Sql = sql;
        }

        public string Format()
        {
            // Null, empty or whitespace-only input is returned unchanged.
            if (string.IsNullOrWhiteSpace(Sql) || string.IsNullOrEmpty(Sql))
            {
                return Sql;
            }

            // The state lives on the instance, so it is cleared here to let Format run more than
            // once.
            LastSelectedTabs = null;
            EndClosers       = new Stack<int>();

            ElseClosers = new Stack<int>();
            var stringBuilder = new StringBuilder();
            int numberOfTabs  = 0;
            var insideLiteral = false;

            for (int i = 0; i < Sql.Length; i++)
            {
                var charachter = Sql[i];

                // Each quote flips the flag, so the doubled quote in 'it''s' flips it twice and
                // the scan stays inside the literal.
                if (charachter == '\'')
                {
                    insideLiteral = !insideLiteral;
                }

                // Only lowercase letters outside literals are tested, so uppercase keywords are
                // copied as they are.
                if (!insideLiteral && charachter >= 'a' && charachter <= 'z')
                {
                    if (IsKeyWord(i, Sql, "case"))
                    {
                        // A case nested in another case goes one tab deeper, while a top-level
                        // case stays at the current depth.
                        if (EndClosers.Count > 0)
                        {
                            numberOfTabs++;
                        }

                        // Only the keyword's first letter is written with the break; its other
                        // letters are copied on later passes, where IsKeyWord fails because the
                        // character before them is a letter.
                        stringBuilder.AppendFormat(
                            $"{Environment.NewLine}{GetFormmatedTab(numberOfTabs)}{charachter}");
                        EndClosers.Push(numberOfTabs);
                        LastSelectedTabs = null;
                    }
                    else if (IsKeyWord(i, Sql, "end"))
                    {
                        // An end with no open case still steps back one tab.
                        if (EndClosers.Count == 0)
                        {
                            numberOfTabs--;
                            stringBuilder.AppendFormat(
                                $"{Environment.NewLine}{GetFormmatedTab(numberOfTabs)}{charachter}");
                        }
                        else
                        {
                            var tabs = EndClosers.Pop();
                            stringBuilder.AppendFormat(
                                $"{Environment.NewLine}{GetFormmatedTab(tabs)}{charachter}");
                            numberOfTabs = tabs;
                        }

                        LastSelectedTabs = null;
                    }
                    else if (IsKeyWord(i, Sql, "when"))
                    {
                        // For case when x then 1 else 0 end at depth 0, case is at 0, when at 1,
                        // else pops 1 and end pops 0.
                        numberOfTabs++;

                        stringBuilder.AppendFormat(
                            $"{Environment.NewLine}{GetFormmatedTab(numberOfTabs)}{charachter}");

                        ElseClosers.Push(numberOfTabs);

                        LastSelectedTabs = null;
                    }
                    else if (IsKeyWord(i, Sql, "else"))
                    {
                        if (ElseClosers.Count == 0)
                        {
                            stringBuilder.AppendFormat(
                                $"{Environment.NewLine}{GetFormmatedTab(numberOfTabs)}{charachter}");
                        }
                        else
                        {
                            var tabs = ElseClosers.Pop();
                            stringBuilder.AppendFormat(
                                $"{Environment.NewLine}{GetFormmatedTab(tabs)}{charachter}");
                            numberOfTabs = tabs;
                        }

                        LastSelectedTabs = null;
                    }
                    else if (IsKeyWord(i, Sql, "select"))
                    {
                        var numberOfReplacedtabs = 0;
                        // For the first select since the last case, when, else or end, nonzero
                        // depth d gives d + 2 (depth 1 gives 3); at depth 0 the select is
                        // unindented and LastSelectedTabs stays null.
                        if (LastSelectedTabs == null)
                        {
                            if (numberOfTabs != 0)
                            {
                                LastSelectedTabs = numberOfTabs + 2;
                                numberOfReplacedtabs = LastSelectedTabs.Value;
                            }
                        }
                        else if (EndClosers.Count == 0)
                        {
                            // A later select outside any case goes back to column 0.
                            LastSelectedTabs = 0;
                            numberOfReplacedtabs = 0;
                        }
                        else
                        {
                            // A later select inside a case goes two tabs deeper than the one
                            // before it.
                            LastSelectedTabs += 2;
                            numberOfReplacedtabs = LastSelectedTabs.Value;
                        }

                        stringBuilder.AppendFormat(
                            $"{Environment.NewLine}{GetFormmatedTab(numberOfReplacedtabs)}{charachter}");
                    }
                    else if (IsKeyWord(i, Sql, "from") || IsKeyWord(i, Sql, "inner join") || IsKeyWord(i, Sql, "left join") || IsKeyWord(i, Sql, "where"))
                    {
                        // The two-word keywords match only with exactly one space between the
                        // words.
                        var numberOfReplacedtabs = 0;

                        // Outside a case these clauses start at column 0 and set LastSelectedTabs
                        // to 0, so the next select skips the first-select branch.
                        if (EndClosers.Count == 0)
                        {
                            LastSelectedTabs = 0;
                        }
                        else
                        {
                            // Uses no tabs when a keyword is inside an open case but no select has set
                            // LastSelectedTabs yet.
                            numberOfReplacedtabs = LastSelectedTabs.GetValueOrDefault();
                        }

                        stringBuilder.AppendFormat(
                            $"{Environment.NewLine}{GetFormmatedTab(numberOfReplacedtabs)}{charachter}");
                    }
                    else
                    {
                        stringBuilder.Append(charachter);
                    }

                    // Skips the general append below, which would write the letter a second time.
                    continue;
                }

                stringBuilder.Append(charachter);
            }

            return stringBuilder.ToString();
        }

        private string GetFormmatedTab(int numberOfTabs)
        {
            var tabsStringBuilder = new StringBuilder();
            // A count of zero or less gives an empty string, which covers depths pushed below zero
            // by an unmatched end.
            for (int j = 0; j < numberOfTabs; j++)
            {
                tabsStringBuilder.Append('\t');
            }

            return tabsStringBuilder.ToString();
        }

        /// <summary>
        /// True when keyWord occurs at index and neither the character before nor the one after it
        /// is a letter, digit or underscore, so "ending" and "shift_end" do not match "end".
        /// </summary>
        public static bool IsKeyWord(int index, string text, string keyWord)
        {
            var keyWordIndex = 0;
            var closure      = index + keyWord.Length;

            var previousCharcterIndex = index - 1;

            // At index 0 there is no character before the keyword to check.
            if (index != 0 && (char.IsLetterOrDigit(text[previousCharcterIndex]) || text[previousCharcterIndex] == '_'))
            {
                return false;
            }

            for (int i = index; i < closure; i++)
            {
                // Returns false as soon as a character differs, or when the keyword would run past
                // the end of text.
                if (i > text.Length - 1 || text[i] != keyWord[keyWordIndex])
                {
                    return false;
                }

                keyWordIndex++;
            }

            // A keyword that ends exactly at the end of text counts as a match.
            return closure == text.Length || !(char.IsLetterOrDigit(text[closure]) || text[closure] == '_');
        }
    }
}
