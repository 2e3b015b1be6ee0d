/*
 * Recognizes sources on the local host and reports them under the type "Local" with an empty id
 * and name. GetSource accepts a local address whose sub-host is not Video0 or Video1, or whose
 * redirector original domain has that same address. Any other address yields null with no error,
 * so the other translators can claim it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.ConsoleIO;
using PRIRORA.IONet;
using PRIRORA.Severity;

namespace PatchRouting
	{
	internal class LocalSourceTranslator : IPatchSourceTranslator
		{
		#region SeverityTraceSource
		private static readonly SeverityTraceSource m_eventLogSource = new SeverityTraceSource("ConsoleChannelSourceTranslator");
		#endregion
		#region Fields
		private const string Type = "Local";
		private readonly SubHostID[] m_supportedDevices = { SubHostID.Video0, SubHostID.Video1 };
		#endregion
		#region FunctionConverter interface implementation
		public string[] DeviceTypes
			{
			get
				{
				return new[] { Type };
				}
			}

		public PatchSource GetSource(Address source, out string error)
			{
			error = null;
			if (source.HostID.Equals(NetManager.Instance.LocalId))
				{
				// The double cast maps the address's sub-host value onto SubHostID for the
				// membership test against the supported devices.
				if (!m_supportedDevices.Contains((SubHostID)(int)source.SubHost) || NetManager.Instance.Domains.Redirector.GetOriginalDomain(source).Address.Equals(source))
					{
					return new PatchSource(string.Empty, string.Empty, Type);
					}
				}
			return null;
			}

		public Address? GetSourceAddress(PatchSource source, out string error)
			{
			error = null;
			string[] sNames = DeviceTypes;
			if (!sNames.Contains(source.Type))
				{
				m_eventLogSource.TraceEvent(TraceEventType.Information, 0, "Device Type not supported (Type: \"{0}\")", source.Type);
				return null;
				}
			return null;
			}
		#endregion
		}
	}
