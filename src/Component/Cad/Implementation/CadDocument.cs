/*
 * Holds one CAD product, the highest id allocated so far, import/export reports and one slot of
 * temporary data. The constructor registers the product with the shared cache manager, so it is
 * written on each flush.
 */
using System;
using System.Collections.Generic;
using Selmevex.Core.Framework.Documents;
using Selmevex.Core.Component.Cad.Kernel.Formats;
using Selmevex.Core.Component.Caching.Implementation.Manager;

namespace Selmevex.Core.Component.Cad.Implementation.Formats
{
	public class CadDocument : MarshalByRefObject, ICadDocument
	{
		CadProduct product = new CadProduct();
		object temporaryData;

		public int HighestAllocatedId { get; private set; }
		public List<ImportExportReport> ImportExportReports { get; } = new List<ImportExportReport>();

		public CadDocument()
		{
			CoreCacheManager.Instance.AddCacheDocument( product );
		}

		public void SetHighestAllocatedId( int id )
		{
			HighestAllocatedId = id;
		}

		public CadProduct GetProduct()
		{
			return product;
		}

		/// <summary>
		/// The first assembly becomes the root; later ones add only their occurrences to it, so the
		/// root keeps its first name. The caller sets the highest id.
		/// </summary>
		public void AppendAssemblyToProduct( CadAssembly assembly, int highestAllocatedId )
		{
			if( product.RootAssembly == null )
				product.RootAssembly = assembly;
			else
				product.RootAssembly.Occurrences.AddRange( assembly.Occurrences );
			HighestAllocatedId = highestAllocatedId;
		}

		public void AppendOccurrencesToProduct( ICadAssemblyOccurrence occurrence )
		{
			product.RootOccurrence.Children.AddRange( ( (CadAssemblyOccurrence)occurrence ).Children );
		}

		public void ShelveTemporaryData( object data )
		{
			temporaryData = data;
		}

		/// <summary>
		/// Returns the shelved object once; the next call gives null.
		/// </summary>
		public object UnshelveTemporaryData()
		{
			object data = temporaryData;
			temporaryData = null;
			return data;
		}

		public void AddImportExportReport( ImportExportReport report )
		{
			ImportExportReports.Add( report );
		}
	}
}
