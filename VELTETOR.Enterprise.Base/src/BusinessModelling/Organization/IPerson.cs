/*
 * Joins the name, initials and IdOriginal contracts and adds UpdateName with an optional force
 * flag.
 */
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.BusinessModelling.Organization
{
    public interface IPerson : IFullyNamedPerson, INamedPerson, INamedObject, IPersonWithInitials, IIdOriginalSupported
    {
        void UpdateName(bool force = false);
    }
}
