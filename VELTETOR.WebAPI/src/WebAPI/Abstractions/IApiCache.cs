/*
 * Contract for a loadable, resettable cache queried by entry name.
 */
namespace VELTETOR.WebAPI.Abstractions
{
    public interface IApiCache
    {
        void Load();
        void ResetCache();

        bool HasCachedData(string propertyName);
    }
}
