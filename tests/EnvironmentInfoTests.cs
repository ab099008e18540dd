/*
 * Calls EnviraCL.EnvironmentInfo directly for three jobs: finding installed products under
 * ProgramFiles(x86), turning an envira.xml path into a folder-and-extension pair, and reading one
 * list of a product's envira.xml as rows of such pairs.
 */
using System;
using System.IO;
using System.Linq;
using EnviraCL;
using Xunit;

namespace Envira.Tests
{
	// What the COM wrapper does not offer, through EnviraCL.EnvironmentInfo.
	public class EnvironmentInfoTests
	{
		[Fact]
		public void InstalledProductsAreThoseWhoseEnviraXmlExists()
		{
			// A separate ProgramFiles folder keeps products installed by other tests out of the
			// result. The finally block restores the process-wide variable.
			string programFiles = Path.Combine(TestMachine.Root, "OtherProgramFiles");
			TestMachine.WriteFile(Path.Combine(programFiles, "Nokia", "Envira", "PIT", "envira.xml"), "<files/>", DateTime.Now);
			TestMachine.WriteFile(Path.Combine(programFiles, "Nokia", "Envira", "Nokia Software Recovery Tool", "envira.xml"), "<files/>", DateTime.Now);
			TestMachine.WriteFile(Path.Combine(programFiles, "Nokia", "Envira", "NSU", "readme.txt"), "no envira.xml", DateTime.Now);
			Environment.SetEnvironmentVariable("ProgramFiles(x86)", programFiles);

			string[] installed;
			try
			{
				installed = new EnvironmentInfo().installedProducts();
			}
			finally
			{
				Environment.SetEnvironmentVariable("ProgramFiles(x86)", TestMachine.ProgramFiles);
			}

			// A folder name with spaces is expected without them. NSU has no envira.xml, so it is
			// absent. The result can hold nulls, which are filtered out.
			Assert.Equal(new[] { "NokiaSoftwareRecoveryTool", "PIT" }, installed.Where(product => product != null).OrderBy(product => product));
		}

		[Fact]
		public void ConvertBasePathMapsVariablesRelativePathsAndExtensions()
		{
			WinPath p = new WinPath();
			EnvironmentInfo environmentInfo = new EnvironmentInfo();
			string[,] variables = {
				{ "COMMONPROGRAMFILES", p.strCommonProgramFiles }, { "PROGRAMFILES", p.strProgramFiles },
				{ "APPDATA", p.strUserApplicationData }, { "LOCALAPPDATA", p.strLocalApplicationData },
				{ "PROGRAMDATA", p.strCommonApplicationData }, { "WINSYS", p.strSystemFolder },
				{ "WINDIR", p.strWindowsFolder }, { "TEMP", p.strTempFolder } };

			for (int i = 0; i < variables.GetLength(0); i++)
			{
				// Each %VAR% becomes the matching WinPath folder. With no quoted extension, the
				// second element is empty.
				Assert.Equal(new[] { variables[i, 1] + "\\Nokia\\a.log", "" }, environmentInfo.convertBasePath("%" + variables[i, 0] + "%\\Nokia\\a.log", p, "NSU"));
			}
			Assert.Equal(new[] { TestMachine.ProgramFiles + "\\Nokia\\Envira\\Phoenix\\logs\\a.log", "" }, environmentInfo.convertBasePath(".\\logs\\a.log", p, "Phoenix"));
			// A quoted extension splits the path: the folder keeps its trailing backslash, and the
			// extension goes second.
			Assert.Equal(new[] { p.strUserApplicationData + "\\Nokia\\logs\\", ".log" }, environmentInfo.convertBasePath("%APPDATA%\\Nokia\\logs\\\".log\"", p, "NSU"));
			Assert.Equal(new[] { "C:\\Logs\\", ".log" }, environmentInfo.convertBasePath("C:\\Logs\\\".log\"", p, "NSU"));
		}

		[Fact]
		public void ReadConfigurationXmlReadsOneListOfAnInstalledProduct()
		{
			TestMachine.Install("PDT", "<FilesNoTimeLimit/><FilesTimeLimit/>"
				+ "<FileVersions><Folder>.\\bin</Folder><Folder>%TEMP%\\pdt\\\".dll\"</Folder></FileVersions>");
			WinPath p = new WinPath();
			EnvironmentInfo environmentInfo = new EnvironmentInfo();

			string[,] versions = environmentInfo.readConfigurationXML("PDT", "files/FileVersions", p);

			// Each row is a folder and an extension. The relative .\bin is resolved under the
			// product's folder.
			Assert.Equal(new[,] { { TestMachine.ProgramFiles + "\\Nokia\\Envira\\PDT\\bin", "" }, { p.strTempFolder + "\\pdt\\", ".dll" } }, versions);
			// PDT's envira.xml has no FilesToDelete element, and NFTA is not installed, so both
			// calls give empty arrays.
			Assert.Empty(environmentInfo.readConfigurationXML("PDT", "files/FilesToDelete", p));
			Assert.Empty(environmentInfo.readConfigurationXML("NFTA", "files/FileVersions", p));
		}
	}
}
