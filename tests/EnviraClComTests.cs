using System;
using System.IO;
using System.Linq;
using envira_com_wrapper;
using Xunit;

namespace Envira.Tests
{
	public class EnviraClComTests
	{
		private static IEnvironmentInfoCOM EnvironmentInfo()
		{
			IEnvironmentInfoCOM environmentInfo;
			new EnviraClCOM().get_EnvironmentInfo(out environmentInfo);
			return environmentInfo;
		}

		[Fact]
		public void CreateZipFileCollectsTheProductLogAndTheReport()
		{
			string folder = TestMachine.Install("NSU", "<FilesToDelete/><FilesNoTimeLimit/><FilesTimeLimit><File>.\\logs\\nsu.log</File></FilesTimeLimit><FileVersions/>");
			TestMachine.WriteFile(Path.Combine(folder, "logs", "nsu.log"), "flashed", DateTime.Now);
			IEnvironmentInfoCOM environmentInfo = EnvironmentInfo();

			string zip;
			environmentInfo.CreateZipFile(AppName.NSU, TimeSelection.Hours, 24, out zip);
			string[] items;
			environmentInfo.GetZipFileList(zip, out items);
			File.Delete(zip);

			Assert.Contains(items, item => item.EndsWith("/Nokia/Envira/NSU/logs/nsu.log"));
			Assert.Contains("HW_SW_information.txt", items);
			Assert.Contains("FileList_Versions.txt", items);
			Assert.Contains("Envira_sysinfo.xml", items);
		}
	}
}
