using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib.GroupAssigners
{
	/// <summary>
	/// This is a special function group assigner that assigns a layer function group according to the layer configuration.
	/// </summary>
	/// <example>
	/// <code>
	/// var layerGroupAssigner = new LayerGroupAssigner("EmergencyStrips", AssignerRegularity.Regular, "LayeredEmergencyStrips", "EmergencyStripLayer", 0);
	/// // EmergencyStrip1..4 are put into the layered EmergencyStrips function group depending on the layer configuration
	/// </code>
	/// </example>
	public class LayerGroupAssigner
	{
	    /// <summary>
	    /// The global reference to the trace object 
	    /// </summary>
        public static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LayerGroupAssigner");
	    private readonly IEnumerable<ControlGroupId> m_controlGroupIds;
	    private readonly string m_functionGroupName;
	    private readonly IAssignerLayer m_layer;
	    /// <summary>
	    /// Every generated control group id uses index 0.
	    /// </summary>
	    private const int m_controlGroupIndex = 0;
	    private const int m_functionGroupIndex = 0;
	    private readonly int m_layerStartIndex;
	    private readonly AutoResetEvent m_updateEvent;

	    /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="controlGroupName">Name of the control type.</param>
        /// <param name="controlGroupRegularity">The regularity of the control type.</param>
        /// <param name="functionGroupName">Name of the layered function type that will be assigned.</param>
        /// <param name="layerName">Name of the layer.</param>
        /// <param name="layerStartIndex">Starting index of the layer (the highest priority layer will be put in this, others will be put after).</param>
        /// <param name="minControlGroupRegular">Minimum value for regular number of the control group</param>
        /// <param name="maxControlGroupRegular">Maximum value for regular number of the control group</param>
        public LayerGroupAssigner([NotNull] string controlGroupName,
													 AssignerRegularity controlGroupRegularity,
													 [NotNull] string functionGroupName,
													 [NotNull] string layerName,
													 int layerStartIndex = 0,
													 int? minControlGroupRegular = null,
													 int? maxControlGroupRegular = null)
		{
		    m_updateEvent = new AutoResetEvent(false);
			PriroraAssert.Assert(!string.IsNullOrEmpty(controlGroupName));

			m_functionGroupName = functionGroupName;
			m_layerStartIndex = layerStartIndex;

			if (minControlGroupRegular == null)
				minControlGroupRegular = controlGroupRegularity.Min();
			if (maxControlGroupRegular == null)
				maxControlGroupRegular = controlGroupRegularity.Max();

			// This builds one control group id per regular from min to max inclusive. For example,
			// min 1 and max 4 give four ids with regulars 1..4. A min greater than max plus one
			// makes Range throw ArgumentOutOfRangeException.
			m_controlGroupIds = Enumerable.Range(minControlGroupRegular.Value, 1+maxControlGroupRegular.Value-minControlGroupRegular.Value).Select(regular => new ControlGroupId(controlGroupName, controlGroupRegularity, regular, m_controlGroupIndex));

			var thread = new Thread(AssignThread) { IsBackground = true,Name = $"LayerGroupAssigner {controlGroupName} Assign Thread"};
			// The thread waits until RequestUpdate signals it, which first happens at the end of
			// this constructor.
			thread.Start();

			m_layer = Singleton<LayerManager>.Instance.GetLayer(layerName);
			// With an unknown layer, every update clears all the control groups.
			if (m_layer == null)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "Unknown layer {0}", layerName);
			}
			else
			{
				m_layer.OnLayerChanged += LayerChanged;
			}

			RequestUpdate();
		}
		
		private void LayerChanged(int fromIndex, int toIndex)
		{
			// Updates run only for moves whose source is within start..start+count (inclusive) and
			// whose target is at or after start, or is Top.
			if (fromIndex <= m_layerStartIndex + m_controlGroupIds.Count())
			{
				if (toIndex >= m_layerStartIndex || toIndex == LayerManager.Top)
				{
					RequestUpdate();
				}
			}
		}

		private void RequestUpdate()
		{
			m_updateEvent.Set();
		}

		private void AssignThread()
		{
			ThreadManager.Add();
			while (m_updateEvent.WaitOne())
			{
				try
				{
					// Control group k reads layer entry start+k. For example, start 2 with four
					// groups reads layer indices 2..5.
					int layerIndex = m_layerStartIndex;
					foreach (ControlGroupId controlGroupId in m_controlGroupIds)
					{
						int regular;
						AssignerRegularity regularity;
						// A failed lookup or a None regularity clears the control group instead of
						// assigning to it.
						if (m_layer != null && m_layer.GetRegular(layerIndex, out regular, out regularity) && regularity != AssignerRegularity.None)
						{
							Singleton<GroupManager>.Instance.Assign(controlGroupId, new FunctionGroupId(m_functionGroupName, regularity, regular, 0));
						}
						else
						{
							Singleton<GroupManager>.Instance.AssignNoFunctions(controlGroupId);
						}
						layerIndex++;
					}
				}
				catch (Exception exception)
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, exception.Message);
				}
			}
		}
	}
}
