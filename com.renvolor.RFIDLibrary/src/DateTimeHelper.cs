using System;

namespace DateTimeHelper
{
	public static class DateTimeHelperClass
	{
		/// <summary>
		/// Turns a count of seconds since 1970-01-01 UTC into local time.
		/// </summary>
		public static DateTime FromUnixSec2DateTime(uint seconds)
		{
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
		}
	}
}
