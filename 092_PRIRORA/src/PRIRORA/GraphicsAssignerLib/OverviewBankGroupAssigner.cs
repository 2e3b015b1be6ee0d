/*
 * Keeps a bank of 16 overview control groups assigned to function groups chosen by a display
 * layer. The constructor starts a background worker and then loads a layer and bank through
 * SwapLayer. Later SwapLayer calls and the layer's change events record the current layer and its
 * offset under m_threadLock and signal an AutoResetEvent. The worker wakes, copies that snapshot,
 * and for each of the 16 slots asks the layer for a regularity and regular. It then assigns the
 * named function group, or a blank virtual group when the layer gives none.
 */
using System;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.AssignerLib;
using PRIRORA.UtilsLib;
using PRIRORA.GraphicsAssignerLib;

namespace PRIRORA.GraphicsAssignerLib
{
    public class OverviewBankGroupAssigner : BankGroupAssigner
    {
		/// <summary>
		/// Construct an OverviewBankGroupAssigner.
		/// </summary>
		/// <param name="controlGroupName">Name of the control group (e.g. a routing number).</param>
		/// <param name="functionGroupName">Name of the function group in the assignments.xml e.g. "LIU".</param>
		/// <param name="bankNum">Bank number starting at 1. </param>
		/// <param name="usePaddedLayer">If true then uses the "Overview" layer which has buttons down the side to control things like 'Record'.  If false then uses  the "OverviewNoPadding" layer with no side buttons.  Defaults to false.</param>
		public OverviewBankGroupAssigner(string controlGroupName, string functionGroupName, int bankNum, bool usePaddedLayer = false )
		{
			m_controlGroupName = controlGroupName;;
			m_functionGroupName = functionGroupName;;

			// The worker is started before SwapLayer signals. An AutoResetEvent stays set until a
			// waiter consumes it, so the first assignment is still made even if the worker has not
			// yet reached WaitOne.
			Thread thr = new Thread(AssignToBank);
			thr.IsBackground = true;
			thr.Name = string.Format("OverviewBankGroupAssigner {0} {1} Assign Bank Thread", controlGroupName, bankNum);

			ThreadManager.Add((string)null);
			thr.Start();
			SwapLayer(usePaddedLayer ? "Overview" : "OverviewNoPadding", bankNum);
		}

		#region Layers
		private IAssignerLayer OpenLayer(string name)
		{
			return name == null ? null : Singleton<LayerManager>.Instance.GetLayer(name);
		}

		void OnLayerChanged(int legend, int index)
		{
			// Reassigns only when the changed position may fall in the current 16-wide window, or
			// when index is -1. With m_layerIndex 16, legend 20 at index 16 qualifies but legend
			// 40 does not. The event is forwarded either way.
			if (legend <= m_layerIndex + 16
				&& (index>=m_layerIndex || index == -1))
			{
				SetBankHasChanged();
			}

			FireLayerChangedEvent(legend, index);
		}

		/// <summary>
		/// Returns false if this layer name is already loaded. Returns null if OpenLayer yields no
		/// layer; by then the old layer is detached and m_layer is null. Returns true once the new
		/// layer is loaded and subscribed.
		/// </summary>
		bool? LoadLayout(string layerName)
		{
			if (m_layerName == layerName)
			{
				return false;
			}

			if (m_layer != null)
			{
				m_layer.OnLayerChanged -= this.OnLayerChanged;
				if (m_layer is System.IDisposable d)
				{
					d.Dispose();
				}
			}
			m_layer = OpenLayer(layerName);
			if (m_layer == null)
			{
				return null;
			}

			m_layerName = layerName;
			m_layer.OnLayerChanged += this.OnLayerChanged;

			return true;
		}
		#endregion

		/// <summary>
		/// The layer and offset are copied together under the lock so the worker never sees a mixed
		/// pair. Several Set calls before the worker runs collapse into one pass that uses the
		/// latest copy.
		/// </summary>
		private void SetBankHasChanged()
		{
			lock (m_threadLock)
			{
				m_updateInfo.Layer = m_layer;
				m_updateInfo.LayerIndex = m_layerIndex;
			}
			m_bankAssignThreadEvent.Set();
		}
		#region Interface
		private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("OverviewBankGroupAssigner");
		private readonly String m_controlGroupName;
		private readonly String m_functionGroupName;
		private readonly Object m_threadLock = new Object();
		private readonly AutoResetEvent m_bankAssignThreadEvent = new AutoResetEvent(false);
		private static readonly FunctionGroupId m_noFunctionGroupId = new FunctionGroupId("BlankOverviewFunctions", AssignerRegularity.Virtual, 0, 0);
		private static readonly AssignerRegularity m_overviewRegularity = AssignerRegularity.Regular;
		private static readonly int m_startingIndex = 1;
		private static readonly int m_endingIndex = 16;
		private static readonly int m_overviewSignal = 0;


		private struct UpdateInfo
		{
			public IAssignerLayer Layer;
			public int LayerIndex;

			public void CopyFrom(UpdateInfo other)
			{
				this.Layer = other.Layer;
				LayerIndex = other.LayerIndex;
			}


			public string Describe()
			{
				return "Layer:" + (Layer?.ToString() ?? "Null")
					+ " LayerIndex:" + LayerIndex.ToString();
			}
		}

		// Local copies of member variables, used in the AssignToBank() thread.
		private UpdateInfo m_updateInfo;

		public void SwapLayer(string newLayerName, int? bankNum = null )
		{
			// Bank numbers start at 1 and each bank covers 16 layer positions, so bank 1 gives
			// offset 0 and bank 3 gives 32. A null bank keeps the current offset, and a null name
			// keeps the current layer.
			int newLayerIndex = (bankNum.HasValue)? (bankNum.Value-1) * 16 : m_layerIndex;
			if( newLayerName==null){newLayerName = m_layerName;}
			bool? layoutChanged = LoadLayout(newLayerName);
			bool indexChanged = false;
			if (newLayerIndex != m_layerIndex)
			{
				indexChanged = true;
				m_layerIndex = newLayerIndex;
			}
			// Nothing is reassigned when the layer could not be opened, but a changed offset still
			// raises the bank changed event below.
			if (layoutChanged != null && (indexChanged||layoutChanged.Value))
			{
				SetBankHasChanged();
			}

			if (layoutChanged != null && layoutChanged.Value)
			{
				FireLayerChangedEvent(0, -1); // -1 as index won't be applied until we fire the layer changed event which may be later,
											  // because of handshaking to the display
			}
			if (indexChanged)
			{
				FireBankChangedEvent(m_layerIndex);
			}
		}

		private void AssignToBank()
		{
			ThreadManager.Add((string)null);
			UpdateInfo update = new UpdateInfo();
			while (m_bankAssignThreadEvent.WaitOne())
			{
				try
				{
					lock (m_threadLock)
					{
						update.CopyFrom(m_updateInfo);
					}

					// i walks layer positions from the snapshot offset, while j numbers the
					// control groups 1 to 16. With LayerIndex 16, slot 1 reads position 16 and
					// slot 16 reads position 31.
					for (int i = update.LayerIndex, j = m_startingIndex; j <= m_endingIndex; j++, i++)
					{
						ControlGroupId id = new ControlGroupId(m_controlGroupName, m_overviewRegularity, j, m_overviewSignal);

						if (update.Layer!=null
							&& update.Layer.GetRegular(i, out int regular, out AssignerRegularity regularity)
							&& regularity != AssignerRegularity.NoRegularity)
						{
							FunctionGroupId functionId = new FunctionGroupId(m_functionGroupName, regularity, regular, 0);
							Singleton<GroupManager>.Instance.Assign(id, functionId);
						}
						else
						{
							Singleton<GroupManager>.Instance.Assign(id, m_noFunctionGroupId);
						}
					}
				}
				catch (Exception e)
				{
					TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, e.Message);
				}
			}
		}

		public void Show(string preamble)
		{
			Console.WriteLine(preamble + "m_controlGroupName: " + m_controlGroupName);
			Console.WriteLine(preamble + "m_functionGroupName: " + m_functionGroupName);
			Console.WriteLine(preamble + "m_updateInfo: " + m_updateInfo.Describe());
			Console.WriteLine(preamble + "BankGroupAssigner:");
			base.Show(preamble + "  ");
		}
		#endregion
	}
}
