/*
 * Hands out format implementations by type. Only kJtFileFormat is known, and it gives a new
 * JtFileFormat on each call; any other value gives null.
 */
using Selmevex.Core.Component.Cad.Implementation.Formats;

namespace Selmevex.Core.Framework.Factory
{
	public enum EFactoryTypes
	{
		kJtFileFormat
	}

	public interface ISelmevexFormatProvider
	{
		object GetFormat( EFactoryTypes type );
	}

	public class CoreToolkitFactory : ISelmevexFormatProvider
	{
		public static readonly CoreToolkitFactory Instance = new CoreToolkitFactory();

		public object GetFormat( EFactoryTypes type )
		{
			return type == EFactoryTypes.kJtFileFormat ? new JtFileFormat() : null;
		}
	}
}
