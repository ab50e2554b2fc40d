// Stand-in for the Adjust SDK 3.x (attribution analytics): records the launch and the tracked events.
using System.Collections.Generic;

namespace com.adjust.sdk {
	public class AdjustUtil {
		public enum AdjustEnvironment { Sandbox, Production }
		public enum LogLevel { Verbose, Debug, Info, Warn, Error, Assert }
	}
}

public static class Adjust {
	public static string appToken;
	public static readonly List<string> events = new List<string>();

	public static void appDidLaunch(string i_appToken, com.adjust.sdk.AdjustUtil.AdjustEnvironment i_environment, com.adjust.sdk.AdjustUtil.LogLevel i_logLevel, bool i_eventBuffering) {
		appToken = i_appToken;
	}

	public static void trackEvent(string i_eventToken, Dictionary<string, string> i_parameters = null) {
		events.Add(i_eventToken);
	}
}
