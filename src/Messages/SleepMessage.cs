/*
 * A TinyMessenger message that carries only its sender.
 */
using TinyMessenger;

namespace PublicHousingApp.Messages
{
	public class SleepMessage  : TinyMessageBase
	{
		public SleepMessage(object sender)
			: base(sender)
		{
		}
	}
}
