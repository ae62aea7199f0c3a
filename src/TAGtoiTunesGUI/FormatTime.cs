/*
 * Formats a number of seconds as clock text, dropping fractions; hours, with days folded in,
 * appear only when non-zero, zero-padded in ToHHMMSS and unpadded in ToHMSS.
 */
using System;

namespace renzoku4
{
	public class FormatTime
	{
		public static string ToHHMMSS(double time)
		{
			//TimeSpanクラスのオブジェクトを作成
			System.TimeSpan ts = System.TimeSpan.FromSeconds(time);

			//秒以下を切り捨て、文字列にして返す
			int intHH;
			// Example: 3725 seconds gives 01:02:05 here and 1:02:05 in ToHMSS, while 65 gives
			// 01:05 and 1:05.
			intHH = ts.Days * 24 + ts.Hours;
			if(intHH > 0)
			return String.Format("{0:D2}:{1:D2}:{2:D2}",
				intHH,
				ts.Minutes,
				ts.Seconds);
			else
			return String.Format("{0:D2}:{1:D2}",
				ts.Minutes,
				ts.Seconds);
		}

		public static string ToHMSS(double time)
		{
			//TimeSpanクラスのオブジェクトを作成
			System.TimeSpan ts = System.TimeSpan.FromSeconds(time);

			//秒以下を切り捨て、文字列にして返す
			int intH;
			intH = ts.Days * 24 + ts.Hours;
			if(intH > 0)
			return String.Format("{0}:{1}:{2:D2}",
				intH,
				ts.Minutes,
				ts.Seconds);
			else
			return String.Format("{0}:{1:D2}",
				ts.Minutes,
				ts.Seconds);
		}
		

	}
}
