using System;

namespace Telsalia.Gram.Tower.Framework.Tools {
	public class Time {
		public static long CurrentTimeInMillis() {
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}
	}
}
