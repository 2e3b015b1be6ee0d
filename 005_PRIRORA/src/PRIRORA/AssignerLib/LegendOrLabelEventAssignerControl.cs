/*
 * Event control that produces one text string, raised through LegendOrLabelChanged, from either
 * prepare legends or displayed text values. Once a prepare arrives whose DisplayAs is not
 * RawTextString, the text is the prepare's legend: the longest one, or one no longer than
 * MaxLegendLength. In that mode display values no longer change the text. Otherwise the text comes
 * from TextValueEventArgs display values, and invalid output shows as an empty string. The last
 * prepare arguments are kept so a display or a length change can be judged against them.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	public class LegendOrLabelEventAssignerControl : EventAssignerControl
	{
		public LegendOrLabelEventAssignerControl(ControlId controlId, int? maxLegendLength = null) :base (controlId)
		{
			this.maxLegendLength = maxLegendLength;
		}

		public LegendOrLabelEventAssignerControl(string name, AssignerRegularity regularity, int regular, int index, int? maxLegendLength = null)
			: this(new ControlId(name, regularity, regular, index), maxLegendLength)
		{
		}

		public event EventHandler<TextValueEventArgs> LegendOrLabelChanged
		{
			add
			{
				EventHandler<TextValueEventArgs> originalHandler = TVAChanged;
				EventHandler<TextValueEventArgs> wishedHandler;
				do
				{
					wishedHandler = originalHandler;
					EventHandler<TextValueEventArgs> newHandler = (EventHandler<TextValueEventArgs>)Delegate.Combine(wishedHandler, value);
					originalHandler = Interlocked.CompareExchange(ref TVAChanged, newHandler, wishedHandler);
				} while (originalHandler != wishedHandler);
			}
			remove
			{
				EventHandler<TextValueEventArgs> originalHandler = TVAChanged;
				EventHandler<TextValueEventArgs> wishedHandler;
				do
				{
					wishedHandler = originalHandler;
					EventHandler<TextValueEventArgs> newHandler = (EventHandler<TextValueEventArgs>)Delegate.Remove(wishedHandler, value);
					originalHandler = Interlocked.CompareExchange(ref TVAChanged, newHandler, wishedHandler);
				} while (originalHandler != wishedHandler);
			}
		}

		/// <summary>
		/// Setting the limit re-raises the legend at once when the last prepare is in legend mode;
		/// a null limit selects the longest legend.
		/// </summary>
		public int? MaxLegendLength
		{
			get
			{
				return maxLegendLength;
			}
			set
			{
				maxLegendLength = value;
				PrepareEventArgs p = lastPrepareArgs;
				if (WantsUpdate(p))
					UpdateLegend(p);
			}
		}

		/// <summary>
		/// Sealed, so classes derived from this one cannot change how input is sent.
		/// </summary>
		public sealed override void Send(ValueEventArgs e)
		{
			base.Send(e);
		}

		public override void Display(ValueEventArgs e)
		{
			base.Display(e);
			if (!WantsUpdate(lastPrepareArgs))
			{
				string theString = string.Empty;
				// An invalid output shows an empty string; before any prepare the text is shown.
				if (lastPrepareArgs == null || lastPrepareArgs.OutputValid == OutputValidity.Valid)
				{
					TextValueEventArgs  txtVal = e as TextValueEventArgs ;
					if (txtVal != null)
						theString = txtVal.TxtValue;
					else
						traceSource.TraceEvent(TraceEventType.Error, "Display requires Text Value, received {0}", e.GetType());
				}

				RaiseLegendOrLabelChanged(theString);
			}
		}

		/// <summary>
		/// In raw text mode an invalid prepare clears the text immediately, without waiting for the
		/// next display value.
		/// </summary>
		public override void Prepare(PrepareEventArgs e)
		{
			base.Prepare(e);
			lastPrepareArgs = e;
			if (WantsUpdate(e))
			{
				UpdateLegend(e);
			}
			else if (e.OutputValid != OutputValidity.Valid)
			{
				RaiseLegendOrLabelChanged(string.Empty);
			}
		}

		/// <summary>
		/// Legend mode needs a prepare; null, as before the first prepare, means raw text mode.
		/// </summary>
		private bool WantsUpdate(PrepareEventArgs pv)
		{
			return pv != null && pv.DisplayAs != DisplayAs.RawTextString;
		}

		private void UpdateLegend(PrepareEventArgs pv)
		{
			if (MaxLegendLength.HasValue)
				RaiseLegendOrLabelChanged(pv.LegendNotLongerThan(MaxLegendLength.Value, false));
			else
				RaiseLegendOrLabelChanged(pv.LongestLegend());
		}

		private void RaiseLegendOrLabelChanged(string str)
		{
			RaiseLegendOrLabelChanged(new TextValueEventArgs(str));
		}

		private void RaiseLegendOrLabelChanged(TextValueEventArgs msg)
		{
			if (TVAChanged != null)
				TVAChanged(this, msg);
		}

		private EventHandler<TextValueEventArgs> TVAChanged;

		private int? maxLegendLength;

		private PrepareEventArgs lastPrepareArgs;

		private static readonly SeverityTraceSource traceSource = new SeverityTraceSource(nameof(LegendOrLabelEventAssignerControl), SourceLevels.Warning);
	}
}
