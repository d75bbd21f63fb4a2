// Stand-in for the ad network's banners and full-screen ad: prints what it is asked to show or hide.
using System;

public static class AdHandler
{
	public static void showTopRightAdvert(bool topRight)
	{
		Console.WriteLine("AdHandler.showTopRightAdvert: " + topRight);
	}
	
	public static void hideAdverts()
	{
		Console.WriteLine("AdHandler.hideAdverts");
	}
	
	public static void showLargeAd()
	{
		Console.WriteLine("AdHandler.showLargeAd");
	}
}
