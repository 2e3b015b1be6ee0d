using System;
using System.Diagnostics;
using PRIRORA.OfflineConfig.Network.Data;
using PRIRORA.Severity;

namespace PRIRORA.OfflineConfig.Network.Serializers
{
    /// <summary>
    /// Turns a client's configuration data into the <see cref="Memento"/> the offline config service files, and
    /// back, in the form it is given. Data that cannot be read back gives null (the default), not an exception.
    /// </summary>
    public sealed class MementoSerializer
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MementoSerializer", SourceLevels.Warning);

        private readonly IMementoFormat m_format;

        public MementoSerializer(IMementoFormat format)
        {
            m_format = format;
        }

        public Memento Serialize<T>(T data)
        {
            return new Memento(m_format.Serialize(typeof(T), data));
        }

        public T Deserialize<T>(Memento memento)
        {
            if (memento?.DataBytes == null)
            {
                return default(T);
            }
            try
            {
                return (T)m_format.Deserialize(typeof(T), memento.DataBytes);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Deserialize: cannot read {0} from the memento: {1}", typeof(T).Name, e.Message);
                return default(T);
            }
        }
    }
}
