using System.Collections.Generic;
using System.Text;

namespace DanteFacade
{
    /// <summary>
    /// The requests in flight, found by their native request id. Callers lock it where they need
    /// several calls to agree.
    /// </summary>
    internal class RequestCollection<T> where T : Request
    {
        private readonly List<T> m_requests = new List<T>();

        public void Add(T request)
        {
            m_requests.Add(request);
        }

        public bool Remove(T request)
        {
            return m_requests.Remove(request);
        }

        public void Clear()
        {
            m_requests.Clear();
        }

        public unsafe T GetById(void* id)
        {
            return m_requests.Find(request => request.Id == id);
        }

        public uint Count
        {
            get { return (uint)m_requests.Count; }
        }

        /// <summary>
        /// A copy, so callers can cancel the requests while the collection changes.
        /// </summary>
        public List<Request> All
        {
            get { return m_requests.ConvertAll(request => (Request)request); }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(m_requests.Count).Append(" requests");
            foreach (T request in m_requests)
            {
                sb.AppendLine().Append("  ").Append(request).Append(" age ").Append(request.Age).Append(" ms");
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// A request that carries one value to set.
    /// </summary>
    public class ValueRequest<T> : RequestWithCallback<ValueRequest<T>>
    {
        private T m_value;

        public ValueRequest(T value)
        {
            m_value = value;
        }

        public T Value
        {
            get { return m_value; }
        }
    }

    public partial class Request
    {
        public bool WasSuccessful
        {
            get { return m_receivedResponse && m_result == Result.AUD_SUCCESS; }
        }
    }
}

namespace DanteFacade.Routing
{
    /// <summary>
    /// Request to set a device's latency and frames per packet.
    /// </summary>
    public class PerformanceRequest : RequestWithCallback<PerformanceRequest>
    {
    }
}
