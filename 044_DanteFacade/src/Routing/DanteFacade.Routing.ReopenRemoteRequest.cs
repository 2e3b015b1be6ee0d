/*
 * Immutable request carrying a name and a managed-domain flag, both fixed at construction; the
 * flag crosses interop as a one-byte boolean.
 */
using System.Text;
using System.Runtime.InteropServices;
namespace DanteFacade.Routing
{
	public class ReopenRemoteRequest : RequestWithCallback<ReopenRemoteRequest>
	{
		string m_name;
		bool m_isInManagedDomain;
		public string Name
		{
			get
			{
				return m_name;
			}
		}
		public bool IsInManagedDomain
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_isInManagedDomain;
			}
		}
		public ReopenRemoteRequest(string name, [MarshalAs(UnmanagedType.U1)] bool isInManagedDomain)
		{
			m_name = name;
			m_isInManagedDomain = isInManagedDomain;
		}
		public override string ToString()
		{
			// The result is the base string followed by the name in brackets; for example, "Req"
			// and "Stage" give "Req[Stage]", and a null name gives "Req[]".
			StringBuilder stringBuilder = new StringBuilder(base.ToString());
            string name = m_name;
            stringBuilder.Append("[").Append(name).Append("]");
            return stringBuilder.ToString();
        }
	}
}
