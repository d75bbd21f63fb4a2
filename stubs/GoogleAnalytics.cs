// Stand-in for the analytics service: prints each event that it is asked to record.
using System;

public static class GoogleAnalytics
{
	public static void recordEvent(string eventName)
	{
		Console.WriteLine("GoogleAnalytics.recordEvent: " + eventName);
	}
}
