/*
 * Publishes status messages like StatusMessageNotifier, but one step milder. Normal and Warning
 * readings go out as plain messages, and Error readings go out as warnings, all with short
 * duration.
 */
namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib
{
	using System;
    using System.Collections.Generic;
    using NetworkTypes;
    using NetworkTypes.MsgAssignerArgs;
	
	public class TemperedStatusMessageNotifier : HardwareHealthNotifier
	{
		private readonly NotificationStrings messages;

		public EventHandler<MsgEventArgs> m_messageEventHandler;
		
		public TemperedStatusMessageNotifier (List<NotificationFilter> filters, NotificationStrings messages) : base (filters)
		{
			this.messages = messages;
		}
		
		private void PublishMessage(MsgEventArgs message)
		{
            if (m_messageEventHandler != null)
			{
				m_messageEventHandler(this, message);
			}
		}
		
		/// <summary>
		/// Other severities publish nothing; a severity missing from messages throws at the
		/// indexer.
		/// </summary>
		protected override void Notify (SensorReading sensorReading)
		{
			NotificationSeverity severityLevel = sensorReading.Severity;
			switch (severityLevel)
			{
				case NotificationSeverity.Normal :
					PublishMessage(new MsgEventArgs(this.messages[severityLevel], StatusMessageDuration.Short));
					break;
					
				case NotificationSeverity.Warning :
					PublishMessage(new MsgEventArgs(this.messages[severityLevel], StatusMessageDuration.Short));
					break;
					
				case NotificationSeverity.Error :
					PublishMessage(new WarningMsgEventArgs(this.messages[severityLevel], StatusMessageDuration.Short));
					break;

				// No notification needed for this severity level
				default :
					break;
			}
		}
	}
}
