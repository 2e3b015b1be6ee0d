/*
 * Turns readings that pass the filters into short-duration status messages raised on
 * m_messageEventHandler. The message class follows the severity: Normal sends a plain
 * MsgEventArgs, Warning a WarningMsgEventArgs and Error an ErrorMsgEventArgs. Only the severity's
 * text is sent, not the sensor value.
 */
namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib
{
	using System;
	using System.Collections.Generic;
	using NetworkTypes;
	using NetworkTypes.MsgAssignerArgs;

    public class StatusMessageNotifier : HardwareHealthNotifier
	{
		private readonly NotificationStrings messages;

		public EventHandler<MsgEventArgs> m_messageEventHandler;

		public StatusMessageNotifier(List<NotificationFilter> filters, NotificationStrings messages)
			: base(filters)
		{
			this.messages = messages;
		}

		/// <summary>
		/// With no subscribers, the message is simply dropped.
		/// </summary>
		private void PublishMessage(MsgEventArgs message)
		{
			if(m_messageEventHandler != null)
			{
				m_messageEventHandler(this, message);
			}
		}
		/// <summary>
		/// Any other severity publishes nothing. A severity that has no entry in messages makes the
		/// indexer throw before anything is published.
		/// </summary>
		protected override void Notify(SensorReading sensorReading)
		{
			NotificationSeverity severityLevel = sensorReading.Severity;
			switch( severityLevel )
			{
				case NotificationSeverity.Normal :
					PublishMessage
                        (
						new MsgEventArgs
                            (
                            this.messages[ severityLevel ],
                            StatusMessageDuration.Short
							)
                        );
					break;

				case NotificationSeverity.Warning :
					PublishMessage
                        (
						new WarningMsgEventArgs
                            (
                            this.messages[ severityLevel ],
                            StatusMessageDuration.Short
                            )
                        );
					break;

				case NotificationSeverity.Error :
					PublishMessage
                        (
						new ErrorMsgEventArgs
                            (
                            this.messages[ severityLevel ],
                            StatusMessageDuration.Short
                            )
                        );
					break;

				// No notification needed for this severity level
				default :
					break;
			}
		}
	}
}
