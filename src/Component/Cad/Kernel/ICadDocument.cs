/*
 * Contracts for a CAD document, plus two empty marker interfaces. Code typed against ICadDocument
 * gets the product, extends it with assemblies or occurrences, parks one temporary object and
 * collects import/export reports.
 */
using System.Collections.Generic;
using Selmevex.Core.Framework.Documents;
using Selmevex.Core.Component.Cad.Implementation.Formats;

namespace Selmevex.Core.Component.Cad.Kernel.Formats
{
	public interface ICadAssemblyOccurrence
	{
	}

	public interface INamedView
	{
	}

	public interface ICadDocument
	{
		int HighestAllocatedId { get; }
		List<ImportExportReport> ImportExportReports { get; }

		CadProduct GetProduct();
		void AppendAssemblyToProduct( CadAssembly assembly, int highestAllocatedId );
		void AppendOccurrencesToProduct( ICadAssemblyOccurrence occurrence );
		void ShelveTemporaryData( object data );
		object UnshelveTemporaryData();
		void AddImportExportReport( ImportExportReport report );
	}
}
