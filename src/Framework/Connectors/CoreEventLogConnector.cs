/*
 * Writes a message to the Windows event log under the given source name, behind an interface.
 */
using System.Diagnostics;

namespace Selmevex.Core.Framework.Connectors
{
	public interface IEventLogConnector
	{
		void WriteEntry( string source, string message );
	}

	public class CoreEventLogConnector : IEventLogConnector
	{
		public void WriteEntry( string source, string message )
		{
			EventLog.WriteEntry( source, message );
		}
	}
}
