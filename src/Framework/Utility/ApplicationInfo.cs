/*
 * Gives the SelmevexCore folder under the temp path, creating it if needed, with a trailing
 * separator.
 */
using System.IO;

namespace Selmevex.Core.Framework.Utility
{
	public static class ApplicationInfo
	{
		public static string GetSelmevexCoreTempDirectoryPath()
		{
			string path = Path.Combine( Path.GetTempPath(), "SelmevexCore" );
			Directory.CreateDirectory( path );
			return path + Path.DirectorySeparatorChar;
		}
	}
}
