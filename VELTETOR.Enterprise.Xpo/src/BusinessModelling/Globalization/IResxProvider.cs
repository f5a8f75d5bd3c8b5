using System.Globalization;

namespace VELTETOR.Enterprise.BusinessModelling.Globalization
{
    /// <summary>
    /// Moduly implementující toto rozhraní se registrují do XAF Generic Information,
    /// aby bylo umožnění natahování textů z resource (RESX)
    /// </summary>
    public interface IResxProvider
    {
        /// <summary>
        /// Looks up a resource string by its key, without naming a culture.
        /// </summary>
        string GetString(string key);

        /// <summary>
        /// Pokusi se přeložit daný text pomocí překladu v daném jazyce
        /// </summary>
        /// <param name="key"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        string GetString(string key, CultureInfo cultureInfo);
    }
}
