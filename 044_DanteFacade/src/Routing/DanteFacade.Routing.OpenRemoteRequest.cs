/*
 * Immutable request holding a name and a managed-domain flag, both set once by the constructor and
 * exposed read-only.
 */
using System.Text;
using System.Runtime.InteropServices;
namespace DanteFacade.Routing
{
	public class OpenRemoteRequest : RequestWithCallback<OpenRemoteRequest>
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
		public OpenRemoteRequest(string name, [MarshalAs(UnmanagedType.U1)] bool isInManagedDomain)
		{
			m_name = name;
			m_isInManagedDomain = isInManagedDomain;
		}
		public override string ToString()
		{
			// Appends the name in brackets to the base text; for example, base "Req" and name
			// "Amp" give "Req[Amp]", and a null name gives "Req[]".
			StringBuilder stringBuilder = new StringBuilder(base.ToString());
            string name = m_name;
            stringBuilder.Append("[").Append(name).Append("]");
			return stringBuilder.ToString();
		}
	}
}
