using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AudioServer.SystemCapabilities
{
    /// <summary>
    /// The system model the audio server runs as (reached through <c>Singleton&lt;SystemModel&gt;</c>). It is
    /// <see cref="Model.Unspecified"/> until a model is set; setting another model tells the server's
    /// components through <see cref="ModelChanged"/>.
    /// </summary>
    public sealed class SystemModel
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SystemModel", SourceLevels.Information);

        private readonly object m_lock = new object();
        private Model m_currentModel = Model.Unspecified;

        private SystemModel()
        {
        }

        /// <summary>Raised after the model has changed, on the thread that set it.</summary>
        public event EventHandler ModelChanged;

        public Model CurrentModel
        {
            get
            {
                lock (m_lock)
                {
                    return m_currentModel;
                }
            }
        }

        /// <summary>Sets the model; setting the current model again changes nothing and raises nothing.</summary>
        public void SetModel(Model model)
        {
            Model previous;
            lock (m_lock)
            {
                if (m_currentModel == model)
                {
                    return;
                }
                previous = m_currentModel;
                m_currentModel = model;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, "System model changed from {0} to {1}.", previous, model);
            ModelChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
