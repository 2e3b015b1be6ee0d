/*
 * Exposes one matrix's output channels as an IAssignerLayer whose elements are the PerMatrixChan
 * paths, in the order the assigner last sent them. The constructor subscribes two per-locality
 * controls to the matrix's "OutputChannels" and "NumInputs" assignments at the Graphics location.
 * Each update replaces the stored path list or input count and then raises OnMatrixReconfigured
 * with the matrix number. NumOutputs, GetElementAt, GetLastRegular and IndexOfRegular all read
 * that one list, which is rebuilt in place rather than swapped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.GraphicsAssignerLib.Layers;
using System.Threading;

using AssignerRegularity = PRIRORA.NetworkTypes.AssignerRegularity;

namespace PRIRORA.GraphicsAssignerLib
{
    public class MatrixLayer : IAssignerLayer
    {
        static readonly SeverityTraceSource SourceObject = new SeverityTraceSource("MatrixLayer");

        public delegate void MatrixReconfiguredDelegate(int matrixNum);

        private MatrixReconfiguredDelegate matrixReconfigured;
        /// <summary>
        /// Subscription uses a compare-and-swap loop: the handler is combined with the delegate
        /// just read and published only if the field still holds that delegate. Otherwise the loop
        /// retries with the value another thread stored, so concurrent add or remove calls never
        /// lose a handler.
        /// </summary>
        public event MatrixReconfiguredDelegate OnMatrixReconfigured {
            add { MatrixReconfiguredDelegate nextDelegate;
                MatrixReconfiguredDelegate readDelegate = matrixReconfigured;
                do { nextDelegate = readDelegate;
                    MatrixReconfiguredDelegate desired = (MatrixReconfiguredDelegate)Delegate.Combine(nextDelegate, value);
                    readDelegate = Interlocked.CompareExchange(ref matrixReconfigured, desired, nextDelegate); }
                while (readDelegate != nextDelegate); }
            // Same retry loop as add, using Delegate.Remove.
            remove { MatrixReconfiguredDelegate nextDelegate; MatrixReconfiguredDelegate readDelegate = matrixReconfigured;
                do { nextDelegate = readDelegate; MatrixReconfiguredDelegate desired = (MatrixReconfiguredDelegate)Delegate.Remove(nextDelegate, value);
                    readDelegate = Interlocked.CompareExchange(ref matrixReconfigured, desired, nextDelegate); }
                while (readDelegate != nextDelegate); }
        }

        private int matrixNum;
	    public int MatrixNum { get { return matrixNum; } private set{ matrixNum = value; } }

        private List<RegularAndRegularity> paths;
		/// <summary>
		/// Returns the live list, which OnOutputChannelsChanged clears and refills, so callers see
		/// later updates through the same reference.
		/// </summary>
		public List<RegularAndRegularity> Paths { get { return paths; }
			private set { paths = value; } }

	    private int numInputs;
		public int NumInputs { get { return numInputs; }
			private set { numInputs = value; } }

		public int NumOutputs { get { return GetNumberOfRegulars(); } }

	    /// <summary>
	    /// True until both a nonzero input count and at least one accepted PerMatrixChan path have
	    /// arrived.
	    /// </summary>
	    public bool IsEmpty { get { return NumInputs == 0 || NumOutputs == 0; } }

		public MatrixLayer(int matrixNum)
		{
		    MatrixNum = matrixNum;

			paths = new List<RegularAndRegularity>();


			AutoEventAssignerControl assigner = new AutoEventAssignerControl(
				"Matrix" + MatrixNum.ToString() + "OutputsListener",
				AssignerRegularity.PerLocality, 0, 0 );
		    assigner.DisplayChanged += OnOutputChannelsChanged;

			// Assigned as PerMatrix at this matrix number, so only this matrix's channel list
			// reaches OnOutputChannelsChanged.
			AssignerLib.Assigner.TheAssigner.AssignByName( assigner, "OutputChannels",
				AssignerRegularity.PerMatrix, MatrixNum, 0,
				AssignerFunctionLocation.Graphics );


			assigner = new AutoEventAssignerControl(
				"Matrix" + MatrixNum.ToString() + "InputsListener",
				AssignerRegularity.PerLocality, 0, 0 );
		    assigner.DisplayChanged += OnNumInputsChanged;

			AssignerLib.Assigner.TheAssigner.AssignByName( assigner, "NumInputs",
				AssignerRegularity.PerMatrix, MatrixNum, 0,
				AssignerFunctionLocation.Graphics );
		}

	    private void OnNumInputsChanged( object obj, ValueEventArgs args )
	    {
	        IntValueEventArgs intevent = args as IntValueEventArgs;
	        // Values of any other type are ignored without a trace and without raising the event.
	        if ( intevent == null )
	        {
	            return;
	        }

	        NumInputs = intevent.IntValue;
	        // Copying the delegate into a local before the null check means a handler removed on
	        // another thread cannot turn the call into a null call.
	        MatrixReconfiguredDelegate del = matrixReconfigured;
            if ( del != null )
	        {
	            del( MatrixNum );
	        }
        }

        private void OnOutputChannelsChanged( object obj, ValueEventArgs args )
	    {
	        PathListValueEventArgs pathEvent = args as PathListValueEventArgs;
	        if ( pathEvent == null )
	        {
	            return;
	        }

	        // The list is rebuilt from scratch, and IDs of other regularities are traced and
	        // dropped. Element indexes therefore count only accepted paths, e.g. IDs [chan 3,
	        // other, chan 5] yield elements 0 and 1.
	        paths.Clear();
	        foreach ( PathListValueEventArgs.PathId path in pathEvent.PathIds )
	        {
	            if ( path.Regularity == AssignerRegularity.PerMatrixChan )
	            {
	                paths.Add( new RegularAndRegularity( path.Regularity, path.Regular ) );
	            }
	            else
	            {
	                SourceObject.TraceEvent( TraceEventType.Error, 0, "MatrixLayer {0} received non-PerMatrixChan path ID {1} {2}",
	                    MatrixNum, path.Regularity, path.Regular );
	            }
	        }

	        // The event fires even when every ID was rejected, leaving an empty layer.
	        MatrixReconfiguredDelegate del = matrixReconfigured;
	        if ( del != null )
	        {
	            del( MatrixNum );
	        }
	    }

	    public bool GetRegular(int index, out int regular, out AssignerRegularity regularity)
		{
			LayerElementFlagEnum flags; // not used
			return GetElementAt(index, out regular, out regularity, out flags);
		}

		/// <summary>
		/// Out-of-range indexes, negatives included, give Reserved, regular 0 and false, and the
		/// flag is None in every case.
		/// </summary>
		public bool GetElementAt(int index, out int regular, out AssignerRegularity regularity, out LayerElementFlagEnum elementFlag)
		{
			elementFlag = LayerElementFlagEnum.None;

			if (index < 0 || index >= paths.Count)
			{
				regularity = AssignerRegularity.Reserved;
				regular = 0;
				return false;
			}

			regularity = paths[index].Regularity;
			regular = paths[index].Regular;

			return true;
		}

		public int GetNumberOfRegulars()
		{
			return paths.Count;
		}

		public bool GetLastRegular(out int regular, out AssignerRegularity regularity)
		{
			if (paths.Count == 0)
			{
				regularity = AssignerRegularity.Reserved;
				regular = 0;
				return false;
			}

			int last = paths.Count - 1;

			regularity = paths[last].Regularity;
			regular = paths[last].Regular;

			return true;
		}
		public int IndexOfRegular(int index, int regular, AssignerRegularity regularity)
		{
			// A negative start is clamped to 0 and the scan is linear from there, e.g. start 2
			// skips matches at 0 and 1. It returns -1 when nothing matches.
			for (int i = (index < 0 ? 0 : index); i < paths.Count; ++i)
			{
				if (paths[i].Regularity == regularity && paths[i].Regular == regular)
				{
					return i;
				}
			}
			return -1;
		}

		// not used
		public event LayerChangeDelegate OnLayerChanged { add { } remove { } }
		public int GetNumberOfFunctionIndexes() { return -1; }
		/// <summary>
		/// These accessors discard the handler, so subscribers to these events are never called.
		/// </summary>
		public event ResetStartIndexDelegate OnResetStartIndex { add { } remove { } }
		public event SetStartIndexDelegate OnSetStartIndex { add { } remove { } }
	}
}
