using System;

namespace Branevik.Lib.Util
{
	public class CopyProgressEventArgs : EventArgs
	{
		/// <summary>The input bytes read so far.</summary>
		public long Val { get; private set; }

		public CopyProgressEventArgs(long val)
		{
			Val = val;
		}
	}
}
