// Stand-in for the CAD application that starts CoreTranslator.exe; the CAD system itself is not
// rebuilt. It publishes what the helper connects to, starts the helper and prints what came back:
//	CadHost import|export FORMAT FILE [PART...]
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using Selmevex.Core.Framework.Documents;
using Selmevex.Core.Framework.Utility;
using Selmevex.Core.Component.Cad.Implementation.Formats;
using Selmevex.Core.Component.Cad.Implementation.Formats.Processors;
using Selmevex.Core.Component.Cad.Kernel.Formats;
using Selmevex.Core.Component.Caching.Implementation.Manager;

namespace CadHost
{
	public static class Program
	{
		public static void Main( string[] args )
		{
			bool bImport = args[ 0 ] == "import";
			string mode = bImport ? "Import" : "Export";
			string io = bImport ? "i" : "o";
			EInteropFormats format = (EInteropFormats)Enum.Parse( typeof( EInteropFormats ), args[ 1 ] );
			string file = Path.GetFullPath( args[ 2 ] );
			int pid = Process.GetCurrentProcess().Id;

			RemoteTranslationProcessService svc = new RemoteTranslationProcessService( format, new ImportOptions(), new ExportOptions() );
			CadDocument document = new CadDocument();
			ProgressTracker tracker = new ProgressTracker();
			if( args.Length > 3 )
			{
				CadAssembly assembly = new CadAssembly( Path.GetFileNameWithoutExtension( file ) );
				for( int i = 3; i < args.Length; i++ )
				{
					assembly.Occurrences.Add( new CadAssemblyOccurrence( i - 2, args[ i ] ) );
				}
				document.AppendAssemblyToProduct( assembly, args.Length - 3 );
				document.ShelveTemporaryData( "host data" );
			}
			CoreCacheManager.Instance.SetCacheFileStore( ApplicationInfo.GetSelmevexCoreTempDirectoryPath() + "Cache_" + pid );
			CoreCacheManager.Instance.SetCacheLocation( "Host", false );

			IpcChannel channel = new IpcChannel( "RemoteTranslationService_" + pid );
			ChannelServices.RegisterChannel( channel, false );
			MarshalByRefObject[] published = { svc, document, CoreCacheManager.Instance, tracker };
			RemotingServices.Marshal( svc, mode + "Service.rem" );
			RemotingServices.Marshal( document, mode + "CadDocument.rem" );
			RemotingServices.Marshal( CoreCacheManager.Instance, "ExportCacheManager.rem" );
			RemotingServices.Marshal( tracker, "ExportProgressTracker.rem" );
			try
			{
				string helper = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "CoreTranslator.exe" );
				string helperArgs = string.Format( "-{0} \"{1}\" -{0}format {2} -pid {3} -cache {4} -importActionId 1", io, file, format, pid, mode );
				bool bMono = Type.GetType( "Mono.Runtime" ) != null;
				ProcessStartInfo start = new ProcessStartInfo( bMono ? "mono" : helper, bMono ? "\"" + helper + "\" " + helperArgs : helperArgs );
				start.UseShellExecute = false;
				using( Process process = Process.Start( start ) )
				{
					process.WaitForExit();
					Console.WriteLine( "exit code: " + process.ExitCode );
				}
			}
			finally
			{
				foreach( MarshalByRefObject obj in published )
				{
					RemotingServices.Disconnect( obj );
				}
				ChannelServices.UnregisterChannel( channel );
				CoreCacheManager.Instance.Terminate( false );
			}

			Console.WriteLine( "result: " + ( svc.TranslationResult == null ? "none" : svc.TranslationResult.Succeeded + " " + svc.TranslationResult.Message ) );
			CadAssembly root = document.GetProduct().RootAssembly;
			Console.WriteLine( "root assembly: " + ( root == null ? "none" : root.Name ) );
			if( root != null )
			{
				foreach( CadAssemblyOccurrence part in root.Occurrences )
				{
					Console.WriteLine( "part " + part.Id + ": " + part.Name );
				}
			}
			Console.WriteLine( "highest id: " + document.HighestAllocatedId );
			foreach( ImportExportReport report in document.ImportExportReports )
			{
				Console.WriteLine( "report " + report.ImportActionId + ": " + report.Message );
			}
			Console.WriteLine( "temporary data: " + document.UnshelveTemporaryData() );
			Console.WriteLine( "progress: " + tracker.Done + "/" + tracker.Total );
			Console.WriteLine( "pids registered: " + svc.ProcessIds.Count );
		}
	}
}
