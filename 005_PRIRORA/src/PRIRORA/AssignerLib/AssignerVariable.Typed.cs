/*
 * Keeps a typed value in step with the assigner in one of two modes chosen at construction. In
 * local mode, each name shares one registered function from a static table; the function's
 * PageReady feeds SetValue, and setting Value pushes the value to its displays. In the other mode,
 * a one-shot control is assigned by name to that function at the given location. The control's
 * display changes update the value, and its prepare changes re-send a locally set value on a
 * background task. The m_ID lock guards m_Value and m_IsSet, and SetValue raises OnValueChanged
 * with the variable's name.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    public class AssignerVariable<T> : AssignerVariable
    {
        /// <summary>
        /// Backing delegate for OnValueChanged; the add and remove accessors update it with
        /// compare-and-swap loops instead of a lock.
        /// </summary>
        private AssignerVariableValueChanged<T> onValueChanged;

        /// <summary>
        /// Lock object guarding m_Value and m_IsSet; it is never exposed, so no outside code can
        /// take it.
        /// </summary>
        private readonly object m_ID = new object();
        private readonly string m_Name;
        private readonly global::Assigner.AssignerVariableFunction<T> m_Function;
        private readonly AutoEventAssignerControl m_Control;
        private T m_Value;
        /// <summary>
        /// Becomes true only through the Value setter, never through SetValue, so values that
        /// arrive from the function or control are not re-sent on prepare.
        /// </summary>
        private bool m_IsSet;

        public AssignerVariable(string name, AssignerFunctionLocation location)
        {
            m_Name = name;
            var functionName = name + "_Function";

            if (location == AssignerFunctionLocation.Local)
            {
                // The static table is keyed by the bare name, so the first local variable with a
                // name creates the function and later ones reuse it.
                if (!AssignerVariable.s_assignerFunctions.ContainsKey(name))
                {
                    var assignerFunction = new global::Assigner.AssignerVariableFunction<T>(functionName,
                                                                                 0,
                                                                                 AssignerRegularity.Periodic,
                                                                                 0);
                    AssignerVariable.s_assignerFunctions.Add(name, assignerFunction);
                }
                // The as-cast yields null if the registered function was made for a different T;
                // the variable then neither subscribes nor sends.
                m_Function = AssignerVariable.s_assignerFunctions[name] as global::Assigner.AssignerVariableFunction<T>;
                if (m_Function != null)
                {
                    m_Function.PageReady += SetValue;
                    // Seeds the value from the function's last displayed value so a newly created
                    // variable starts current; m_IsSet stays false, and a payload that is not a T
                    // throws InvalidCastException here.
                    if ((m_Function.LastDisplayedValue as GenericValueEventArgs) != null)
                    {
                        m_Value = (T) ((GenericValueEventArgs) m_Function.LastDisplayedValue).Value;
                    }
                }
            }
            else
            {
                m_Control = new AutoEventAssignerControl(name + "_Control",
                                                                         AssignerRegularity.OneShot,
                                                                         0,
                                                                         0);
                m_Control.DisplayChanged += ControlDisplayChanged;
                m_Control.PrepareChanged += ControlPrepareChanged;

                // Connects the control to the function named name plus "_Function" at the
                // requested location.
                Assigner.TheAssigner.AssignByName(m_Control,
                                                  functionName,
                                                  AssignerRegularity.Periodic,
                                                  0,
                                                  0,
                                                  location);
            }
            // Registers the instance in the base class's list regardless of mode.
            AssignerVariable.AddToList(this);
        }

        /// <summary>
        ///    Occurs when [on value changed].
        /// </summary>
        public event AssignerVariableValueChanged<T> OnValueChanged
        {
            add
            {
                AssignerVariableValueChanged<T> expected = onValueChanged;
                AssignerVariableValueChanged<T> initializedField;

                // Retry loop: combine onto the snapshot, then swap it in only if the field still
                // equals that snapshot. For example, if another thread adds a handler between the
                // read and the swap, CompareExchange returns the newer delegate and the loop
                // combines again.
                do
                {
                    initializedField = expected;
                    AssignerVariableValueChanged<T> desired = (AssignerVariableValueChanged<T>) Delegate.Combine(
                                                                                                                  initializedField,
                                                                                                                  value);
                    expected = System.Threading.Interlocked.CompareExchange(ref onValueChanged, desired,
                                                                            initializedField);
                } while (expected != initializedField);
            }
            remove
            {
                AssignerVariableValueChanged<T> expected = onValueChanged;
                AssignerVariableValueChanged<T> initializedField;

                // Same compare-and-swap retry as add, using Delegate.Remove on each fresh
                // snapshot.
                do
                {
                    initializedField = expected;
                    AssignerVariableValueChanged<T> desired = (AssignerVariableValueChanged<T>) Delegate.Remove(
                                                                                                                  initializedField,
                                                                                                                  value);
                    expected = System.Threading.Interlocked.CompareExchange(ref onValueChanged, desired,
                                                                            initializedField);
                } while (expected != initializedField);
            }
        }

        /// <summary>
        /// Prints state line by line, indenting the nested function or control dump by four more
        /// spaces.
        /// </summary>
        protected override void Show(string preamble)
        {
            Console.WriteLine("{0}Name:\"{1}\"", preamble, m_Name);
            Console.WriteLine("{0}Value:{1}", preamble, m_Value);
            Console.WriteLine("{0}Value Set:{1}", preamble, m_IsSet);

            if (m_Function != null)
            {
                Console.WriteLine("{0}Function:", preamble);
                m_Function.Show(preamble + "    ");
            }
            if (m_Control != null)
            {
                Console.WriteLine("{0}Control:", preamble);
                m_Control.Show(preamble + "    ");
            }
        }

        public T Value
        {
            get
            {
                lock (m_ID)
                {
                    s_trace.TraceEvent(TraceEventType.Information,
                                        0,
                                        "AssignerVariable \"{0}\" returning {1}",
                                        m_Name,
                                        m_Value);
                    return m_Value;
                }
            }
            set
            {
                // The value and flag are stored under the lock, but sending happens after the lock
                // is released.
                lock (m_ID)
                {
                    m_Value = value;
                    m_IsSet = true;
                }
                // Local mode sends to the function's displays and returns, so the control branch
                // runs only when no function is held.
                if (m_Function != null)
                {
                    m_Function.SendToDisplays(new GenericValueEventArgs(value));
                    return;
                }
                if (m_Control != null)
                {
                    m_Control.Send(new GenericValueEventArgs(value));
                }
            }
        }

        /// <summary>
        ///    Controls the prepare changed.
        /// </summary>
        private void ControlPrepareChanged(object sender, PrepareEventArgs args)
        {
            bool valuedSet;

            // Reads the flag under the lock and sends nothing until Value has been set at least
            // once.
            lock (m_ID)
            {
                valuedSet = m_IsSet;
            }
            if (valuedSet)
            {
                // Sends on a thread-pool task, so this handler returns without waiting for Send.
                Task.Run((Action) SendValueTask);
            }
        }

        private void SendValue()
        {
            // Reads through the Value property, so it takes the lock and traces like any other
            // read.
            m_Control.Send(new GenericValueEventArgs(Value));
        }

        private void ControlDisplayChanged(object sender, ValueEventArgs args)
        {
            // Arguments that are not GenericValueEventArgs are ignored; a payload that is not a T
            // throws on the cast below.
            GenericValueEventArgs argsG = args as GenericValueEventArgs;

            if (argsG != null)
            {
                SetValue((T) argsG.Value);
            }
        }

        /// <summary>
        /// Updates the value under the lock but calls handlers outside it, passing the name and the
        /// new value; m_IsSet is left unchanged.
        /// </summary>
        private void SetValue(T value)
        {
            lock (m_ID)
            {
                m_Value = value;
            }
            s_trace.TraceEvent(TraceEventType.Information,
                                0,
                                "AssignerVariable \"{0}\" SetValue called with {1}",
                                m_Name,
                                value);
            if (onValueChanged != null)
            {
                s_trace.TraceEvent(TraceEventType.Information,
                                    0,
                                    "    - and calling OnValueChanged...");
                onValueChanged(m_Name, value);
            }
        }

        private void SendValueTask()
        {
            try
            {
                // Names the worker thread for diagnostics; the finally block clears the name even
                // when SendValue throws.
                ThreadManager.AddAndSetDebugName("AssignerVariable.SendValue");
                SendValue();
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ControlPrepareChanged: {0}", ex);
                // Errors are always traced, but only rethrown when the process is configured so
                // that unhandled exceptions terminate it.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
    }
}
