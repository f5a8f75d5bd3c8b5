using System;

namespace VELTETOR.Enterprise.BusinessModelling.Tags
{
    /// <summary>
    /// Service zajišťující práci s tagy v rámci jednoho objektu.
    /// </summary>
    public interface ITagService : IDisposable
    {
        /// <summary>
        /// Registruje objekt <see cref="ElrivioBaseObject"/> a rozhraní <see cref="ITaggingSupported"/> jako vlastník taggů.
        /// </summary>
        /// <typeparam name="T">musí dědit z <see cref="ElrivioBaseObject"/>, a taky implementovat <see cref="ITaggingSupported"/>.</typeparam>
        /// <param name="tagOwner">vlastník taggů</param>
        void RegisterTagOwner<T>(T tagOwner) where T : ElrivioBaseObject, ITaggingSupported;

        /// <summary>
        /// Zpracuje tags event po dokončení commitu transakce.
        /// </summary>
        /// <param name="uow"></param>
        void HandleTagsOnCommitted(Xpo.IElrivioUnitOfWork uow);
    }
}
