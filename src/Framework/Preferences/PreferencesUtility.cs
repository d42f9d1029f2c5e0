/*
 * Declares the preferences contract; the shared utility gives a new PreferencesDocument, backed by
 * the config file, on each call.
 */
using Selmevex.Core.Framework.Logging;
using Selmevex.Core.Framework.Preferences.Documents;

namespace Selmevex.Core.Framework.Preferences
{
	public interface IPreferences
	{
		LoggingLevel LoggingLevel { get; }
	}

	public class PreferencesUtility
	{
		public static readonly PreferencesUtility Instance = new PreferencesUtility();

		public IPreferences GetPreferences()
		{
			return new PreferencesDocument();
		}
	}
}
