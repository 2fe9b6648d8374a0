
/*
 * Defines a base for background work that reports progress through log messages. A subclass
 * implements Do and calls WriteLogMessage, which forwards each message to every handler attached
 * to LogMessageReceived. Canceled is a plain flag that callers set and subclasses may read.
 */
namespace DRAVOLIA.Vision
{
	namespace Vissig
	{
		#region MessageList
		/// <summary>
		/// Pairs a priority with message text; both stay changeable after construction.
		/// </summary>
		internal class MessageItem
		{
			public MessageItem(MessagePriority priority, string message) {
				priority_ = priority;
				message_  = message;
			}

			public MessagePriority Priority {
				get {
					return priority_;
				}

				set {
					priority_ = value;
				}
			}

			public string Message {
				get {
					return message_;
				}

				set {
					message_ = value;
				}
			}

			// Implementation
			MessagePriority priority_;
			string			message_;
		}
		#endregion

		// Message handler for log messages
		public delegate void LogMessageHandler(AsyncTask caller, MessagePriority priority, string message);

		abstract public class AsyncTask
		{
			abstract public void Do();

			// Events
			public event LogMessageHandler LogMessageReceived;

			// Accessors
			public bool Canceled {
				get {
					return canceled_;
				}

				set {
					canceled_ = value;
				}
			}

			public void WriteLogMessage(MessagePriority priority, string message) {
				OnLogMessageReceived(priority, message);
			}

			// Implementation
			bool canceled_;

			protected AsyncTask() {
			}

			protected void OnLogMessageReceived(MessagePriority priority, string message) {
				// With no handler attached, the message is dropped instead of causing a
				// NullReferenceException.
				if (LogMessageReceived != null) {
					LogMessageReceived(this, priority, message);
				}
			}
		}
	}
}
