// Stand-in for the UniRate rate-this-app plug-in: counts events, never prompts.
public class UniRate {
	static UniRate s_instance;

	public int eventCount;

	public static UniRate Instance {
		get { return s_instance ?? (s_instance = new UniRate()); }
	}

	public void LogEvent(bool i_canPromptForRating) {
		eventCount++;
	}
}
