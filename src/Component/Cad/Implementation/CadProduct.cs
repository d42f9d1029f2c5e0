/*
 * Data model of a CAD product: a root assembly of numbered occurrences, a root occurrence tree and
 * named views. All four classes are [Serializable], so the cache manager's BinaryFormatter can
 * write a product together with everything it refers to.
 */
using System;
using System.Collections.Generic;
using Selmevex.Core.Component.Cad.Kernel.Formats;

namespace Selmevex.Core.Component.Cad.Implementation.Formats
{
	[Serializable]
	public class CadProduct
	{
		public CadAssembly RootAssembly { get; set; }
		/// <summary>
		/// Has id 0 and an empty name, and is always present, unlike RootAssembly, which starts as
		/// null.
		/// </summary>
		public CadAssemblyOccurrence RootOccurrence { get; } = new CadAssemblyOccurrence( 0, string.Empty );
		public List<INamedView> UserDefinedViews { get; } = new List<INamedView>();

		public void AddUserDefinedView( INamedView view )
		{
			UserDefinedViews.Add( view );
		}
	}

	[Serializable]
	public class CadAssembly
	{
		public string Name { get; private set; }
		public List<CadAssemblyOccurrence> Occurrences { get; } = new List<CadAssemblyOccurrence>();

		public CadAssembly( string name )
		{
			Name = name;
		}
	}

	[Serializable]
	public class CadAssemblyOccurrence : ICadAssemblyOccurrence
	{
		public int Id { get; private set; }
		public string Name { get; private set; }
		public List<CadAssemblyOccurrence> Children { get; } = new List<CadAssemblyOccurrence>();

		public CadAssemblyOccurrence( int id, string name )
		{
			Id = id;
			Name = name;
		}
	}

	[Serializable]
	public class NamedView : INamedView
	{
		public string Name { get; private set; }

		public NamedView( string name )
		{
			Name = name;
		}
	}
}
