using System;

namespace AllShare.Media.DirectShow.MediaPlayers
{
	/// <summary>
	/// Provide the event arguments for the MediaFailed event.
	/// </summary>
	public class MediaFailedEventArgs : EventArgs
	{
		/// <summary>
		/// MediaFailedEventArgs 생성자
		/// </summary>
		/// <param name="message">에러 메시지</param>
		/// <param name="exception">발생한 예외</param>
		public MediaFailedEventArgs (string message, Exception exception)
			: this (message, exception, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the MediaFailedEventArgs class.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="exception">The exception that has been thrown.</param>
		/// <param name="errorcode">The error code.</param>
		public MediaFailedEventArgs (string message, Exception exception, uint errorcode)
		{
			// The two-argument constructor passes 0 here, so an ErrorCode of 0 means no code was
			// given.
			Message = message;
			Exception = exception;
			// Kept as uint so that native result codes with the high bit set hold their exact bit
			// pattern.
			ErrorCode = errorcode;
		}

		#region public properties

		/// <summary>
		/// The exception that has been thrown.
		/// </summary>
		public Exception Exception { get; protected set; }

		/// <summary>
		/// An error message that describes the problem
		/// </summary>
		public string Message { get; protected set; }

		/// <summary>
		/// The error code.
		/// </summary>
		public uint ErrorCode { get; protected set; }
		#endregion
	}
}
