/*
 * Models a member's text for translation. MemberToLocalize keeps the source value and, per
 * language code, a LocalizationValue holding human and machine text. ObjectToLocalize groups the
 * members of one record by name under its IdOriginal.
 */
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xpo.Globalization.Data
{
    public class LocalizationValue
    {
        public string HumanTranslation { get; set; }
        public string MachineTranslation { get; set; }

        /// <summary>
        /// Human text that is only whitespace counts as missing; the machine text is then returned
        /// as is, which may be null or empty.
        /// </summary>
        public string GetLocalization()
        {
            if (!string.IsNullOrWhiteSpace(HumanTranslation))
            {
                return HumanTranslation;
            }

            return MachineTranslation;
        }
    }

    public class MemberToLocalize : IElrivioMemberInfoProvider
    {
        public ElrivioMemberInfo ElrivioMemberInfo { get; }
        public string Value { get; set; }
        /// <summary>
        /// Keyed by the language code exactly as given; the spreadsheet import passes lower-case
        /// codes, so lookups must use the same case.
        /// </summary>
        public Dictionary<string, LocalizationValue> Localizations { get; }


        public MemberToLocalize(ElrivioMemberInfo memberInfo, string value)
        {
            this.ElrivioMemberInfo = memberInfo;
            Value = value;
            Localizations = new Dictionary<string, LocalizationValue>();
        }


        /// <summary>
        /// A new language entry takes both arguments as given, nulls included. For an existing
        /// entry only non-null arguments overwrite, so null keeps the old text while an empty
        /// string clears it.
        /// </summary>
        public void AddLocalization(string language, string humanTranslation = null, string machineTranslation = null)
        {
            if (!Localizations.TryGetValue(language, out var translations))
            {
                translations = new LocalizationValue() { HumanTranslation = humanTranslation, MachineTranslation = machineTranslation };
                Localizations[language] = translations;
            }
            else
            {
                if (humanTranslation != null)
                {
                    translations.HumanTranslation = humanTranslation;
                }
                if (machineTranslation != null)
                {
                    translations.MachineTranslation = machineTranslation;
                }
            }
        }
    }

    public class ObjectToLocalize
    {
        public string IdOriginal { get; set; }
        public Dictionary<string, MemberToLocalize> MembersToLocalize { get; }

        public ObjectToLocalize()
        {
            MembersToLocalize = new Dictionary<string, MemberToLocalize>();
        }

        public MemberToLocalize FindMember(string name)
        {
            if (MembersToLocalize.TryGetValue(name, out var mem))
            {
                return mem;
            }
            return null;
        }

        public MemberToLocalize FindMember(ElrivioMemberInfo memberInfo)
        {
            return FindMember(memberInfo.Name);
        }

        /// <summary>
        /// Replaces any member with the same name and returns the new instance, which has no
        /// localizations.
        /// </summary>
        public MemberToLocalize AddMember(ElrivioMemberInfo memberInfo, string value)
        {
            var mem = new MemberToLocalize(memberInfo, value);
            MembersToLocalize[memberInfo.Name] = mem;
            return mem;
        }
    }
}
