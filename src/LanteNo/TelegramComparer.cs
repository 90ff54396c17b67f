using System.Collections.Generic;

namespace LanteNo
{
	/// <summary>
	/// Orders telegrams by dispatch time, earlier first, using Telegram's own operators.
	/// </summary>
	public class TelegramComparer<T> : IComparer<T> where T : Telegram
	{
		public int Compare(T x, T y)
		{
			if (x < y) return -1;
			if (x > y) return 1;
			return 0;
		}
	}
}
