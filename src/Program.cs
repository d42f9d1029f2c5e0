/*
 * Runs one JT import or export on behalf of the process whose id is passed with -pid, and is
 * started by that process with command-line arguments. Main sets up logging, parses the arguments
 * and connects over IPC remoting to that process's translation service. It may also configure the
 * local cache and start a watcher thread that ends this process once the starting process is gone.
 * Import reads the file into a temporary document and merges it into the remote host document.
 * Export copies the host's content into a temporary document and writes that to the file. Both
 * report the result through the service, and Main always shuts down the cache and the watcher in
 * its finally block.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;

using Selmevex.Core.Framework.Kernel;
using Selmevex.Core.Framework.Logging;
using Selmevex.Core.Framework.Logging.Documents;
using Selmevex.Core.Framework.Logging.Formats;
using Selmevex.Core.Framework.Documents;
using Selmevex.Core.Framework.Formats;
using Selmevex.Core.Framework.Utility;
using Selmevex.Core.Framework.Connectors;
using Selmevex.Core.Framework.Factory;
using Selmevex.Core.Framework.Preferences;
using Selmevex.Core.Framework.Preferences.Documents;
using Selmevex.Core.Component.Cad.Implementation.Formats;
using Selmevex.Core.Component.Cad.Kernel.Formats;
using Selmevex.Core.Component.Caching.Implementation.Manager;
using Selmevex.Core.Component.Caching.Interfaces.Manager;
using Selmevex.Core.Component.Cad.Implementation.Formats.Processors;

namespace Selmevex.Core.Component.Cad.Implementation.Formats
{
	public static class Program
	{
		#region Members

		/// <summary>
		/// Target file for -i or -o; ParseArgs refuses to run while this is still empty.
		/// </summary>
		static string fileArg = string.Empty;
		static EInteropFormats formatArg = EInteropFormats.kInterChange;
		/// <summary>
		/// Id of the starting process as text; it names the IPC service URI, the local cache
		/// directory and the process the watcher polls.
		/// </summary>
		static string pidArg = string.Empty;		
		static string cacheArg = string.Empty;
		static int importActionId = -1;
		/// <summary>
		/// Starts true and is cleared only when a file is given without -cache; it decides both
		/// whether InitializeCache runs and which branch TerminateCache takes.
		/// </summary>
		static bool bClearCache = true;

		//remoting members
		static RemoteTranslationProcessService svc = null;
		/// <summary>
		/// Stays null when no watcher was started, which CachingProcessCheckDone checks for.
		/// </summary>
		private static Thread cachingProcessGuard = null;

		/// <summary>
		/// Set only by -i; when false, the service is reached at /ExportService.rem and
		/// ExecuteExport runs.
		/// </summary>
		static bool bImport = false;

		#endregion

		#region Cache

		private static void InitializeCache( string location )
		{
			// When SELMEVEX_CACHE is exactly "off", the cache is switched off and no directory or
			// location is set.
			string envVariable = Environment.GetEnvironmentVariable( "SELMEVEX_CACHE" );
			if( envVariable == "off" )
			{
				// Set the cache mode - ECacheMode.CRM_OFF
				CoreCacheManager.Instance.SetCacheMode( ECacheMode.CRM_OFF );
			}
			else
			{
				// The directory name includes the starting process id, for example pid "1234"
				// gives the temp directory plus "Cache_1234".
				string cacheDirectory = ApplicationInfo.GetSelmevexCoreTempDirectoryPath() + "Cache_" + pidArg;
				if( CoreCacheManager.Instance.SetCacheFileStore( cacheDirectory ) )
				{
					// The error handler is hooked up only when both the file store and the
					// location were accepted.
					if( CoreCacheManager.Instance.SetCacheLocation( location, false ) )
					{
						CoreCacheManager.Instance.CacheError += new EventHandler<CacheErrorEventArgs>( CacheError );
					}
				}
			}
		}

		private static void TerminateCache( bool error )
		{
			if( error )
			{
				// Removing a newly built delegate works because delegates compare equal by target
				// and method, so this detaches the handler added in InitializeCache.
				CoreCacheManager.Instance.CacheError -= new EventHandler<CacheErrorEventArgs>( CacheError );
				try
				{
					// Clear cache documents after error occurred in translation
					CoreCacheManager.Instance.ClearCacheDocuments( false );
				}
				catch( Exception ex )
				{
					LoggingDocument.Instance.Log( LoggingLevel.kStandard, "info", " Exception during ClearCacheDocuments() : " + ex );
				}
			}
			// Runs on both branches, so the cache manager is terminated even when no documents
			// were cleared.
			CoreCacheManager.Instance.Terminate( false );
		}

		static private void CacheError( Object sender, CacheErrorEventArgs e )
		{
			LoggingDocument.Instance.Log( LoggingLevel.kAlways, "error", "Error saving data to cache" );
		}

		#endregion

		#region GetCadDocument

		/// <summary>
		/// Used by both import and export, each time with the remote host document's highest
		/// allocated id.
		/// </summary>
		private static ICadDocument GetCadDocument( int highestAllocatedID )
		{
			CadDocument cadDoc = new CadDocument();
			cadDoc.SetHighestAllocatedId( highestAllocatedID );
			return cadDoc;
		}

		#endregion

		#region ImportDocument

		/// <summary>
		/// Fails with output args when the factory has no JT format. Exceptions from the read are
		/// printed to the console and rethrown, and Main's catch then logs them.
		/// </summary>
		private static IOutputArgs ImportDocument( string inputFileName, ImportOptions importOptions, ref ICadDocument cadDocument )
		{
			IJtFileFormat jtFormat = CoreToolkitFactory.Instance.GetFormat(EFactoryTypes.kJtFileFormat) as IJtFileFormat;
			if( jtFormat == null )
				return CoreOutputArgs.Fail( "JT format not found" );

			try
			{
				return jtFormat.ReadDocumentSameProcess(inputFileName, importOptions, cadDocument, importActionId);
			}
			catch( Exception ex )
			{
				Console.WriteLine(ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// The cache is flushed only after a read that returned. If the read throws, the flush is
		/// skipped.
		/// </summary>
		private static IOutputArgs ImportDocument( ImportOptions importOptions, ref ICadDocument cadDocument )
		{
			IOutputArgs returnArgs;

			// Check for JT format otherwise return fail.
			if( formatArg != EInteropFormats.kJT )
			{
				return CoreOutputArgs.Fail( "Only jt files can be imported out-of-process" );
			}
			else
			{
				returnArgs = ImportDocument( fileArg, importOptions, ref cadDocument );
			}

			CoreCacheManager.Instance.FlushCacheDocuments();

			return returnArgs;
		}

		#endregion

		#region ExportDocument

		/// <summary>
		/// In ExecuteExport the local temporary document is passed as owningCadDocument and the
		/// remote host document as tempCadDocument.
		/// </summary>
		private static IOutputArgs ExportDocument( ExportOptions exportOptions, ICadDocument owningCadDocument, ICadDocument tempCadDocument, ProgressTracker exportProgressTracker )
		{
			// Check for JT format otherwise return fail.
			if( formatArg != EInteropFormats.kJT )
			{
				return CoreOutputArgs.Fail();
			}
			else
			{
				IJtFileFormat jtFormat = CoreToolkitFactory.Instance.GetFormat(EFactoryTypes.kJtFileFormat) as IJtFileFormat;
				if( jtFormat == null )
					return CoreOutputArgs.Fail( "JT format not found." );

				owningCadDocument.AppendOccurrencesToProduct( tempCadDocument.GetProduct().RootOccurrence );

				return jtFormat.WriteDocumentSameProcess(fileArg, owningCadDocument, tempCadDocument, exportOptions, exportProgressTracker);
			}
		}

		#endregion

		#region CachingProcess

		/// <summary>
		/// Polls the given process id every 30 seconds. GetProcessById throws once no such process
		/// runs, and Environment.Exit(1) then ends this whole process, not only the thread.
		/// </summary>
		private static void CachingProcess( Object obj )
		{
			int id = (int)obj;
			while( true )
			{
				try
				{
					Process.GetProcessById( id );
				}
				catch
				{
					break;
				}

				Thread.Sleep( 30000 );
			}
			Environment.Exit( 1 );
		}

		#endregion

		#region PerformLogSetup

		/// <summary>
		/// Must run before ParseArgs, which logs through LoggingDocument when arguments are wrong.
		/// </summary>
		private static void PerformLogSetup()
		{
			LoggingDocument.Instance.SetPreferences( PreferencesUtility.Instance.GetPreferences() );
			LoggingDocument.Instance.SetApplicationType( LoggingApplicationType.kRemoteTranslation );

			LoggingDocument.Instance.SetEventLogConnector( new CoreEventLogConnector() );

			LoggingDocument.Instance.SetFileLogConnector( new CoreFileConnector() );

			LoggingDocument.Instance.SetLogEntryFormat( new CoreLogEntryFormat() );
		}

		#endregion

		#region ExecuteImport

		/// <summary>
		/// Steps run in this order: check the service proxy, open a listening channel, register
		/// this process with the service, fetch options, connect to the host document, translate
		/// into a temporary document, report the result, merge, and unregister.
		/// </summary>
		private static void ExecuteImport(string appServiceUri)
		{
			// ALWAYS CHECK THAT THE SERVICE IS A TRANSPARENT PROXY.
			if( !System.Runtime.Remoting.RemotingServices.IsTransparentProxy( svc ) )
			{
				throw new System.ApplicationException( "Could not get a valid proxy in remote translation process." );
			}

			IpcChannel channel = null;
			try
			{
				//create binary server sink provider
				BinaryServerFormatterSinkProvider serverSinkProv = new BinaryServerFormatterSinkProvider();

				//create properties for IPC channel
				Hashtable binServerProperties = new Hashtable();
				// The port name includes this process's own id, for example
				// "RemoteTranslationClient_5678", so each translator process listens on its own
				// port.
				binServerProperties["portName"] = "RemoteTranslationClient_" + Process.GetCurrentProcess().Id.ToString();
				binServerProperties["exclusiveAddressUse"] = false;
				// Access to the channel is limited to the current Windows account name.
				binServerProperties["authorizedGroup"] = WindowsIdentity.GetCurrent().Name;

				//create the IPC channel
				channel = new IpcChannel(binServerProperties, null, serverSinkProv);

				//register channel with channel services
				ChannelServices.RegisterChannel( channel, false );
				svc.AddProcessId( Process.GetCurrentProcess().Id );


				//get import options 
				ImportOptions importOptions = svc.GetImportOptions(formatArg);

				//and get the cad document					
				ICadDocument hostCadDocument = (ICadDocument)RemotingServices.Connect(typeof(CadDocument), appServiceUri + "/ImportCadDocument.rem");

				//check that they are the correct objects
				if( !RemotingServices.IsTransparentProxy( hostCadDocument ) )
				{
					throw new System.ApplicationException( "Could not get a valid proxy in remote translation process." );
				}

				//create a temporary cad file
				ICadDocument tempDocument = GetCadDocument( hostCadDocument.HighestAllocatedId );

				//translate
				IOutputArgs outputArgs = ImportDocument( importOptions, ref tempDocument );

				//return the output args and the temporary cad document
				svc.SetTranslationResult( outputArgs );
				// Runs after SetTranslationResult, so the result is already reported before any
				// content reaches the host document.
				ImportDone( hostCadDocument, tempDocument );

				// Skipped when anything above throws. The finally block still stops and
				// unregisters the channel.
				svc.RemoveProcessId( Process.GetCurrentProcess().Id );
			}
			finally
			{				
				// unregister channel
				if( channel != null )
				{
					channel.StopListening( null );

					ChannelServices.UnregisterChannel( channel );
				}
			}
		}

		#endregion

		#region ExecuteExport

		/// <summary>
		/// Unlike import, this has no try/finally, so any exception goes straight to Main's catch.
		/// The host's cache manager is flushed before any export data is read.
		/// </summary>
		private static void ExecuteExport(string appServiceUri)
		{
			//connect to app domain that is running as a service
			ICacheManager cacheManager = (ICacheManager)System.Runtime.Remoting.RemotingServices.Connect(typeof(CoreCacheManager), appServiceUri + "/ExportCacheManager.rem");
			if( !System.Runtime.Remoting.RemotingServices.IsTransparentProxy( cacheManager ) )
			{
				throw new System.ApplicationException( "Could not get a valid proxy in remote translation process." );
			}
			cacheManager.FlushCacheDocuments();

			if( !System.Runtime.Remoting.RemotingServices.IsTransparentProxy( svc ) )
			{
				throw new System.ApplicationException( "Could not get a valid proxy in remote translation process." );
			}
			svc.AddProcessId( Process.GetCurrentProcess().Id );
			//get export options 
			ExportOptions exportOptions = svc.GetExportOptions();

			//get the cad document					
			ICadDocument hostCadDocument = (ICadDocument)System.Runtime.Remoting.RemotingServices.Connect(typeof(CadDocument), appServiceUri + "/ExportCadDocument.rem");
			if( !System.Runtime.Remoting.RemotingServices.IsTransparentProxy( hostCadDocument ) )
			{
				throw new System.ApplicationException( "Could not get a valid proxy in remote translation process." );
			}

			//get export progress tracker
			ProgressTracker exportProgressTracker = (ProgressTracker)System.Runtime.Remoting.RemotingServices.Connect(typeof(ProgressTracker), appServiceUri + "/ExportProgressTracker.rem");
			if( !System.Runtime.Remoting.RemotingServices.IsTransparentProxy( exportProgressTracker ) )
			{
				throw new System.ApplicationException( "Could not get a valid proxy in remote translation process." );
			}

			//create a temporary cad file
			ICadDocument tempDocument = GetCadDocument( hostCadDocument.HighestAllocatedId );
			// Here the temporary document is the destination: the host's root assembly, views and
			// temporary data are copied into it before the write.
			ExportDone( tempDocument, hostCadDocument );

			//translate
			IOutputArgs outputArgs = ExportDocument( exportOptions, tempDocument, hostCadDocument, exportProgressTracker );
			// Temporary data collected in the local document during the write is handed back to
			// the host document.
			hostCadDocument.ShelveTemporaryData( tempDocument.UnshelveTemporaryData() );

			//return the output args and the temporary cad document
			svc.SetTranslationResult( outputArgs );

			svc.RemoveProcessId( Process.GetCurrentProcess().Id );
		}

		#endregion

		#region "Done" methods

		/// <summary>
		/// Does nothing when the source is null or has no root assembly. The host then keeps its
		/// content, although the result was already reported. Otherwise the assembly, temporary
		/// data and reports are moved in that order.
		/// </summary>
		private static void ImportDone( ICadDocument destinationCadDoc, ICadDocument sourceCadDoc )
		{
			if( (sourceCadDoc != null) && (sourceCadDoc.GetProduct().RootAssembly != null) )
			{
				// destination cad document (after all occurrences were added to product)
				destinationCadDoc.AppendAssemblyToProduct( sourceCadDoc.GetProduct().RootAssembly, sourceCadDoc.HighestAllocatedId );
				
				// temporary data
				destinationCadDoc.ShelveTemporaryData( sourceCadDoc.UnshelveTemporaryData() );

				// Add reports
				foreach( ImportExportReport report in sourceCadDoc.ImportExportReports )
				{
					destinationCadDoc.AddImportExportReport( report );
				}
			}
		}

		/// <summary>
		/// Has no null checks, and it passes the destination's own highest allocated id, whereas
		/// ImportDone passes the source's.
		/// </summary>
		private static void ExportDone( ICadDocument destinationCadDoc, ICadDocument sourceCadDoc )
		{
			destinationCadDoc.AppendAssemblyToProduct( sourceCadDoc.GetProduct().RootAssembly, destinationCadDoc.HighestAllocatedId );

			//move view info over
			foreach( INamedView view in sourceCadDoc.GetProduct().UserDefinedViews )
			{
				destinationCadDoc.GetProduct().AddUserDefinedView( view );
			}

			// temporary data
			destinationCadDoc.ShelveTemporaryData( sourceCadDoc.UnshelveTemporaryData() );
		}


		#endregion

		#region Setup internal to this process

		/// <summary>
		/// Main only gets here after ParseArgs required a pid, so the empty check matters only for
		/// other callers. A non-numeric pid makes int.Parse throw, and Main's catch logs it.
		/// </summary>
		private static void CachingProcessCheckSetup()
		{
			// check that the caching manager is not killed until the process that started this translation is done
			if( pidArg == "" )
				return;
			cachingProcessGuard = new Thread( CachingProcess );
			cachingProcessGuard.Start( int.Parse( pidArg, System.Globalization.CultureInfo.InvariantCulture ) );
		}

		/// <summary>
		/// Any exception from the abort or the join is swallowed, and the join waits at most 5
		/// seconds.
		/// </summary>
		private static void CachingProcessCheckDone()
		{
			if( cachingProcessGuard == null )
				return;
			try
			{
				cachingProcessGuard.Abort();
				cachingProcessGuard.Join( 5000 );
			}
			catch
			{
			}
		}


		/// <summary>
		/// Each option takes the next argument as its value through ++i, and unknown arguments are
		/// skipped. -iformat and -oformat set the same field, so the last one given wins, and
		/// Enum.Parse needs the exact member name. For example, "-o out.jt -pid 1234 -oformat kJT"
		/// runs an export with bClearCache false.
		/// </summary>
		private static bool ParseArgs( string[] argv )
		{
			for( int i = 0; i < argv.Length; i++ )
			{
				switch( argv[ i ] )
				{
					case "-i":
						fileArg = argv[ ++i ];
						bImport = true;
						break;
					case "-o":
						fileArg = argv[ ++i ];
						break;
					case "-pid":
						pidArg = argv[ ++i ];
						break;
					case "-iformat":
						formatArg = (EInteropFormats)Enum.Parse( typeof( EInteropFormats ), argv[ ++i ] );
						break;
					case "-oformat":
						formatArg = (EInteropFormats)Enum.Parse( typeof( EInteropFormats ), argv[ ++i ] );
						break;
					case "-cache":
						cacheArg = argv[ ++i ];
						break;
					case "-importActionId":
						importActionId = int.Parse( argv[ ++i ] );
						break;
				}
			}

			bool bRun = true;
			// Running needs both a file and a pid. A missing -cache does not stop the run; it only
			// disables the cache setup.
			if( fileArg != string.Empty )
			{
				if( cacheArg == string.Empty )
					bClearCache = false;

				if( pidArg == string.Empty )
					bRun = false;


			}
			else
				bRun = false;

			if( !bRun )
			{
				LoggingDocument.Instance.Log( LoggingLevel.kAlways, "error", "CoreTranslator cannot be run since arguments are incorrect." );
			}
			return bRun;
		}
		#endregion


		#region "Main"

		public static void Main( string[] args )
		{
			//for native debugging
			if( Environment.GetEnvironmentVariable( "SELMEVEX_DEBUGGER_WAIT" ) == "on" )
			{
				Console.WriteLine( "(msvc-debug \"CoreTranslator.exe\")" );
				MessageBox.Show( "please attach to CoreTranslator.exe process" );
			}

			//setup log files
			PerformLogSetup();

			//parse incoming arguments
			if( ! ParseArgs( args ) )
				return;

			//construct app services uri
			string appServiceUri = "ipc://RemoteTranslationService_" + pidArg;
			
			try
			{
				// IMPORTANT:
				//	also need to connect to appdomain remotely, in order to obtain the proper express preference settings
				//  used for an import/export operation.
				svc = (RemoteTranslationProcessService)System.Runtime.Remoting.RemotingServices.Connect( typeof( RemoteTranslationProcessService ), appServiceUri + ( bImport ? "/ImportService.rem" : "/ExportService.rem" ) );

				//create secure code guard in case watcher process was killed (cache writer)
				CachingProcessCheckSetup();

				//configure the cache
				if( bClearCache )
				{
					// The -cache value is passed on as the cache location.
					InitializeCache( cacheArg );
				}

				// import the document
				if( bImport )
				{
					ExecuteImport(appServiceUri);
				}
				else
				{
					ExecuteExport(appServiceUri);
				}	
			}
			catch( System.Exception ex )
			{
				LoggingDocument.Instance.Log( LoggingLevel.kAlways, "error", "Exception occurred in remote translation process : " + ex );
			}
			finally
			{
				//cleanup caching
				TerminateCache( bClearCache );
				// Runs after cache shutdown and also after a logged exception, so the watcher is
				// stopped on every path that reaches this finally block.
				CachingProcessCheckDone();
			}

		}

		#endregion

	}
}
