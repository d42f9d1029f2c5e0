/*
 * Builds a line of local time to the second, then the level name, the category and the message.
 */
using System;
using Selmevex.Core.Framework.Formats;

namespace Selmevex.Core.Framework.Logging.Formats
{
	public class CoreLogEntryFormat : IFormat
	{
		public string Format( LoggingLevel level, string category, string message )
		{
			return string.Format( "{0:yyyy-MM-dd HH:mm:ss} {1} {2}: {3}", DateTime.Now, level, category, message );
		}
	}
}
