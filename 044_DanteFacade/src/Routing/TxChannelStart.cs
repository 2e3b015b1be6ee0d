using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace DanteFacade.Routing
{
    public unsafe abstract partial class TxChannel
    {
        protected TxChannel(IntPtr id, TraceSource traceSource)
        {
            m_id = id;
            m_traceSource = traceSource;
            m_labels = new Dictionary<int, string>();
        }

        internal override bool Invalidated
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_id == IntPtr.Zero; }
        }

        /// <summary>Reads the name and labels from the native channel.</summary>
        public override void RefreshProperties()
        {
            using (new Lock(m_lock))
            {
                if (Invalidated)
                {
                    return;
                }
                m_refreshPropertiesCount += 1u;
                if (Module1.dr_txchannel_is_stale((dr_txchannel*)m_id.ToPointer()) == 1u)
                {
                    m_foundStaleCount += 1u;
                }
                sbyte* name = Module1.dr_txchannel_get_name((dr_txchannel*)m_id.ToPointer());
                m_name = name == null ? null : new string(name);
            }
            RefreshLabels();
        }

        /// <summary>Reads the labels; LabelsChanged is raised when they differ from before.</summary>
        public void RefreshLabels()
        {
            bool changed;
            using (new Lock(m_lock))
            {
                if (Invalidated)
                {
                    return;
                }
                dr_txchannel* channel = (dr_txchannel*)m_id.ToPointer();
                Dictionary<int, string> labels = new Dictionary<int, string>();
                ushort count = Module1.dr_txchannel_num_labels(channel);
                for (ushort i = 0; i < count && i < MaxLabels; ++i)
                {
                    labels.Add(i, new string(Module1.dr_txchannel_label_at_index(channel, i)));
                }
                changed = labels.Count != m_labels.Count || labels.Any(pair => !m_labels.TryGetValue(pair.Key, out string label) || label != pair.Value);
                lock (m_labels)
                {
                    m_labels.Clear();
                    foreach (KeyValuePair<int, string> pair in labels)
                    {
                        m_labels.Add(pair.Key, pair.Value);
                    }
                }
            }
            if (changed)
            {
                raise_LabelsChanged(this, EventArgs.Empty);
            }
        }

        public bool HasNameOrLabel(string name)
        {
            using (new Lock(m_lock))
            {
                return name == m_name || m_labels.ContainsValue(name);
            }
        }

        /// <summary>Adds the request's string as a label of the channel.</summary>
        protected void SetLabel(ApplyStringRequest request)
        {
            Result result;
            using (new Lock(m_lock))
            {
                using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
                {
                    result = Invalidated ? Result.AUD_DR_ERR_INVALID_HANDLE
                        : (Result)Module1.dr_txchannel_add_label((dr_txchannel*)m_id.ToPointer(), context.marshal_as(request.String ?? string.Empty));
                }
            }
            request.ProcessResponse(result);
        }

        /// <summary>Removes the channel's labels.</summary>
        protected void RemoveLabel(BlankRequest request)
        {
            Result result;
            using (new Lock(m_lock))
            {
                result = Invalidated ? Result.AUD_DR_ERR_INVALID_HANDLE : (Result)Module1.dr_txchannel_remove_labels((dr_txchannel*)m_id.ToPointer());
            }
            request.ProcessResponse(result);
        }
    }
}
