/*
 * Turns a log entry's level, category and message into text.
 */
using Selmevex.Core.Framework.Logging;

namespace Selmevex.Core.Framework.Formats
{
	public interface IFormat
	{
		string Format( LoggingLevel level, string category, string message );
	}
}
