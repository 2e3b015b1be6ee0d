/*
 * Implements ISpecifiesLocalHostEnvironment explicitly, so its two properties are visible only
 * through the interface, and each throws NotSupportedException when read.
 */
using System;
using PRIRORA.IODevice;
using PRIRORA.IONet;

namespace IODevice
{
	internal abstract class AspectQueuePaneEditor : ISpecifiesLocalHostEnvironment
	{
		HostID ISpecifiesLocalHostEnvironment.LocalHostId
		{
			get { throw new NotSupportedException(); }
		}

		SampleRateStatus ISpecifiesLocalHostEnvironment.SampleRateStatus
		{
			get { throw new NotSupportedException(); }
		}
	}
}
