/*
 * Reads one dashboard item: its DataSource attribute and the data members bound anywhere below it.
 * For each child element of the item, GetAllDataMemberAttributes collects that element and its
 * descendants that carry a DataMember attribute. Each becomes a DashboardDataMember; blank names
 * only set HasNullDataMember, and a repeated name keeps its first occurrence.
 */
using System.Xml;

namespace VELTETOR.Enterprise.Validation.Dashboards;

internal sealed class DashboardValidationItem {
    public string DataSource { get; }
    public List<DashboardDataMember> DataMembers { get; }
    public bool HasNullDataMember { get; }

    public DashboardValidationItem(XmlElement itemNode) {
        this.DataMembers = new List<DashboardDataMember>();

        this.DataSource = itemNode.Attributes?["DataSource"]?.InnerText;

        #region dataMembers
        if (itemNode.HasChildNodes) {
            // The item node itself is not checked for a DataMember attribute; only its children
            // and their descendants are.
            foreach (XmlElement itemNodeChild in itemNode.ChildNodes) {
                var dataMemberAttributes = this.GetAllDataMemberAttributes(itemNodeChild);
                foreach (var dataMemberAttribute in dataMemberAttributes) {
                    var dataMember = new DashboardDataMember(dataMemberAttribute);
                    if (string.IsNullOrWhiteSpace(dataMember.Name)) {
                        this.HasNullDataMember = true;
                        continue;
                    }
                    // A name bound twice keeps the first node's Expression and
                    // DateTimeGroupInterval.
                    if (!this.DataMembers.Any(x => x.Name == dataMember.Name))
                        this.DataMembers.Add(dataMember);
                }

            }

        }
        #endregion
    }
    /// <summary>
    /// Depth-first walk that returns the node itself and every descendant that has a
    /// DataMember attribute, in document order.
    /// </summary>
    private List<XmlNode> GetAllDataMemberAttributes(XmlNode node) {
        var o = new List<XmlNode>();
        if (node is not null) {
            if (node.Attributes?["DataMember"] is not null) {
                o.Add(node);
            }
            if (node.HasChildNodes) {
                foreach (XmlNode item in node.ChildNodes) {
                    o.AddRange(this.GetAllDataMemberAttributes(item));
                }
            }
        }

        return o;

    }
}
