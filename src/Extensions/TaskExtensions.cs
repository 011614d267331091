/*
 * Attaches an empty continuation to a task that runs only if it faults.
 */
using System.Threading.Tasks;

namespace PublicHousingApp.Extensions
{
	public static class TaskExtensions
	{
		public static void RunForget(this Task t)
		{
			t.ContinueWith(
				tResult =>
				{
				}, TaskContinuationOptions.OnlyOnFaulted);
		}
	}
}
