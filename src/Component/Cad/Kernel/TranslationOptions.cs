/*
 * Empty option types, serializable so that they are copied between processes.
 */
using System;

namespace Selmevex.Core.Component.Cad.Kernel.Formats
{
	[Serializable]
	public class ImportOptions
	{
	}

	[Serializable]
	public class ExportOptions
	{
	}
}
