/*
 * Reads and writes MightThreshold mission targets as "mightThreshold" child nodes. The common
 * target data goes through InitializeBase and SaveBase, and the threshold goes in its own
 * attribute.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Missions.Serialization
{
	internal class MightThresholdLoader : MissionTargetLoader
	{
		#region Constants
		private const string RootNodeName = "mightThreshold";
        private const String ThresholdAttributeName = "threshold";
		#endregion

		/// <summary>
		/// Builds one target for each matching child node, in document order; no matching nodes
		/// gives an empty sequence.
		/// </summary>
		public override IEnumerable<MissionTarget> LoadTargets(IGraphSerializer serializer)
		{
			LinkedList<MissionTarget> result = new LinkedList<MissionTarget>();
			foreach (IGraphSerializer xmlTarget in serializer.GetChildNodes(RootNodeName))
				result.AddLast(LoadTarget(xmlTarget));
			return result;
		}

		private MissionTarget LoadTarget(IGraphSerializer serializer)
		{
			MightThreshold mightThreshold = new MightThreshold();
			InitializeBase(mightThreshold, serializer);
            // Without the attribute the threshold keeps its default. GetAttribute reads the number in
            // the invariant culture's format.
            if (serializer.HasAttribute(ThresholdAttributeName))
                mightThreshold.Threshold = serializer.GetAttribute<double>(ThresholdAttributeName, mightThreshold.Threshold);
			return mightThreshold;
		}

		/// <summary>
		/// Returns false and writes nothing when the target is not a MightThreshold. When it is
		/// one, the threshold attribute is always written.
		/// </summary>
		public override bool SaveTarget(MissionTarget target, IGraphSerializer serializer)
		{
			MightThreshold mightThreshold = target as MightThreshold;
			if (mightThreshold == null)
				return false;

			IGraphSerializer xmlItem = serializer.CreateChildNode(RootNodeName);
			SaveBase(target, xmlItem);
			xmlItem.SetAttribute(ThresholdAttributeName, mightThreshold.Threshold);
			return true;
		}
	}
}
