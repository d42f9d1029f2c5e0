/*
 * Shared logger that must be given preferences, an application type, both connectors and a format
 * before Log is called, since Log reads all of them. Each entry at or below the configured level
 * is formatted and appended to <temp>/SelmevexCore/<application type>.log. kAlways entries also go
 * to the event log under the application type's name.
 */
using System;
using Selmevex.Core.Framework.Connectors;
using Selmevex.Core.Framework.Formats;
using Selmevex.Core.Framework.Preferences;
using Selmevex.Core.Framework.Utility;

namespace Selmevex.Core.Framework.Logging.Documents
{
	public class LoggingDocument
	{
		public static readonly LoggingDocument Instance = new LoggingDocument();

		IPreferences preferences;
		LoggingApplicationType applicationType;
		IEventLogConnector eventLogConnector;
		IDataConnector fileLogConnector;
		IFormat logEntryFormat;

		public void SetPreferences( IPreferences prefs )
		{
			preferences = prefs;
		}

		public void SetApplicationType( LoggingApplicationType type )
		{
			applicationType = type;
		}

		public void SetEventLogConnector( IEventLogConnector connector )
		{
			eventLogConnector = connector;
		}

		public void SetFileLogConnector( IDataConnector connector )
		{
			fileLogConnector = connector;
		}

		public void SetLogEntryFormat( IFormat format )
		{
			logEntryFormat = format;
		}

		public void Log( LoggingLevel level, string category, string message )
		{
			// Levels are ordered kAlways (0) then kStandard (1), so with preferences at kAlways
			// the kStandard entries are dropped.
			if( level > preferences.LoggingLevel )
				return;
			string entry = logEntryFormat.Format( level, category, message );
			fileLogConnector.Append( ApplicationInfo.GetSelmevexCoreTempDirectoryPath() + applicationType + ".log", entry + Environment.NewLine );
			if( level == LoggingLevel.kAlways )
			{
				eventLogConnector.WriteEntry( applicationType.ToString(), entry );
			}
		}
	}
}
