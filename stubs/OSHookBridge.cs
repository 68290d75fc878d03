// Stand-in for the ad banner bridge, an ad service that is not rebuilt: it shows no ad and only
// writes one line saying that a banner was asked for.
using System;

public static class OSHookBridge {
	public static void TryToShowBanner () {
		Console.WriteLine ("(banner asked for; no ad is shown)");
	}
}
