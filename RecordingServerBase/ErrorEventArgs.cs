namespace RecordingServerBase
{
	using System;

	public class ErrorEventArgs : EventArgs
	{
		/// <summary>
		///     Returns the context message.
		/// </summary>
		public string Message
		{
			get;
			internal set;
		}

		/// <summary>
		///     Constructors.
		/// </summary>
		public ErrorEventArgs(string message)
		{
			Message = message;
		}
	}
}
