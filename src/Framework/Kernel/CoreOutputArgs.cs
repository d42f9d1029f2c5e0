/*
 * Result of an operation: a success flag plus a message. Being serializable, it crosses process
 * boundaries by value. Fail() gives a failure with an empty message.
 */
using System;

namespace Selmevex.Core.Framework.Kernel
{
	public interface IOutputArgs
	{
		bool Succeeded { get; }
		string Message { get; }
	}

	[Serializable]
	public class CoreOutputArgs : IOutputArgs
	{
		public bool Succeeded { get; private set; }
		public string Message { get; private set; }

		public CoreOutputArgs( bool succeeded, string message )
		{
			Succeeded = succeeded;
			Message = message;
		}

		public static CoreOutputArgs Fail()
		{
			return Fail( string.Empty );
		}

		public static CoreOutputArgs Fail( string message )
		{
			return new CoreOutputArgs( false, message );
		}
	}
}
