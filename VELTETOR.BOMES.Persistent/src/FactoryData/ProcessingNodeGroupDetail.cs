/*
 * Holds a group's code and an optional color, where null means no color was given.
 */
using System.Drawing;

namespace VELTETOR.BOMES.Persistent.FactoryData
{
    public class ProcessingNodeGroupDetail
    {
        public ProcessingNodeGroupDetail(string code, Color? color = null)
        {
            Code = code;
            Color = color;
        }
        
        public string Code { get; set; }
        
        public Color? Color { get; set; }
    }
}
