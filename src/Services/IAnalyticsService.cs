/*
 * Records page views, exceptions with a fatal flag, and categorised events, and can be switched on
 * or off asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace PublicHousingApp.Services
{
	public interface IAnalyticsService
	{
		void SetPageView(string name);
		void SetException(string message, bool isFatal);
		void SetException(Exception ex, bool isFatal = false);
		void TrackEvent(string category, string action = "", string label = "");
		Task SetIsEnabled(bool enabled);
	}
}
