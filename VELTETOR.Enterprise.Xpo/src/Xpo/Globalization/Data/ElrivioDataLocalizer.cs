/*
 * Reads and writes xlsx workbooks of text to translate and maps them to DataSetToLocalize. The
 * Load methods read one sheet per persistent type, with a header row naming members and an
 * IdOriginal column, and build a new data set of source values. The Update and Load-from-existing
 * methods read a translation workbook laid out as Property, IdOriginal and EN, then a human and a
 * machine column for each language, and attach those translations to a data set. ExportToXlsx
 * writes a data set in that same layout for the codes in Languages, leaving out excluded types and
 * properties.
 */
using DevExpress.Spreadsheet;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Utils;
using VELTETOR.Utils.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace VELTETOR.Enterprise.Xpo.Globalization.Data
{
    public class ElrivioDataLocalizer
    {
        public ElrivioTypesInfo TypesInfo { get; }
        /// <summary>
        /// Types whose records ExportToXlsx leaves out; loading does not consult this set.
        /// </summary>
        public HashSet<Type> ExcludedTypes { get; }
        /// <summary>
        /// Member names per type that ExportToXlsx leaves out. The exact CLR type is the key, so an
        /// entry for a base type does not cover derived types.
        /// </summary>
        public Dictionary<Type, HashSet<string>> ExcludedProperties { get; }
        /// <summary>
        /// Language codes exported as column pairs; starts with "cs", and ExportToXlsx sorts them
        /// alphabetically to assign columns.
        /// </summary>
        public HashSet<string> Languages { get; }

        public ElrivioDataLocalizer(ElrivioTypesInfo typesInfo)
        {
            TypesInfo = typesInfo;
            ExcludedTypes = new HashSet<Type>();
            ExcludedProperties = new Dictionary<Type, HashSet<string>>();
            Languages = new HashSet<string>() { "cs" };
        }


        public void AddExcludedType<T>()
        {
            ExcludedTypes.Add(typeof(T));
        }


        public void AddExcludedType(Type type)
        {
            ExcludedTypes.Add(type);
        }


        public void AddExcludedProperty<T>(string property)
        {
            AddExcludedProperty(typeof(T), property);
        }


        /// <summary>
        /// Creates the name set for a type on first use; adding the same property twice changes
        /// nothing because it is a set.
        /// </summary>
        public void AddExcludedProperty(Type type, string property)
        {
            if (!ExcludedProperties.TryGetValue(type, out var members))
            {
                members = new HashSet<string>();
                ExcludedProperties.Add(type, members);
            }

            members.Add(property);
        }


        /// <summary>
        /// Takes the first manifest resource whose name ends with the suffix, in the order
        /// GetManifestResourceNames returns them, so when several match only one is loaded. The
        /// resource name then serves as the path in error messages.
        /// </summary>
        public DataSetToLocalize LoadDataToLocalizeFromExcelEmbeddedResource(Assembly aseembly, string resourceSuffix)
        {
            var assemblyResourceNames = aseembly.GetManifestResourceNames();
            var resourceName = assemblyResourceNames.FirstOrDefault(x => x.EndsWith(resourceSuffix));
            if (resourceName == null)
            {
                throw new InvalidOperationException($"Embedded resource that ends with '{resourceSuffix}' was not found!");
            }

            using (var stream = aseembly.GetManifestResourceStream(resourceName))
            {
                return LoadDataToLocalizeFromExcelStreamCore(stream, resourceName);
            }
        }


        public DataSetToLocalize LoadDataToLocalizeFromExcelFile(string path)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(path, nameof(path));
            return LoadDataToLocalizeFromExcelFile(new FileInfo(path));
        }


        public DataSetToLocalize LoadDataToLocalizeFromExcelFile(FileInfo fileInfo)
        {
            ElrivioArgumentException.ThrowIfNull(fileInfo, nameof(fileInfo));
            // The FileInfo returned by the existence check replaces the argument before the file
            // is opened.
            fileInfo = ElrivioArgumentException.ThrowIfFileDoesNotExist(fileInfo.FullName, nameof(fileInfo.FullName));

            using (var stream = fileInfo.OpenRead())
            {
                return LoadDataToLocalizeFromExcelStreamCore(stream, fileInfo.FullName);
            }
        }


        public DataSetToLocalize LoadDataToLocalizeFromExcelStream(Stream stream)
        {
            return LoadDataToLocalizeFromExcelStreamCore(stream);
        }


        /// <summary>
        /// Builds a new data set from an xlsx stream. Each worksheet whose name does not start with
        /// an underscore must name a persistent type, or FindTypeInfo throws; its first row is read
        /// as a header and each later row as one object. The optional path only extends the
        /// missing-IdOriginal error.
        /// </summary>
        private DataSetToLocalize LoadDataToLocalizeFromExcelStreamCore(Stream stream, string path = null)
        {
            var dataSet = new DataSetToLocalize();
            using (var workbook = new Workbook())
            {
                workbook.LoadDocument(stream, DocumentFormat.Xlsx);
                foreach (var worksheet in workbook.Worksheets)
                {
                    if (!worksheet.Name.StartsWith('_'))
                    {
                        var typeInfo = FindTypeInfo(worksheet);
                        var type = new ObjectTypesToLokalize(typeInfo);
                        var range = worksheet.GetUsedRange();
                        // Maps a zero-based column index to its member. Only the IdOriginal column
                        // and localizable members get an entry, so every other column is ignored
                        // when rows are read.
                        var columns = new Dictionary<int, ElrivioMemberInfo>();
                        int idOriginalColumn = -1;
                        for (int c = 0; c <= range.ColumnCount; c++)
                        {
                            var col = range[0, c].Value.TextValue;
                            if (!string.IsNullOrWhiteSpace(col) && !col.StartsWith('_'))
                            {
                                // An exact name match is tried first, then any persistent member
                                // whose name matches ignoring case, so a header "name" still finds
                                // "Name".
                                var member = typeInfo.FindMember(col, false);
                                if (member == null)
                                {
                                    member = typeInfo.GetMembers().FirstOrDefault(x => x.IsPersistent 
                                        && x.Name.Equals(col, StringComparison.InvariantCultureIgnoreCase));
                                }
                                if (member != null)
                                {
                                    // The IdOriginal column is kept although it is not
                                    // localizable, because its value becomes the object key.
                                    if(member.Name == nameof(ObjectToLocalize.IdOriginal))
                                    {
                                        idOriginalColumn = c;
                                        columns[c] = member;
                                    }
                                    else if (member.IsLocalizable)
                                    {
                                        columns[c] = member;
                                    }
                                }
                            }
                        }

                        // A sheet without an IdOriginal column fails the whole load; the path text
                        // is added only when a path was given.
                        if(idOriginalColumn < 0)
                        {
                            path = path != null ? $" Path: {path}" : null;
                            throw new InvalidOperationException($"Worksheet '{worksheet.Name}' does not have a {nameof(ElrivioType.IdOriginal)} column!{path}");
                        }

                        // Row 0 is the header, so data starts at index 1.
                        for (int r = 1; r < range.RowCount; r++)
                        {
                            var typeObj = new ObjectToLocalize();
                            foreach (var column in columns)
                            {
                                var cell = range[r, column.Key];
                                if (column.Key == idOriginalColumn)
                                {
                                    typeObj.IdOriginal = cell.Value?.ToString();
                                }
                                else
                                {
                                    var value = cell.Value?.ToString();
                                    // Blank cells add no member, so a row whose localizable cells
                                    // are all blank adds nothing.
                                    if (!string.IsNullOrWhiteSpace(value))
                                    {
                                        var mem = new MemberToLocalize(column.Value, value);
                                        typeObj.MembersToLocalize[column.Value.Name] = mem;
                                    }
                                }
                            }
                            // Only rows with at least one value are kept, and such a row must
                            // carry an IdOriginal; r + 1 is the row number as the spreadsheet
                            // shows it. A later row with the same IdOriginal replaces the earlier
                            // one.
                            if (typeObj.MembersToLocalize.Count > 0)
                            {
                                if (string.IsNullOrWhiteSpace(typeObj.IdOriginal))
                                {
                                    throw new InvalidOperationException($"Row does not have a value in the {nameof(ElrivioType.IdOriginal)} column! Workshet name: {worksheet.Name}, Row Index: {r + 1}");
                                }
                                type.ObjectsToLocalize[typeObj.IdOriginal] = typeObj;
                            }
                        }

                        // A sheet that yields no objects is left out, and a second sheet for the
                        // same type replaces the first one's entry.
                        if(type.ObjectsToLocalize.Count > 0)
                        {
                            dataSet.ObjectsTypesToLocalize[typeInfo.FullName] = type;
                        }
                    }


                }
            }

            return dataSet;
        }


        public ElrivioTypeInfo FindTypeInfo(Worksheet worksheet)
        {
            return FindTypeInfo(worksheet.Name, true);
        }


        /// <summary>
        /// Searches persistent types in their listed order and returns the first whose CLR short
        /// name or ImportAlias equals the sheet name. The comparison is case-sensitive, and two
        /// types with the same short name resolve to the first. With throwExceptionIfNotFound
        /// false, a miss returns null.
        /// </summary>
        public ElrivioTypeInfo FindTypeInfo(string worksheetName, bool throwExceptionIfNotFound = true)
        {
            var typeInfo = TypesInfo.PersistentTypes.FirstOrDefault(x => x.Type.Name == worksheetName
                || x.FindAttribute<ImportAliasAttribute>() is ImportAliasAttribute a && a.Alias == worksheetName);

            if (typeInfo == null && throwExceptionIfNotFound)
            {
                throw new InvalidOperationException($"Type with name or ImportAlias attribute '{worksheetName}' was not found!");
            }

            return typeInfo;
        }


        /// <summary>
        /// Adds translations only to types, objects and members already in the data set; rows for
        /// anything else are ignored.
        /// </summary>
        public void UpdateFromExistingLocalizationExcelFile(DataSetToLocalize dataSet, FileInfo fileInfo)
        {
            ElrivioArgumentException.ThrowIfFileDoesNotExist(fileInfo.FullName, nameof(fileInfo.FullName));
            if (fileInfo.Exists)
            {
                using (var stream = fileInfo.OpenRead())
                {
                    UpdateFromExistingLocalizationExcelStream(dataSet, stream);
                }
            }
        }


        public void UpdateFromExistingLocalizationExcelStream(DataSetToLocalize dataSet, Stream stream)
        {
            UpdateFromExistingLocalizationExcelStreamCore(dataSet, stream, false);
        }


        /// <summary>
        /// Works like the update variant but creates missing types, objects and members, taking the
        /// EN column as the member's source value.
        /// </summary>
        public void LoadFromExistingLocalizationExcelFile(DataSetToLocalize dataSet, FileInfo fileInfo)
        {
            ElrivioArgumentException.ThrowIfFileDoesNotExist(fileInfo.FullName, nameof(fileInfo.FullName));
            if (fileInfo.Exists)
            {
                using (var stream = fileInfo.OpenRead())
                {
                    UpdateFromExistingLocalizationExcelStreamCore(dataSet, stream, true);
                }
            }
        }


        public void LoadFromExistingLocalizationExcelStream(DataSetToLocalize dataSet, Stream stream)
        {
            UpdateFromExistingLocalizationExcelStreamCore(dataSet, stream, true);
        }


        /// <summary>
        /// Sheets are matched to types by name or alias without throwing, so sheets for unknown
        /// types are skipped. Column A holds the member name, B the IdOriginal and C the English
        /// text; from D onward each language takes two columns, human then machine.
        /// </summary>
        private void UpdateFromExistingLocalizationExcelStreamCore(DataSetToLocalize dataSet, Stream stream, bool canCreate)
        {
            ElrivioArgumentException.ThrowIfNull(stream, nameof(stream));
            var workbook = new Workbook();
            workbook.LoadDocument(stream, DocumentFormat.Xlsx);
            foreach (var worksheet in workbook.Worksheets)
            {
                var typeInfo = FindTypeInfo(worksheet.Name, false);
                if (typeInfo != null)
                {
                    var range = worksheet.GetUsedRange();
                    var columns = new Dictionary<string, int>();
                    // Steps two columns at a time over the language pairs. Example: "CS" in D and
                    // "CS (MACHINE)" in E give columns["cs"] = 3. The machine header is trimmed
                    // and lower-cased before comparison, so any letter case is accepted.
                    for (int c = 3; c < range.ColumnCount; c++, c++)
                    {
                        var col = StringUtils.TrimToNull(range[0, c].Value.ToString())?.ToLowerInvariant();
                        if (col != null)
                        {
                            var valid = true;
                            if (c + 1 >= range.ColumnCount)
                            {
                                valid = false;
                            }
                            else
                            {
                                valid = StringUtils.TrimToNull(range[0, c + 1].Value.ToString())?.ToLowerInvariant() == col + " (machine)";
                            }

                            if (!valid)
                            {
                                // The column letter is derived from the zero-based index, so c = 3
                                // gives 'D'.
                                throw new InvalidOperationException($"Wrong scructure in the LocalizationDictionary! Value '{col.ToUpperInvariant()} (MACHINE)' was excepted in the header '{(char)('A' + c)}'");
                            }

                            // A language repeated in the header keeps the column of its last pair.
                            columns[col] = c;
                        }
                    }

                    for (int r = 1; r < range.RowCount; r++)
                    {
                        var property = range[r, 0].Value?.ToString();
                        var idOriginal = range[r, 1].Value?.ToString();
                        var englishTranslation = range[r, 2].Value?.ToString();

                        // A row needs an IdOriginal and a non-null property cell. The member is
                        // then looked up by exact name only, so a property row that names no
                        // member is skipped without error.
                        if (!string.IsNullOrWhiteSpace(idOriginal) && property != null)
                        {
                            foreach (var column in columns)
                            {
                                var humanTranslation = range[r, column.Value].Value?.ToString();
                                var machineTranslation = range[r, column.Value + 1].Value?.ToString();

                                var member = typeInfo.FindMember(property, false);
                                if (member != null)
                                {
                                    var type = dataSet.FindObjectType(typeInfo);
                                    if (type == null && canCreate)
                                    {
                                        type = dataSet.FindOrCreateObjectType(typeInfo);
                                    }
                                    if (type != null)
                                    {
                                        var obj = type.FindObjectToLocalize(idOriginal);
                                        if (obj == null && canCreate)
                                        {
                                            obj = type.FindOrCreateObjectToLocalize(idOriginal);
                                        }
                                        if (obj != null)
                                        {
                                            var mem = obj.FindMember(member);
                                            if (mem == null && canCreate)
                                            {
                                                // A member created here takes the EN text as its
                                                // source value.
                                                mem = new MemberToLocalize(member, englishTranslation);
                                                obj.MembersToLocalize[member.Name] = mem;
                                            }
                                            // Blank cells become empty strings, not null, and
                                            // AddLocalization overwrites with any non-null value,
                                            // so empty cells clear translations already held for
                                            // that language.
                                            mem?.AddLocalization(column.Key, humanTranslation ?? "", machineTranslation ?? "");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Writes one worksheet per exported type and reuses the workbook's initial sheet for the
        /// first type that produces rows. Types are ordered by CLR type name, and each sheet is
        /// named by the ImportAlias if present, otherwise by that name. A type with no objects, or
        /// whose members are all excluded, gets no sheet.
        /// </summary>
        public void ExportToXlsx(DataSetToLocalize dataSet, FileInfo fileInfo)
        {
            var workbook = new Workbook
            {
                Unit = DevExpress.Office.DocumentUnit.Centimeter
            };

            // Gives each language a human column with its machine column right after it, starting
            // at D. Example: Languages {cs, de} puts cs at 3 and 4 (D, E) and de at 5 and 6 (F,
            // G).
            var emptyCol = 3;
            var languages = new Dictionary<string, int>();
            foreach (var language in Languages.OrderBy(x => x))
            {
                languages[language] = emptyCol;
                emptyCol++;
                emptyCol++;
            }

            var wsh = workbook.Worksheets[0];
            var cellStyle = workbook.Styles[BuiltInStyleId.Output];
            var englishStyle = workbook.Styles[BuiltInStyleId.Explanatory];
            foreach (var type in dataSet.ObjectsTypesToLocalize.Values.Where(x => !ExcludedTypes.Contains(x.TypeInfo.Type)).OrderBy(x => x.TypeInfo.Type.Name))
            {
                int row = 2;
                var typeName = type.TypeInfo.Type.Name;
                var alias = type.TypeInfo.FindAttribute<ImportAliasAttribute>();
                if (alias != null)
                {
                    typeName = alias.Alias;
                }

                if (!ExcludedProperties.TryGetValue(type.TypeInfo.Type, out var excludedMembers))
                {
                    excludedMembers = new HashSet<string>();
                }

                foreach (var obj in type.ObjectsToLocalize.Values)
                {
                    foreach (var mem in obj.MembersToLocalize.Values.Where(x => !excludedMembers.Contains(x.ElrivioMemberInfo.Name)))
                    {
                        // wsh is null once a previous type has filled its sheet, so a new sheet is
                        // added only when there is a row to write.
                        if (wsh == null)
                        {
                            wsh = workbook.Worksheets.Add();
                        }
                        // Setup runs on the first row of each type, because only then is the sheet
                        // not yet named for that type.
                        if (wsh.Name != typeName)
                        {
                            // Widths are in centimetres because the workbook Unit is set that way.
                            // Human columns are left unlocked, while the key, EN and machine
                            // columns are marked locked.
                            int c = 5;
                            wsh.Columns[0].Width = c;
                            wsh.Columns[0].Protection.Locked = true;
                            wsh.Columns[1].Width = c;
                            wsh.Columns[1].Protection.Locked = true;
                            wsh.Columns[2].Width = 8;
                            wsh.Columns[2].Protection.Locked = true;
                            foreach (var col in languages.OrderBy(x => x.Value))
                            {
                                wsh.Columns[col.Value].Width = c * 2;
                                wsh.Columns[col.Value].Protection.Locked = false;
                                wsh.Columns[col.Value + 1].Width = c;
                                wsh.Columns[col.Value + 1].Protection.Locked = true;
                            }
                            wsh.Name = typeName;
                            wsh["A1"].Value = "Property";
                            wsh["B1"].Value = nameof(ElrivioType.IdOriginal);
                            wsh["C1"].Value = "EN";
                            foreach (var language in languages)
                            {
                                wsh[0, language.Value].Value = language.Key.ToUpperInvariant();
                                wsh[0, language.Value + 1].Value = language.Key.ToUpperInvariant() + " (MACHINE)";
                            }
                            wsh.Rows[0].Font.Bold = true;
                            wsh.Rows[0].Protection.Locked = true;
                            wsh.Rows[0].Style = cellStyle;
                            wsh.FreezeRows(0);
                            wsh.FreezeColumns(0);
                            wsh.FreezeColumns(1);
                            wsh.FreezeColumns(2);
                        }

                        // row is the 1-based number used in A1-style addresses and starts below
                        // the header; r = row - 1 is the same row as the zero-based index for the
                        // [row, column] indexer.
                        wsh[$"A{row}"].Value = mem.ElrivioMemberInfo.Name;
                        wsh[$"A{row}"].Style = englishStyle;

                        wsh[$"B{row}"].Value = obj.IdOriginal;
                        wsh[$"B{row}"].Style = englishStyle;

                        wsh[$"C{row}"].Value = mem.Value;

                        var r = row - 1;
                        // Localizations for codes not in Languages are left out of the export.
                        foreach (var lng in mem.Localizations)
                        {
                            if (languages.TryGetValue(lng.Key, out var c))
                            {
                                wsh[r, c].Value = lng.Value.HumanTranslation;
                                wsh[r, c + 1].Value = lng.Value.MachineTranslation;
                                wsh[r, c + 1].Style = englishStyle;
                            }
                        }

                        row++;
                    }
                }

                // Releases the sheet once this type has written to it, so the next type with rows
                // gets a new sheet; a type that wrote nothing leaves wsh for the next type.
                if(wsh != null && wsh.Name == typeName)
                {
                    wsh = null;
                }
            }

            // If no type produced rows, the workbook is saved with only its initial sheet, left
            // empty.
            workbook.SaveDocument(fileInfo.FullName, DocumentFormat.Xlsx);
        }
    }
}
