/*
 * Pairs a diagram persistent object with a message about it. Both are set in the constructor, and
 * nothing in the class changes them afterward.
 */
using VELTETOR.BOMES.Persistent.UserInterface.Diagrams;

namespace VELTETOR.BOMES.Persistent.FactoryData
{
    public class BrokenBoardRule
    {
        public IDiagramPersistentObject AffectedDiagramPersistentObject { get; private set; }
        public BrokenBoardRule(IDiagramPersistentObject item, string message)
        {
            AffectedDiagramPersistentObject = item;
            Message = message;
        }

        public string Message { get; }
    }
}
