/*
 * Log callback taking a MessagePriority and the message text, without an event-args object.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public delegate void LogMessageHandler(object sender, MessagePriority priority, string message);

}
