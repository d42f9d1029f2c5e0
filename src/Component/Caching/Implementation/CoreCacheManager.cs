/*
 * Collects objects to cache and, on a flush, writes each one with BinaryFormatter to a file named
 * by its list position, in the folder made of the store and the location. A flush does nothing
 * until a store is set, and nothing while the mode is CRM_OFF. When one document fails to write,
 * CacheError is raised and the loop goes on to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Selmevex.Core.Component.Caching.Interfaces.Manager;

namespace Selmevex.Core.Component.Caching.Implementation.Manager
{
	// Keeps the [Serializable] cache documents registered with it and writes each to
	// <store>/<location>/<index>.cache when flushed.
	public class CoreCacheManager : MarshalByRefObject, ICacheManager
	{
		public static readonly CoreCacheManager Instance = new CoreCacheManager();

		/// <summary>
		/// The list position gives the file name, so the third document goes to 2.cache.
		/// </summary>
		List<object> documents = new List<object>();
		ECacheMode mode;
		string store;
		string location;

		public event EventHandler<CacheErrorEventArgs> CacheError;

		public void AddCacheDocument( object document )
		{
			documents.Add( document );
		}

		public void SetCacheMode( ECacheMode cacheMode )
		{
			mode = cacheMode;
		}

		public bool SetCacheFileStore( string directory )
		{
			try
			{
				Directory.CreateDirectory( directory );
			}
			catch( Exception )
			{
				return false;
			}
			store = directory;
			return true;
		}

		/// <summary>
		/// Null, empty or names with characters not allowed in a file name are refused. The new
		/// location is set before deleting, so bDeleteFiles clears the new location's folder.
		/// </summary>
		public bool SetCacheLocation( string cacheLocation, bool bDeleteFiles )
		{
			if( string.IsNullOrEmpty( cacheLocation ) || cacheLocation.IndexOfAny( Path.GetInvalidFileNameChars() ) >= 0 )
				return false;
			location = cacheLocation;
			DeleteFiles( bDeleteFiles );
			return true;
		}

		public void FlushCacheDocuments()
		{
			if( mode == ECacheMode.CRM_OFF || store == null )
				return;
			string folder = Folder;
			for( int i = 0; i < documents.Count; i++ )
			{
				try
				{
					Directory.CreateDirectory( folder );
					using( FileStream stream = File.Create( Path.Combine( folder, i + ".cache" ) ) )
					{
						new BinaryFormatter().Serialize( stream, documents[ i ] );
					}
				}
				catch( Exception ex )
				{
					// With no subscriber the error is dropped.
					if( CacheError != null )
						CacheError( this, new CacheErrorEventArgs( ex ) );
				}
			}
		}

		public void ClearCacheDocuments( bool bDeleteFiles )
		{
			DeleteFiles( bDeleteFiles );
			documents.Clear();
		}

		/// <summary>
		/// Returns to the start state, with flushing on and no store, so flushes write nothing
		/// until a store is set again.
		/// </summary>
		public void Terminate( bool bDeleteFiles )
		{
			ClearCacheDocuments( bDeleteFiles );
			mode = ECacheMode.CRM_ON;
			store = null;
			location = null;
		}

		string Folder
		{
			get { return Path.Combine( store, location ?? string.Empty ); }
		}

		private void DeleteFiles( bool bDeleteFiles )
		{
			if( bDeleteFiles && store != null && Directory.Exists( Folder ) )
				Directory.Delete( Folder, true );
		}
	}
}
