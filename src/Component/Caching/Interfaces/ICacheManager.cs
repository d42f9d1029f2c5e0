/*
 * Declares the cache mode, the flush contract, and event data that carries the exception of a
 * failed cache write.
 */
using System;

namespace Selmevex.Core.Component.Caching.Interfaces.Manager
{
	public enum ECacheMode
	{
		CRM_ON,
		CRM_OFF
	}

	public interface ICacheManager
	{
		void FlushCacheDocuments();
	}

	public class CacheErrorEventArgs : EventArgs
	{
		public Exception Exception { get; private set; }

		public CacheErrorEventArgs( Exception exception )
		{
			Exception = exception;
		}
	}
}
