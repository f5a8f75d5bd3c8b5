/*
 * Lets a persistent object supply the title and body of its diagram tooltip.
 */
namespace VELTETOR.BOMES.Persistent.UserInterface.Diagrams;

public interface IDiagramPersistentObject {
	string GetTooltipTitle();
	string GetTooltipContent();
}
