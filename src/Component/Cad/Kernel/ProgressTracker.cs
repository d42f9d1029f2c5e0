/*
 * Counts the steps done against a total; can be shared by reference across processes.
 */
using System;

namespace Selmevex.Core.Component.Cad.Kernel.Formats
{
	public class ProgressTracker : MarshalByRefObject
	{
		public int Total { get; set; }
		public int Done { get; private set; }

		public void Step()
		{
			Done++;
		}
	}
}
