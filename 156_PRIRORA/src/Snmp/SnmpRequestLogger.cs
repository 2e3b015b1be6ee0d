using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Pipeline;
using PRIRORA.Severity;


namespace Snmp
{
    /// <summary>
    /// Logs each SNMP request as one verbose line when verbose tracing is switched on.
    /// </summary>
    internal class SnmpRequestLogger : ILogger
    {
        /// <summary>
        /// The trace source used for logging. See app.config for <see cref="SeverityTraceSource"/>.
        /// </summary>
        private readonly SeverityTraceSource traceSource;

        /// <summary>
        /// Placeholder for absent fields so the space-separated columns keep their positions.
        /// </summary>
        private const string emptyValue = "-";

        internal SnmpRequestLogger(SeverityTraceSource traceSource)
        {
            this.traceSource = traceSource;
        }

        public void Log(ISnmpContext context)
        {
            // Checking the switch first skips building the formatted string when verbose tracing
            // is off.
            if (this.traceSource.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                this.traceSource.TraceEvent(TraceEventType.Verbose, 0, FormatContext(context));
            }
        }

        /// <summary>
        /// Returns a string corresponding to the SNMP request context for logging.
        /// </summary>
        /// <param name="context">The SNMP request context.</param>
        /// <returns>The string of the SNMP request context.</returns>
        /// <remarks>Uses character-delimited values so that it can be imported into a spreadsheet.</remarks>
        private static string FormatContext(ISnmpContext context)
        {
            // Ten space-separated fields; a value containing spaces, such as the timestamp, spans
            // several columns when imported.
            return string.Format(
                "{0} {1} {2} {3} {4} {5} {6} {7} {8} {9}",
                DateTime.UtcNow,			//timestamp
                context.Binding.Endpoint.Address,	//device address
                context.Request.TypeCode() == SnmpType.Unknown
                    ? emptyValue
#pragma warning disable 612
                    : context.Request.TypeCode().ToString(), //request type
#pragma warning restore 612
                FormatVariables(context.Request.Pdu().Variables),	//requested OIDs
                context.Binding.Endpoint.Port,	//device IP Port
                context.Request.Parameters.UserName,	//username, if supplied
                context.Sender.Address,	//source of SNMP request
                context.Response == null ? emptyValue : context.Response.Pdu().ErrorStatus.ToErrorCode().ToString(),	//response error status
                context.Request.Version,		//SNMP Version
                DateTime.Now.Subtract(context.CreatedTime).TotalMilliseconds);	//elapsed time
        }
        
        /// <summary>
        /// Returns a string of OID identifiers in the given collection.
        /// </summary>
        /// <param name="variables">The collection of variables.</param>
        /// <returns>The semi-colon separated OIDs of the collection.</returns>
        private static string FormatVariables(ICollection<Variable> variables)
        {
            // An empty variable list logs as the placeholder instead of an empty field.
            if (variables.Count == 0)
            {
                return emptyValue;
            }

            StringBuilder stringBuilder = new StringBuilder();
            foreach (var variable in variables)
            {
                // Each OID is followed by a semicolon, such as "1.3.6.1.2.1.1.3.0;".
                stringBuilder.AppendFormat("{0};", variable.Id);
            }

            if (stringBuilder.Length > 0)
            {
                // Drops the trailing semicolon after the last OID.
                stringBuilder.Length -= 1;
            }

            return stringBuilder.ToString();
        }
    }
}
