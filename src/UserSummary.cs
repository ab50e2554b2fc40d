/*
 * Plain data for one friend, plus a wrapper list stored in Context.
 */
using System.Collections.Generic;


public class UserSummary
{
	public string userId;
	public string fbId;
	public string name;
	public long xp;
	public int isOnline;
}

public class SummaryWrapper
{
	public List<UserSummary> summaries;
}
