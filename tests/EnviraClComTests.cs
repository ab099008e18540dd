/*
 * Drives EnviraClCOM and the IEnvironmentInfoCOM it hands out against a fake machine under a
 * temporary folder. TestMachine's setup points ProgramFiles(x86), WMI and the Product API there,
 * Install writes each product's envira.xml, and WriteFile sets modification times so the time
 * limits can be tested. Each test uses its own product names so that installs in the shared root
 * do not mix. Each test calls the COM methods, reads the resulting zip back and asserts on item
 * names and texts.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using envira_com_wrapper;
using Xunit;

namespace Envira.Tests
{
	// What a COM client calls: EnviraClCOM, then the IEnvironmentInfoCOM it hands out.
	public class EnviraClComTests
	{
		/// <summary>
		/// Every call builds a new EnviraClCOM, so tests share nothing between calls except files
		/// on disk.
		/// </summary>
		private static IEnvironmentInfoCOM EnvironmentInfo()
		{
			IEnvironmentInfoCOM environmentInfo;
			new EnviraClCOM().get_EnvironmentInfo(out environmentInfo);
			return environmentInfo;
		}

		private static string[] Items(string zip)
		{
			string[] items;
			EnvironmentInfo().GetZipFileList(zip, out items);
			return items;
		}

		[Fact]
		public void CreateZipFileWithHoursCollectsTheListedFilesAndTheReport()
		{
			// A path starting with .\ is resolved against the product's folder. A quoted extension
			// such as ".log" stands for every file with that extension in the folder.
			string folder = TestMachine.Install("NSU", "<FilesToDelete/>"
				+ "<FilesNoTimeLimit><File>.\\settings.ini</File></FilesNoTimeLimit>"
				+ "<FilesTimeLimit><File>.\\logs\\\".log\"</File><File>.\\big\\trace.txt</File></FilesTimeLimit>"
				+ "<FileVersions><Folder>.\\bin</Folder></FileVersions>");
			// The file is five days old but is still expected in the zip, because FilesNoTimeLimit
			// ignores age.
			TestMachine.WriteFile(Path.Combine(folder, "settings.ini"), "[nsu]", DateTime.Now.AddDays(-5));
			TestMachine.WriteFile(Path.Combine(folder, "logs", "new.log"), "new", DateTime.Now);
			// Three days old, so the 24-hour limit keeps it out.
			TestMachine.WriteFile(Path.Combine(folder, "logs", "old.log"), "old", DateTime.Now.AddDays(-3));
			StringBuilder trace = new StringBuilder();
			// Each line is 26 characters, so the trace is about 2.6 MB. The asserts expect only
			// its last 3000 lines, 097001 to 100000, behind a cut marker.
			for (int line = 1; line <= 100000; line++)
			{
				trace.AppendFormat("line {0:000000} of the trace\r\n", line);
			}
			TestMachine.WriteFile(Path.Combine(folder, "big", "trace.txt"), trace.ToString(), DateTime.Now);
			TestMachine.WriteFile(Path.Combine(folder, "bin", "tool.dll"), "tool", DateTime.Now);
			// Only DeviceID and Name are given, so the report must show N/A for ProcessorId.
			File.WriteAllText(Path.Combine(TestMachine.Wmi, "Win32_Processor.txt"), "DeviceID=CPU0\nName=Test CPU 3000\n");

			string zip;
			EnvironmentInfo().CreateZipFile(AppName.NSU, TimeSelection.Hours, 24, out zip);
			string[] items = Items(zip);
			// ZipText looks items up by exact name, so the cut trace and the two reports are
			// expected under their bare names at the archive root.
			string cut = TestMachine.ZipText(zip, "trace.txt");
			string versions = TestMachine.ZipText(zip, "FileList_Versions.txt");
			string report = TestMachine.ZipText(zip, "HW_SW_information.txt");
			// Deleting before the asserts removes the zip even when an assert fails.
			File.Delete(zip);

			// EndsWith is used because collected files are stored under their full path without
			// the root, which starts with the random temporary folder.
			Assert.Contains(items, item => item.EndsWith("/Nokia/Envira/NSU/settings.ini"));
			Assert.Contains(items, item => item.EndsWith("/Nokia/Envira/NSU/logs/new.log"));
			Assert.DoesNotContain(items, item => item.EndsWith("old.log"));
			Assert.Contains("Envira_sysinfo.xml", items);
			Assert.StartsWith("...Log cutted by Envira (", cut);
			Assert.Contains("line 097001 of the trace\r\n", cut); // the last 3000 lines
			Assert.Contains("line 100000 of the trace\r\n", cut);
			Assert.DoesNotContain("line 097000 ", cut);
			Assert.Contains("tool.dll", versions);
			Assert.Contains("Name: Test CPU 3000\r\n", report);
			Assert.Contains("ProcessorId: N/A\r\n", report);
		}

		[Fact]
		public void CreateZipFileWithMinutesAddsTheRecentFilesOfTheAdditionalFolder()
		{
			string folder = TestMachine.Install("NSUint", "<FilesToDelete/><FilesNoTimeLimit/>"
				+ "<FilesTimeLimit><File>.\\logs\\recent.log</File><File>.\\logs\\early.log</File></FilesTimeLimit><FileVersions/>");
			// These files are 5 and 45 minutes old, against a 30-minute window, so only recent.log
			// should be taken.
			TestMachine.WriteFile(Path.Combine(folder, "logs", "recent.log"), "recent", DateTime.Now.AddMinutes(-5));
			TestMachine.WriteFile(Path.Combine(folder, "logs", "early.log"), "early", DateTime.Now.AddMinutes(-45));
			string additional = Path.Combine(TestMachine.Root, "additional");
			TestMachine.WriteFile(Path.Combine(additional, "dump.txt"), "dump", DateTime.Now);
			// Two hours old, so it falls outside the window, just as dump.txt falls inside it.
			TestMachine.WriteFile(Path.Combine(additional, "stale.txt"), "stale", DateTime.Now.AddHours(-2));

			string zip;
			EnvironmentInfo().CreateZipFile(AppName.NSUint, TimeSelection.Minutes, 30, additional, out zip);
			string[] items = Items(zip);
			File.Delete(zip);
			// The folder does not exist, yet a zip is still expected, with no exception.
			EnvironmentInfo().CreateZipFile(AppName.NSUint, TimeSelection.Minutes, 30, Path.Combine(TestMachine.Root, "none"), out zip);
			bool madeWithoutFolder = File.Exists(zip);
			File.Delete(zip);

			Assert.Contains(items, item => item.EndsWith("/logs/recent.log"));
			Assert.DoesNotContain(items, item => item.EndsWith("early.log"));
			Assert.Contains(items, item => item.EndsWith("/additional/dump.txt"));
			Assert.DoesNotContain(items, item => item.EndsWith("stale.txt"));
			Assert.True(madeWithoutFolder);
		}

		[Fact]
		public void GetPhoneInformationReadsThePhoneIntoTheNextPhoneInfoItem()
		{
			// GetPhoneInformation writes into an existing zip, so an empty archive is created
			// first.
			string zip = EmptyZip("phone.zip");
			string phone = TestMachine.WriteFile(Path.Combine(TestMachine.Root, "phone.txt"), "ProductType=RM-1\nextTypeCode=059X123\n"
				+ "mcuHW=2001\nmcuSW=V 10.0.1\ncmtSW=ENO 2.1\napeCoreSW=APE 3.2\nSimStatus=SimOk\n", DateTime.Now);
			Environment.SetEnvironmentVariable("PRODUCT_API_PHONE", phone);

			string first, second;
			try
			{
				EnvironmentInfo().GetPhoneInformation(zip, out first);
				// A second call on the same zip adds a new item numbered (2) rather than replacing
				// (1); both carry the product type RM-1.
				EnvironmentInfo().GetPhoneInformation(zip, out second);
			}
			finally
			{
				Environment.SetEnvironmentVariable("PRODUCT_API_PHONE", null);
			}

			Assert.Contains("Type Designator: RM-1\r\nProductCode: 059X123\r\nHardwareID: 2001\r\nSim Status: SimOk\r\n"
				+ "MCU SW Version: V 10.0.1\r\nENO SW Version: ENO 2.1\r\nAPE SW Core Version: APE 3.2\r\n", first);
			Assert.Equal(new[] { "PhoneInfo(1)_RM-1.txt", "PhoneInfo(2)_RM-1.txt" }, Items(zip).OrderBy(item => item));
			// The returned text is the same as the text stored in the zip item.
			Assert.Equal(second, TestMachine.ZipText(zip, "PhoneInfo(2)_RM-1.txt"));
		}

		[Fact]
		public void GetPhoneInformationWithoutAPhoneReportsTheFailureAndLeavesTheZip()
		{
			// PRODUCT_API_PHONE is not set here, so opening the USB connection fails.
			string zip = EmptyZip("nophone.zip");

			string information;
			EnvironmentInfo().GetPhoneInformation(zip, out information);

			// The failure message comes back in the output text instead of as an exception, and
			// the zip stays empty.
			Assert.Contains("No phone found on BUS_NAME:USB", information);
			Assert.Empty(Items(zip));
		}

		private static string EmptyZip(string name)
		{
			string zip = Path.Combine(TestMachine.Root, name);
			// Creating the archive in Create mode and disposing it writes a valid zip with no
			// entries.
			System.IO.Compression.ZipFile.Open(zip, System.IO.Compression.ZipArchiveMode.Create).Dispose();
			return zip;
		}

		[Fact]
		public void DeleteLogFilesDeletesAndReturnsTheListedFilesThatExist()
		{
			// missing.log is listed but never written, so it must not be reported. kept.txt
			// matches neither a name nor the .tmp extension.
			string folder = TestMachine.Install("NSUPro", "<FilesToDelete><File>.\\logs\\a.log</File><File>.\\logs\\\".tmp\"</File>"
				+ "<File>.\\logs\\missing.log</File></FilesToDelete><FilesNoTimeLimit/><FilesTimeLimit/><FileVersions/>");
			string[] files = { "a.log", "b.tmp", "c.tmp", "kept.txt" };
			foreach (string file in files)
			{
				TestMachine.WriteFile(Path.Combine(folder, "logs", file), file, DateTime.Now);
			}

			string[] deleted;
			EnvironmentInfo().DeleteLogFiles(AppName.NSUPro, out deleted);

			// Backslashes become '/' so Path.GetFileName splits the names on any platform. The
			// names are sorted because the deletion order is not asserted.
			Assert.Equal(new[] { "a.log", "b.tmp", "c.tmp" }, deleted.Select(file => Path.GetFileName(file.Replace('\\', '/'))).OrderBy(file => file));
			Assert.Equal(new[] { "kept.txt" }, files.Where(file => File.Exists(Path.Combine(folder, "logs", file))));
		}

		[Fact]
		public void EnviraClComGivesEnviraCLsVersionAndItsProductOfTheSameName()
		{
			// Phoenix and Pst are installed side by side to check that only the requested
			// product's files are collected.
			TestMachine.WriteFile(Path.Combine(TestMachine.Install("Phoenix", "<FilesToDelete/><FilesNoTimeLimit><File>.\\phoenix.log</File></FilesNoTimeLimit><FilesTimeLimit/><FileVersions/>"), "phoenix.log"), "phoenix", DateTime.Now);
			TestMachine.WriteFile(Path.Combine(TestMachine.Install("Pst", "<FilesToDelete/><FilesNoTimeLimit><File>.\\pst.log</File></FilesNoTimeLimit><FilesTimeLimit/><FileVersions/>"), "pst.log"), "pst", DateTime.Now);
			EnviraClCOM envira = new EnviraClCOM();

			string version;
			envira.get_EnviraVersion(out version);
			string zip;
			EnvironmentInfo().CreateZipFile(AppName.Phoenix, TimeSelection.Hours, 1, out zip);
			string[] items = Items(zip);
			File.Delete(zip);

			// The COM version string is expected to be the assembly version of EnviraCL.
			Assert.Equal(typeof(EnviraCL.EnvironmentInfo).Assembly.GetName().Version.ToString(), version);
			Assert.Contains(items, item => item.EndsWith("/Phoenix/phoenix.log"));
			Assert.DoesNotContain(items, item => item.EndsWith("pst.log"));
			// No test installs NSUPilots, and DeleteLogFiles is expected to throw
			// ArgumentException for it.
			Assert.Throws<ArgumentException>(() => EnvironmentInfo().DeleteLogFiles(AppName.NSUPilots, out items));
		}
	}
}
