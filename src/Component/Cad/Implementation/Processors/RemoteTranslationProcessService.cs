/*
 * Holds state that another process uses by reference during a translation: import options per
 * format, one set of export options, the ids of registered processes, and the result set back.
 * Import options exist only for the format given to the constructor, so GetImportOptions returns
 * null for any other format.
 */
using System;
using System.Collections.Generic;
using Selmevex.Core.Framework.Kernel;
using Selmevex.Core.Component.Cad.Kernel.Formats;

namespace Selmevex.Core.Component.Cad.Implementation.Formats.Processors
{
	public class RemoteTranslationProcessService : MarshalByRefObject
	{
		Dictionary<EInteropFormats, ImportOptions> importOptions = new Dictionary<EInteropFormats, ImportOptions>();
		ExportOptions exportOptions;

		public List<int> ProcessIds { get; } = new List<int>();
		public IOutputArgs TranslationResult { get; private set; }

		public RemoteTranslationProcessService( EInteropFormats format, ImportOptions importOptions, ExportOptions exportOptions )
		{
			this.importOptions[ format ] = importOptions;
			this.exportOptions = exportOptions;
		}

		public void AddProcessId( int pid )
		{
			ProcessIds.Add( pid );
		}

		public void RemoveProcessId( int pid )
		{
			// Removes one occurrence of the id; an id that is not in the list is ignored.
			ProcessIds.Remove( pid );
		}

		public ImportOptions GetImportOptions( EInteropFormats format )
		{
			ImportOptions options;
			importOptions.TryGetValue( format, out options );
			return options;
		}

		public ExportOptions GetExportOptions()
		{
			return exportOptions;
		}

		public void SetTranslationResult( IOutputArgs result )
		{
			TranslationResult = result;
		}
	}
}
