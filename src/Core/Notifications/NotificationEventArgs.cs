/*
 * Event arguments that pass a single Notification to handlers, through a public field that can be
 * reassigned.
 */
using System;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Notifications
{
	public class NotificationEventArgs : System.EventArgs
	{
		public Notification Notification;
		
		public NotificationEventArgs(Notification notification) 
		{
			this.Notification = notification;
		}
	}
}
