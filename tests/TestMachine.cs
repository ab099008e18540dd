using System;
using System.IO;
using System.IO.Compression;

namespace Envira.Tests
{
	// The Windows folders that WinPath reads, set once per process under a temporary folder:
	// ProductApi looks for the Product API only once, in its static constructor.
	static class TestMachine
	{
		/// <summary>
		/// A new GUID per process keeps runs from sharing or overwriting each other's files.
		/// </summary>
		public static readonly string Root = Path.Combine(Path.GetTempPath(), "envira-tests-" + Guid.NewGuid().ToString("N"));
		public static readonly string ProgramFiles = Path.Combine(Root, "ProgramFiles");
		public static readonly string Wmi = Path.Combine(Root, "wmi");

		static TestMachine()
		{
			Environment.SetEnvironmentVariable("ProgramFiles(x86)", ProgramFiles);
			Environment.SetEnvironmentVariable("CommonProgramFiles(x86)", Path.Combine(Root, "CommonFiles"));
			Environment.SetEnvironmentVariable("SystemDrive", "/");
			Environment.SetEnvironmentVariable("WMI_REPOSITORY", Wmi);
			Directory.CreateDirectory(Wmi);
			// This must exist before the first ProductApi use, since its static constructor looks
			// only once.
			WriteFile(Path.Combine(ProgramFiles, "Nokia", "TssProductApiA", "ta_main.dll"), "", DateTime.Now);
		}

		// Installs a product: its envira.xml with these lists (inner XML of the files element); returns its folder.
		public static string Install(string product, string lists)
		{
			string folder = Path.Combine(ProgramFiles, "Nokia", "Envira", product);
			Directory.CreateDirectory(folder);
			// The root element is files, which matches the "files/..." paths the tests query.
			File.WriteAllText(Path.Combine(folder, "envira.xml"), "<?xml version=\"1.0\"?><files>" + lists + "</files>");
			return folder;
		}

		public static string ZipText(string zip, string item)
		{
			// The item must exist in the archive, because GetEntry returns null for a missing
			// name.
			using (ZipArchive archive = ZipFile.OpenRead(zip))
			using (StreamReader reader = new StreamReader(archive.GetEntry(item).Open()))
			{
				return reader.ReadToEnd();
			}
		}

		public static string WriteFile(string path, string text, DateTime changed)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			// Set after the write, since writing the file would reset the time.
			File.SetLastWriteTime(path, changed);
			return path;
		}
	}
}
