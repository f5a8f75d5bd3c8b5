/*
 * Describes a kind of processing node: its system, input and output types, diagram shape, group,
 * and which push and pull links it allows. It also resolves a background colour from the node
 * itself, then from its group, then gray.
 */
using System;
using System.Drawing;

namespace VELTETOR.BOMES.Persistent.FactoryData
{
	public class ProcessingNodeDetail
	{

		public ProcessingNodeDetail( string code)
		{
			Code = code;
		}

		public ProcessingNodeType ProcessingNodeType { get; set; }
		public Type ProcessingNodeSystemType { get; set; }
		public Type InputType { get; set; }
		public Type OutputType { get; set; }
		public string Shape { get; set; } = "BasicShapes.Pentagon";
		public string Code { get; set; }
		public ProcessingNodeGroupDetail ProcessingNodeGroupDetail { get; set; }
		public bool CanPullFromSourceNode { get; set; }
		public bool CanSourcePushToThisNode { get; set; }
		public bool CanPushToTargetNode { get; set; }
		public bool CanTargetPullFromThisNode { get; set; }

		public Color? BackgroundColor { get; }

		/// <summary>
		/// When the node has no colour of its own, ProcessingNodeGroupDetail must be non-null,
		/// because its Color is read directly.
		/// </summary>
		public Color GetBackgroundColor()
		{
			if( BackgroundColor != null )
				return BackgroundColor.Value;

			if( ProcessingNodeGroupDetail.Color != null )
				return ProcessingNodeGroupDetail.Color.Value;

			return Color.Gray;
		}

	}

}
