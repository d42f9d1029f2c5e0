/*
 * Reads a file into a CAD document or writes one from it, each in the calling process, and returns
 * success and a message.
 */
using Selmevex.Core.Framework.Kernel;

namespace Selmevex.Core.Component.Cad.Kernel.Formats
{
	public interface IJtFileFormat
	{
		IOutputArgs ReadDocumentSameProcess( string fileName, ImportOptions importOptions, ICadDocument cadDocument, int importActionId );
		IOutputArgs WriteDocumentSameProcess( string fileName, ICadDocument owningCadDocument, ICadDocument tempCadDocument, ExportOptions exportOptions, ProgressTracker progressTracker );
	}
}
