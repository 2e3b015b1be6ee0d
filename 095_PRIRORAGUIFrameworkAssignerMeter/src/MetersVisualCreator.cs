/*
 * A single shared instance ties all meters to one meters dispatcher. It wraps a hosted visual
 * creator on that dispatcher, creates timers that tick there and builds host visuals whose content
 * is created on that dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.GUIUtils.DispatcherUtils;
using JetBrains.Annotations;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;

#pragma warning disable 649

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	[PublicAPI]
	public class MetersVisualCreator : Singleton<MetersVisualCreator>
	{
		private readonly HostedVisualCreator hostedVisualCreator;

		public MetersVisualCreator()
		{
			PriroraAssert.Assert(hostedVisualCreator == null);
			hostedVisualCreator = new HostedVisualCreator(LocalDispatchers.Instance.MetersDispatcher);
		}

		public Dispatcher MetersDispatcher => hostedVisualCreator.LocalDispatcher;

		public DispatcherTimer CreateDispatcherTimer(double tickInterval)
		{
			PriroraAssert.Assert(MetersDispatcher != null);

			// Timers run at Send priority and start at once, because IsEnabled is set. The tick
			// interval is in milliseconds, so 50 gives 20 ticks a second.
			return new DispatcherTimer(DispatcherPriority.Send, MetersDispatcher)
			{
				Interval = TimeSpan.FromMilliseconds(tickInterval),
				IsEnabled = true
			};
		}

		public HostVisual CreateHostedFrameworkElement(VisualCreatorDelegate creatingDelegate, VisualWrapper wrapper)
		{
			// The delegate builds the visual on the meters dispatcher. The returned HostVisual is
			// then placed in the caller's tree.
			return hostedVisualCreator.CreateVisualTargetHostedFrameworkElement(creatingDelegate, wrapper);
		}
	}
}
