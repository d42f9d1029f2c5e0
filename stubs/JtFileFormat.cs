// Stand-in for the JT toolkit, which can't be had here. Its "JT file" is a first line
// "Version 9.5 JT", then one part name a line.
using System.Collections.Generic;
using System.IO;
using Selmevex.Core.Framework.Documents;
using Selmevex.Core.Framework.Kernel;
using Selmevex.Core.Component.Cad.Kernel.Formats;

namespace Selmevex.Core.Component.Cad.Implementation.Formats
{
	public class JtFileFormat : IJtFileFormat
	{
		const string Header = "Version 9.5 JT";

		public IOutputArgs ReadDocumentSameProcess( string fileName, ImportOptions importOptions, ICadDocument cadDocument, int importActionId )
		{
			string[] lines = File.ReadAllLines( fileName );
			if( lines.Length == 0 || lines[ 0 ] != Header )
				return CoreOutputArgs.Fail( fileName + " is not a JT file" );

			CadAssembly assembly = new CadAssembly( Path.GetFileNameWithoutExtension( fileName ) );
			int id = cadDocument.HighestAllocatedId;
			for( int i = 1; i < lines.Length; i++ )
			{
				assembly.Occurrences.Add( new CadAssemblyOccurrence( ++id, lines[ i ] ) );
			}
			cadDocument.AppendAssemblyToProduct( assembly, id );

			string message = "Read " + assembly.Occurrences.Count + " parts from " + fileName;
			cadDocument.AddImportExportReport( new ImportExportReport( importActionId, message ) );
			return new CoreOutputArgs( true, message );
		}

		public IOutputArgs WriteDocumentSameProcess( string fileName, ICadDocument owningCadDocument, ICadDocument tempCadDocument, ExportOptions exportOptions, ProgressTracker progressTracker )
		{
			List<CadAssemblyOccurrence> parts = owningCadDocument.GetProduct().RootAssembly.Occurrences;
			progressTracker.Total = parts.Count;
			using( StreamWriter writer = new StreamWriter( fileName ) )
			{
				writer.WriteLine( Header );
				foreach( CadAssemblyOccurrence part in parts )
				{
					writer.WriteLine( part.Name );
					progressTracker.Step();
				}
			}
			return new CoreOutputArgs( true, "Wrote " + parts.Count + " parts to " + fileName );
		}
	}
}
