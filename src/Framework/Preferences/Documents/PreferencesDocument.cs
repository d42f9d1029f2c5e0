using System;
using System.Configuration;
using Selmevex.Core.Framework.Logging;

namespace Selmevex.Core.Framework.Preferences.Documents
{
	// The program's preferences, read from the appSettings of App.config (CoreTranslator.exe.config).
	public class PreferencesDocument : IPreferences
	{
		public LoggingLevel LoggingLevel
		{
			get { return (LoggingLevel)Enum.Parse( typeof( LoggingLevel ), ConfigurationManager.AppSettings[ "LoggingLevel" ] ); }
		}
	}
}
