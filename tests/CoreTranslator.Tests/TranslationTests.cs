using System;
using System.Diagnostics;
using System.IO;
using Xunit;
using Selmevex.Core.Framework.Utility;

namespace CoreTranslator.Tests
{
	// Each translation runs through the CAD host stand-in in this process, so all stay in this
	// class and run one after the other.
	public class TranslationTests
	{
		static readonly string work = Directory.CreateDirectory( Path.Combine( Path.GetTempPath(), "CoreTranslatorTests" ) ).FullName;
		/// <summary>
		/// Main runs in this process, so the host names its cache store after this pid. The tests
		/// expect flushed files in an Import folder under it.
		/// </summary>
		static readonly string cacheFolder = ApplicationInfo.GetSelmevexCoreTempDirectoryPath() + "Cache_" + Process.GetCurrentProcess().Id + "/Import";
		/// <summary>
		/// Matches LoggingDocument's path for the kRemoteTranslation application type.
		/// </summary>
		static readonly string logFile = ApplicationInfo.GetSelmevexCoreTempDirectoryPath() + "kRemoteTranslation.log";

		static string JtFile( string name, string text )
		{
			string path = Path.Combine( work, name );
			File.WriteAllText( path, text );
			return path;
		}

		/// <summary>
		/// Console output is restored in finally, even if Main throws, so later tests print
		/// normally.
		/// </summary>
		static string Host( params string[] args )
		{
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut( output );
			try
			{
				CadHost.Program.Main( args );
			}
			finally
			{
				Console.SetOut( console );
			}
			return output.ToString();
		}

		/// <summary>
		/// Gives an empty string when no log exists, so a Length taken first serves as a baseline
		/// and Substring shows only the new entries.
		/// </summary>
		static string Log()
		{
			return File.Exists( logFile ) ? File.ReadAllText( logFile ) : string.Empty;
		}

		/// <summary>
		/// Removes either a file or a folder at that path, since one test puts a file there.
		/// </summary>
		static void DeleteCacheFolder()
		{
			if( File.Exists( cacheFolder ) )
				File.Delete( cacheFolder );
			if( Directory.Exists( cacheFolder ) )
				Directory.Delete( cacheFolder, true );
		}

		[Fact]
		public void HelperWithoutPidLogsAndExits()
		{
			int logged = Log().Length;
			string helper = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "CoreTranslator.exe" );
			// No -pid is passed, so the helper has no host to reach; the test expects it to log
			// the argument error and exit within 60 seconds.
			using( Process process = Process.Start( new ProcessStartInfo( "mono", "\"" + helper + "\" -i bracket.jt" ) { UseShellExecute = false } ) )
			{
				Assert.True( process.WaitForExit( 60000 ) );
			}
			Assert.Contains( "CoreTranslator cannot be run since arguments are incorrect.", Log().Substring( logged ) );
		}

		[Fact]
		public void ImportHandsTheHostEveryPartAndFlushesTheCache()
		{
			string file = JtFile( "bracket.jt", "Version 9.5 JT\nBolt\nNut\n" );
			DeleteCacheFolder();
			string output = Host( "import", "kJT", file );
			Assert.Contains( "result: True", output );
			// The host document starts with highest id 0, so Bolt and Nut get ids 1 and 2 under
			// the root named after the file.
			Assert.Contains( "root assembly: bracket\npart 1: Bolt\npart 2: Nut\nhighest id: 2\nreport 1: Read 2 parts", output );
			Assert.Contains( "pids registered: 0", output );
			Assert.True( File.Exists( Path.Combine( cacheFolder, "0.cache" ) ) );

			// The parts read join the host's root assembly, with ids above the host's highest.
			output = Host( "import", "kJT", file, "Base" );
			Assert.Contains( "part 1: Base\npart 2: Bolt\npart 3: Nut\nhighest id: 3", output );

			DeleteCacheFolder();
			// Set in this process so that the helper it starts inherits the variable.
			Environment.SetEnvironmentVariable( "SELMEVEX_CACHE", "off" );
			try
			{
				Assert.Contains( "result: True", Host( "import", "kJT", file ) );
			}
			finally
			{
				Environment.SetEnvironmentVariable( "SELMEVEX_CACHE", null );
			}
			Assert.False( Directory.Exists( cacheFolder ) );

			// A file where the folder should be makes Directory.CreateDirectory fail in
			// FlushCacheDocuments. The test expects that error in the log while the translation
			// still reports success.
			File.WriteAllText( cacheFolder, "in the way" );
			int logged = Log().Length;
			Assert.Contains( "result: True", Host( "import", "kJT", file ) );
			Assert.Contains( "Error saving data to cache", Log().Substring( logged ) );
			DeleteCacheFolder();
		}

		[Fact]
		public void ExportWritesEachHostPartOnce()
		{
			string file = Path.Combine( work, "out.jt" );
			// The host gives Bolt and Nut ids 1 and 2 and shelves data. After the export, the
			// shelf still holds that data and the tracker shows 2 of 2 steps.
			string output = Host( "export", "kJT", file, "Bolt", "Nut" );
			Assert.Equal( "Version 9.5 JT\nBolt\nNut\n", File.ReadAllText( file ) );
			Assert.Contains( "result: True", output );
			Assert.Contains( "temporary data: host data\nprogress: 2/2\npids registered: 0", output );
		}

		[Fact]
		public void OnlyJtFilesAreTranslated()
		{
			// Only kJT is accepted, so an import as kInterChange fails with no root assembly, even
			// for a valid JT file.
			string output = Host( "import", "kInterChange", JtFile( "bracket.jt", "Version 9.5 JT\nBolt\n" ) );
			Assert.Contains( "result: False Only jt files can be imported out-of-process\nroot assembly: none", output );

			// A file without the header line fails to read and leaves no root assembly.
			output = Host( "import", "kJT", JtFile( "plain.jt", "Bolt\n" ) );
			Assert.Contains( "result: False", output );
			Assert.Contains( "root assembly: none", output );

			string file = Path.Combine( work, "refused.jt" );
			// Deleted first, so that its absence after the refused export shows nothing was
			// written.
			File.Delete( file );
			Assert.Contains( "result: False", Host( "export", "kInterChange", file, "Bolt" ) );
			Assert.False( File.Exists( file ) );
		}
	}
}
