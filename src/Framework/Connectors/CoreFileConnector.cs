/*
 * Appends text to a file, creating the file if it is absent, behind an interface.
 */
using System.IO;

namespace Selmevex.Core.Framework.Connectors
{
	public interface IDataConnector
	{
		void Append( string path, string text );
	}

	public class CoreFileConnector : IDataConnector
	{
		public void Append( string path, string text )
		{
			File.AppendAllText( path, text );
		}
	}
}
