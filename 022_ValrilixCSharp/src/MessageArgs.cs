/*
 * Event data carrying one text message, fixed once the constructor sets it.
 */
using System;

namespace ValrilixCSharp
{
	public class MessageArgs : EventArgs
	{
		public string Message
		{
			get;
			private set;
		}

		public MessageArgs(string message)
		{
			this.Message = message;
		}
	}
}
