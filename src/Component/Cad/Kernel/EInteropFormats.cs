/*
 * Interchange formats; the host parses these names from its arguments.
 */
namespace Selmevex.Core.Component.Cad.Kernel.Formats
{
	public enum EInteropFormats
	{
		kInterChange,
		kJT
	}
}
