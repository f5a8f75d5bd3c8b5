/*
 * Pairs a display name with a language code; both come from the constructor.
 */
namespace Installer.Framework
{
    public class LanguageOption
    {
        public string Name { get; set; }
        public string Code { get; set; }

        public LanguageOption(string name, string code)
        {
            Name = name;
            Code = code;
        }
    }
}
