/*
 * Attribute flagging a ParameterId as per-channel, defaulting to true; it drives
 * IsDereferencedByChannel.
 */
using System;

namespace PRIRORA.WelveZo {
	public sealed class PerChannelAttribute : Attribute {
		public PerChannelAttribute(bool isPerChannel = true) {
			m_isPerChannel = isPerChannel;
		}

		public bool IsPerChannel {
			get {
				return m_isPerChannel;
			}
		}

		private readonly bool m_isPerChannel;
	}
}
