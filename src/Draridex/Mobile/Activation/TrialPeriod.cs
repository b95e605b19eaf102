/*
 * Tracks a trial period by reading an expiry time from a value under HKEY_CURRENT_USER, stored as
 * a string of DateTime ticks, and turning it into whole days left. Count, IsOver and InTrial each
 * read the registry again through GetTrialCount, so two reads in a row can differ if the value or
 * the clock changes between them.
 */
using System;
using Microsoft.Win32;
using System.IO;

namespace Draridex.Mobile.Activation
{
	public class TrialPeriod
	{
		private int _MaxCount;
		private string _Key;
		private string _Path;

		public TrialPeriod(string Path, string Key, int MaxCount)
		{
			_Path = Path;
			_Key = Key;
			_MaxCount = MaxCount;
		}

		public TrialPeriod(string Key, int MaxCount)
			: this("System\\State\\Shell", Key, MaxCount)
		{
		}

		public TrialPeriod(string Key)
			: this("System\\State\\Shell", Key, 20)
		{
		}

		public int MaxCount
		{
			get { return this._MaxCount; }
		}

		public bool IsOver
		{
			// Only a Count of exactly 1 counts as over; 0 and the -1 error result do not.
			get { return this.Count == 1; }
		}

		public bool InTrial
		{
			// True for a Count from 2 to MaxCount inclusive; with the default MaxCount of 20, the
			// values 2 through 20 qualify.
			get { int a = this.Count; return (a > 1) && (a <= this.MaxCount); }
		}

		public int Count
		{
			get { return this.GetTrialCount(); }
		}

		public int GetTrialCount()
		{
			// Stays -1 when the subkey is missing (the null key throws and is caught), when the
			// value is absent (GetValue then returns the int 0, which is not a string), or when
			// parsing fails.
			int daysLeft = -1;
			long absoluteTicks = 1;

			try
			{
				object ibuf = null;

				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(this._Path, false))
				{
					ibuf = key.GetValue(this._Key, 0);
				}

				if (ibuf != null && ibuf is string)
				{
					string ibufAsString = (string)ibuf;

					DateTime destroyDate;

					absoluteTicks = long.Parse(ibufAsString);

					destroyDate = new DateTime(absoluteTicks);

					TimeSpan ts = destroyDate.Subtract(DateTime.Now);

					// Whole days are rounded up only when the hour part is nonzero; for example, 2
					// days 5 hours gives 3, but 2 days 0 hours 30 minutes stays 2.
					daysLeft = (int)ts.Days;

					if ((ts.Hours % 24) != 0)
					{
						daysLeft++;
					}

					if (daysLeft < 0)
					{
						daysLeft = 0;
					}

					// A day count above the limit is treated as 0; for example, 25 days left with
					// MaxCount 20 gives 0.
					if (daysLeft > this.MaxCount)
					{
						daysLeft = 0;
					}
				}
			}
			catch (Exception)
			{
			}

			return daysLeft;
		}
	}	
}
