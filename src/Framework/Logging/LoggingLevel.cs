namespace Selmevex.Core.Framework.Logging
{
	// An entry is written when its level is at most the preferences' level, so kAlways always is.
	public enum LoggingLevel
	{
		kAlways,
		kStandard
	}

	public enum LoggingApplicationType
	{
		kRemoteTranslation
	}
}
