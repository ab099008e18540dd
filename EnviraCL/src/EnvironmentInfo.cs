/*
 * Builds a diagnostic ZIP archive for one of the listed tool products, and can also delete or list
 * that product's logs. Each product's XML configuration file is found through productPaths and
 * expanded by convertBasePath; it lists files to copy with or without an age limit, files to
 * delete, and folders whose file versions are recorded. CreateZipFile fills static file lists and
 * a static XML document, then writes system details, the collected files, a version list and the
 * XML into one archive whose path is held in the static zipFileName. Because that state is shared,
 * one collection must finish before the next starts. GetPhoneInformation separately loads a COM
 * device API and appends a numbered phone summary to an existing archive.
 */
using System;
using System.Management;
using Microsoft.Win32;
using System.Diagnostics;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using ComponentAce.Compression.Archiver;
using ComponentAce.Compression.ZipForge;
using System.Security.Principal;
using Nokia.ProductApi.Communication;
using Nokia.ProductApi.ProductApiLoader;


using Nokia.ProductApi.Product;
using Nokia.ProductApi.HardwareTest;

using Nokia.ProductApi.ProductInformation;
using System.Threading;
using System.Net;


namespace EnviraCL
{
	/// <summary>
	/// Most state here is static, so it is shared by every instance and by every collection run.
	/// Only productPaths and arrRemoveFolders belong to an instance, and productPaths must be
	/// filled by the constructor before any configuration lookup.
	/// </summary>
	public class EnvironmentInfo
	{
		/// <summary>
		/// Files that are subject to the age filter in Zip. Log files that are too large go
		/// straight into the archive as cut text and are not added here. CreateZipFile clears this
		/// list after writing the archive.
		/// </summary>
		private static ArrayList arrFiles = new ArrayList(); // list of log files
		/// <summary>
		/// Files that Zip adds whatever their age, filled from the configuration's FilesNoTimeLimit
		/// section.
		/// </summary>
		private static ArrayList arrFilesNoTimeLimit = new ArrayList(); // list of log files
		/// <summary>
		/// One line per file, in the form "folder\name version". WriteDllVersions writes these
		/// lines into the archive, and CreateZipFile clears the list afterwards.
		/// </summary>
		private static ArrayList arrDllVersions = new ArrayList(); // list of DLL files versions
		/// <summary>
		/// Set by CreateZipFile before any other step. Every ZipString call during collection
		/// writes into this path, so it must already be assigned when GetOsInformation and
		/// CutnAddLogFile run.
		/// </summary>
		private static string zipFileName = ""; //variable to have full path of the generated ZIP file
		/// <summary>
		/// Written by a probe thread and read by GetOsInformation only after that thread's Join.
		/// The value is "True", "False", a timeout notice or an exception message.
		/// </summary>
		private static string strGoogleCon = "";
		private static string strFireResult1 = "";
		private static string strFireResult2 = "";

		/// <summary>
		/// Wraps a COM product API that is loaded once per application domain by the static
		/// constructor. All instances share the same static loader and product objects.
		/// </summary>
		public class ProductApi
		{
			private static IProductApiLoader m_ProductApiLoader;
			private static IProduct4 m_Product;

			/// <summary>
			/// Loading runs only once. Any failure, including a path returned by GetPAPIpath that
			/// does not exist, is swallowed and leaves m_Product null, so callers must check
			/// Product for null. Once UnloadProductApi has nulled the fields, this constructor does
			/// not run again, and later instances see a null Product.
			/// </summary>
			static ProductApi()
			{
				try
				{
					string strProductApiPath = GetPAPIpath();

					m_ProductApiLoader = new ProductApiLoaderClass();
					m_Product = (IProduct4)m_ProductApiLoader.LoadFromPath(strProductApiPath);
				}
				catch { }
			}

			/// <summary>
			/// Releases the COM references until the runtime reports a count of zero, then clears
			/// both static fields even if a release throws. After this call Product returns null
			/// for every instance.
			/// </summary>
			public void UnloadProductApi()
			{
				try
				{
					if (m_Product != null)
					{
						// ReleaseComObject returns the remaining reference count of the runtime
						// wrapper. The loop keeps releasing, pausing 300 ms between calls, until
						// that count reaches zero.
						int iReleaseCount = Marshal.ReleaseComObject(m_Product);

						while (iReleaseCount > 0)
						{
							Thread.Sleep(300);
							iReleaseCount = Marshal.ReleaseComObject(m_Product);
						}
					}

					if (m_ProductApiLoader != null)
					{
						int iReleaseCount = Marshal.ReleaseComObject(m_ProductApiLoader);

						while (iReleaseCount > 0)
						{
							Thread.Sleep(300);
							iReleaseCount = Marshal.ReleaseComObject(m_ProductApiLoader);
						}
					}

				}

				catch (NullReferenceException) { }
				catch (InvalidComObjectException) { }
				finally
				{
					// The fields are cleared in finally, so a failed release still leaves no stale
					// reference behind.
					m_Product = null;
					m_ProductApiLoader = null;
				}

			}

			public IProduct4 Product
			{
				get { return m_Product; }
			}

		}

		
		/// <summary>
		/// Each member name must match a name in the first column of productPaths exactly, because
		/// lookups compare against application.ToString(). The values 1 to 16 follow the row order
		/// of productPaths, but no code indexes by value.
		/// </summary>
		public enum AppName
		{
			NSUPro = 1,
			NSU = 2,
			NSUint = 3,
			MultiImeiReader = 4,
			Msu = 5,
			MsuInt = 6,
			Pst = 7,
			PstInt = 8,
			Phoenix = 9,
			NSU3 = 10,
			PDT = 11,
			NSUforRetail = 12,
			NFTA = 13,
			NokiaSoftwareRecoveryTool = 14,
			PIT = 15,
			TestingAndTuningTool = 16
		}
		/// <summary>
		/// Sequential layout so the fields line up with the structure that GlobalMemoryStatus
		/// fills. Only TotalPhysical is read.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct MemoryStatus
		{
			public uint Length;
			public uint MemoryLoad;
			public uint TotalPhysical;
			public uint AvailablePhysical;
			public uint TotalPageFile;
			public uint AvailablePageFile;
			public uint TotalVirtual;
			public uint AvailableVirtual;
		}
		[DllImport("kernel32.dll")]
		private static extern void GlobalMemoryStatus(out MemoryStatus stat);

		/// <summary>
		/// Return value and outputs are in bytes. GetOsInformation ignores the return value and
		/// divides the outputs by 1,000,000 to report MB.
		/// </summary>
		[DllImport("kernel32", CharSet = CharSet.Auto, SetLastError = false)]
		private static extern int GetDiskFreeSpaceEx(string lpDirectoryName,
													 out ulong lpFreeBytesAvailable,
													 out ulong lpTotalNumberOfBytes,
													 out ulong lpTotalNumberOfFreeBytes);

		/// <summary>
		/// The XML report is rebuilt by each GetOsInformation call. Node_1 is the current section
		/// that N2 appends to, Node_2 is the current child that N3 appends to, and Node_3 is the
		/// last leaf created.
		/// </summary>
		static XmlDocument doc;
		static XmlNode Node_1, Node_2, Node_3, enviraNode, docNode;

		/// <summary>
		/// Fills the product table that readConfigurationXML, convertBasePath and installedProducts
		/// search by name. Column 0 is the name and column 1 is the configuration path with a
		/// %PROGRAMFILES% prefix that convertBasePath expands.
		/// </summary>
		public EnvironmentInfo()
		{
			productPaths = new string[16, 2]{//[index][0-->name, 1-->path]
			{"NSUPro","%PROGRAMFILES%\\Nokia\\Envira\\NSUPro\\envira.xml"},
			{"NSU","%PROGRAMFILES%\\Nokia\\Envira\\NSU\\envira.xml"},
			{"NSUint","%PROGRAMFILES%\\Nokia\\Envira\\NSUint\\envira.xml"},
			{"MultiImeiReader","%PROGRAMFILES%\\Nokia\\Envira\\MultiImeiReader\\envira.xml"},
			{"Msu","%PROGRAMFILES%\\Nokia\\Envira\\Msu\\envira.xml"},
			{"MsuInt","%PROGRAMFILES%\\Nokia\\Envira\\MsuInt\\envira.xml"},
			{"Pst","%PROGRAMFILES%\\Nokia\\Envira\\Pst\\envira.xml"},
			{"PstInt","%PROGRAMFILES%\\Nokia\\Envira\\PstInt\\envira.xml"},
			{"Phoenix","%PROGRAMFILES%\\Nokia\\Envira\\Phoenix\\envira.xml"},
			{"NSU3","%PROGRAMFILES%\\Nokia\\Envira\\NSU3\\envira.xml"},
			{"PDT","%PROGRAMFILES%\\Nokia\\Envira\\PDT\\envira.xml"},
			{"NSUforRetail","%PROGRAMFILES%\\Nokia\\Envira\\NSUforRetail\\envira.xml"},
			{"NFTA","%PROGRAMFILES%\\Nokia\\Envira\\NFTA\\envira.xml"},
			{"NokiaSoftwareRecoveryTool","%PROGRAMFILES%\\Nokia\\Envira\\Nokia Software Recovery Tool\\envira.xml"},
			{"PIT","%PROGRAMFILES%\\Nokia\\Envira\\PIT\\envira.xml"},
			{"TestingAndTuningTool","%PROGRAMFILES%\\Nokia\\Envira\\TestingAndTuningTool\\envira.xml"}
			};
			arrRemoveFolders = new ArrayList();

		}


		private static string GetCommonProgramsFolder()
		{
			
			//we need to use environment variables,
			// because we do not know if we are using 64-bit system,
			// and in that case, this calling application is 32-bit application.

			string commonPrf = Environment.GetEnvironmentVariable("CommonProgramFiles(x86)");

			// When the (x86) variable is unset or empty, the special folder for the current
			// process is used instead.
			if (String.IsNullOrEmpty(commonPrf))
			{
				commonPrf = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
			}
			return commonPrf;
		}

		private static string GetProgramFilesFolder()
		{
			//we need to use environment variables,
			// because we do not know if we are using 64-bit system,
			// and in that case, this calling application is 32-bit application.

			string PrF = Environment.GetEnvironmentVariable("ProgramFiles(x86)");

			// Same fallback as the common folder: the (x86) variable wins when present, otherwise
			// the process's own Program Files folder is used.
			if (String.IsNullOrEmpty(PrF))
			{
				PrF = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			}
			return PrF;
		}

		/// <summary>
		/// function for deleting log files according to selected application
		/// </summary>
		/// <param name="application">Enum value which we want to use log files for deleting</param>
		/// <returns>List of deleted files</returns>
		/// <see cref="AppName">See the AppName public enum</see>
		public ArrayList DeleteLogFiles(AppName application)
		{
			// Returns only the files that were actually deleted, not every path that was listed.
			return GetLogFilenamesToDelete(application);

		}
		/// <summary>
		/// function for to list files according to selected application from directory and add them on the list.
		/// </summary>
		/// <param name="path">directory from which the funtion will collect log files</param>
		/// <param name="fileExtension">extension on the filename which are collected</param>
		/// <param name="arrDeleteFile">trashcan for log files</param>
		/// <returns>All files in the filename list, which was got from the earlier specified path and with certain file extensions</returns>
		private ArrayList GetFilesFromDirectory(string path, string fileExtension, ArrayList arrDeleteFile)
		{
			// A missing or unreadable directory is swallowed, and the list is returned unchanged.
			try
			{
				DirectoryInfo di = new DirectoryInfo(path);
				// The extension is wrapped in wildcards, so "log" becomes "*log*". That pattern
				// matches "app.log" and also "login.txt". Subfolders are not searched.
				FileInfo[] rgFiles = di.GetFiles("*" + fileExtension + "*", SearchOption.TopDirectoryOnly);
				foreach (FileInfo fi in rgFiles)
				{
					// The list is shared across configuration entries, so duplicate full paths are
					// skipped.
					if (!arrDeleteFile.Contains(fi.FullName))
					{
						arrDeleteFile.Add(fi.FullName);
					}
				}
			}
			catch { }

			return arrDeleteFile;

		}
		/// <summary>
		/// deletes the files which were listed in the configuration xml
		/// </summary>
		/// <param name="application">Enum value which we want to use log files for deleting</param>
		/// <returns>List of deleted files</returns>
		/// <see cref="AppName">See the AppName public enum</see>
		private ArrayList GetLogFilenamesToDelete(AppName application)
		{
			WinPath winPath = new WinPath();
			ArrayList arrDeleteFile = new ArrayList();

			// Each row holds [path, pattern]. An empty pattern means the path is a single file,
			// and a non-empty one means a folder search. A missing configuration returns zero
			// rows, so nothing is deleted.
			string[,] deletePath = readConfigurationXML(application.ToString(), "files/FilesToDelete", winPath); 
			
			for (int i = 0; i < deletePath.GetLength(0); i++)
			{
				if (deletePath[i, 1].Equals(""))
					arrDeleteFile.Add(deletePath[i,0]);
				else
					arrDeleteFile = GetFilesFromDirectory(deletePath[i, 0], deletePath[i, 1], arrDeleteFile);
			}

			ArrayList arrDeletedFiles = new ArrayList();
			foreach (string file in arrDeleteFile)
			{
				// Files that do not exist or cannot be deleted are silently left out of the
				// result.
				if (File.Exists(file))
				{
					try
					{
						File.Delete(file);
						arrDeletedFiles.Add(file);
					}
					catch { }
				}
			}
			return arrDeletedFiles;
		}
		/// <summary>
		/// function for creating .zip file in which is the log information about environment
		/// </summary>
		/// <param name="application">Enum value of the application whose log files are collected</param>
		/// <param name="Timetype">Enum value which indicates whether iTimeValue is given in hours or in minutes</param>
		/// <param name="iTimeValue">How many hours or minutes back the log files are collected</param>
		/// <param name="AdditionalSearchFolderPath">additional folder from which the function will collect other wanted log files</param>
		/// <returns>the location of created .zip file as string</returns>
		///<see cref="TimeSelection">MyTimeSelectionEnum</see>
		///<see cref="AppName">See the AppName public enum</see>
		public string CreateZipFile(AppName application, TimeSelection Timetype, int iTimeValue, string AdditionalSearchFolderPath)
		{
			// The "*" extension becomes the pattern "***", which matches every file in the top
			// level of the folder. These files go into the age-filtered list, so they are still
			// dropped in Zip if they are older than the time window.
			AddAllFilesWithExtension(AdditionalSearchFolderPath, "*");
			return CreateZipFile(application, Timetype, iTimeValue);
		}
		/// <summary>
		/// function for creating .zip file in which is the log information about environment
		/// </summary>
		/// <param name="application">Enum value of the application whose log files are collected</param>
		/// <param name="Timetype">Enum value which indicates whether iTimeValue is given in hours or in minutes</param>
		/// <param name="iTimeValue">How many hours or minutes back the log files are collected</param>
		/// <returns>the location of created .zip file as string</returns>
		///<see cref="TimeSelection">MyTimeSelectionEnum</see>
		///<see cref="AppName">See the AppName public enum</see>
		public string CreateZipFile(AppName application, TimeSelection Timetype, int iTimeValue)
		{
			//we want to work with WinPath class
			WinPath winPath = new WinPath();

			// Only one of the two values becomes non-zero. With any other Timetype both stay 0,
			// and then the hours branch compares against the current instant, so only files
			// written after the call starts pass the filter.
			int HoursBack = 0;
			int MinutesBack = 0;

			if (Timetype == TimeSelection.Hours)
			{
				HoursBack = iTimeValue;
			}
			else if (Timetype == TimeSelection.Minutes)
			{
				MinutesBack = iTimeValue;
			}

			// creating the filename for the later zipfile we will create
			zipFileName = winPath.strTempFolder + "Environment_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip";

			// Must run before the configuration loops. It builds the XML document, writes
			// HW_SW_information.txt into the new archive, and leaves Node_1 on the FileVersions
			// element, which AllFileVersions then appends to.
			GetOsInformation(application);

			// Single files and folder patterns from this section are copied regardless of their
			// age.
			string[,] logFile = readConfigurationXML(application.ToString(), "files/FilesNoTimeLimit", winPath);
			for (int i = 0; i < logFile.GetLength(0); i++)
			{
				if (logFile[i, 1].Equals(""))
					AddSingleFileNoTimeLimit(logFile[i, 0]);
				else
					AddAllFilesWithExtensionNoTimeLimit(logFile[i, 0], logFile[i, 1]);
			}

			// A single file goes through CutnAddLogFile, which checks its age and may cut it to
			// its last 3000 lines. Folder matches are only age-filtered later in Zip and are never
			// cut.
			logFile = readConfigurationXML(application.ToString(), "files/FilesTimeLimit", winPath);
			for (int i = 0; i < logFile.GetLength(0); i++)
			{
				if (logFile[i, 1].Equals(""))
					CutnAddLogFile(logFile[i, 0], HoursBack, MinutesBack);
				else
					AddAllFilesWithExtension(logFile[i, 0], logFile[i, 1]);
			}

			// Only column 0 is used here. Each folder is walked recursively, and its versions go
			// both into arrDllVersions and under the FileVersions XML element.
			logFile = readConfigurationXML(application.ToString(), "files/FileVersions", winPath);
			for (int i = 0; i < logFile.GetLength(0); i++)
			{
				AllFileVersions(logFile[i, 0]);
			}
			string zipCreate = "";
			try
			{
				// Zip returns the static zipFileName, which is the same value as the argument
				// passed here.
				zipCreate = Zip(zipFileName, arrFiles, arrFilesNoTimeLimit, HoursBack, MinutesBack);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			// The version list and the XML are written after Zip has closed its archive, because
			// ZipString opens the file again itself.
			WriteDllVersions();

			// HW-SW and OS information as XML and save the zip file
			string xml = doc.OuterXml.ToString();
			ZipString(zipFileName, "Envira_sysinfo.xml", xml);
			// Clearing the static lists stops the next run from repeating these files. This
			// clearing is reached only when Zip does not throw.
			arrFiles.Clear();
			arrFilesNoTimeLimit.Clear();
			arrDllVersions.Clear();

			return zipCreate;
		}
		/// <summary>
		/// adds a log file modified within the time limit to the zip file; files larger than 1 MB are cut to their last 3000 lines.
		/// </summary>
		/// <param name="strLogFile">absolute path of the log file</param>
		/// <param name="HoursBack">how many hours back the log information are included to the zip file</param>
		/// <param name="MinutesBack">how many minitues back the log information are included to the zip file</param>
		private static void CutnAddLogFile(string strLogFile, int HoursBack, int MinutesBack)
		{
			string strFileName = strLogFile;
			// Keeps the last backslash and the name after it, so "C:\logs\app.log" (backslash at
			// index 7, length 15) becomes "\app.log". That text is the item name used for cut
			// logs.
			strFileName = strFileName.Substring(strFileName.LastIndexOf('\\'), strFileName.Length - strFileName.LastIndexOf('\\'));
			try
			{
				if (File.Exists(strLogFile))
				{
					DateTime fileLastMod = File.GetLastWriteTime(strLogFile);
					// MinutesBack 0 selects the hours window. For example, with HoursBack 24 a
					// file written two hours ago passes, because now minus 24 hours is earlier
					// than its last write time.
					if (MinutesBack == 0)
					{
						DateTime now = DateTime.Now;
						if (now.AddHours(-HoursBack) < fileLastMod)
						{
							FileInfo fi = new FileInfo(strLogFile);
							// Files over 1,000,000 bytes are cut and stored as text at once.
							// Smaller files go to arrFiles, and Zip checks their age a second
							// time.
							if (fi.Length > 1000000)
							{

								ArrayList rgLines = new ArrayList();
								long i = 0;
								string strLogData = "...Log cutted by Envira (" + strLogFile + ").\r\n";

								// FileShare.ReadWrite allows reading a log that another process
								// still holds open for writing.
								FileStream fs = new FileStream(strLogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
								StreamReader sr = new StreamReader(fs);

								while (sr.Peek() >= 0)
								{
									rgLines.Add(sr.ReadLine());
									i++;
								}
								sr.Close();
								fs.Close(); // end of reading log file

								// Keeps only the tail of the file. With 5000 lines, indexes 2000
								// to 4999 are kept, which is 3000 lines. With 1200 lines, every
								// line is kept. The result starts with a header naming the source
								// path.
								for (int a = 0; a < i; a++)
								{
									if (i > 3000)
									{
										if (a >= i - 3000)
										{
											strLogData += rgLines[a];
											strLogData += "\r\n";
										}
									}
									else
									{
										strLogData += rgLines[a];
										strLogData += "\r\n";
									}
								}
								ZipString(zipFileName, strFileName, strLogData);
							}
							else
							{
								arrFiles.Add(strLogFile); //add all files if filesize less than 1Mb
							}
						}
					}
					else if (HoursBack == 0)
					{
						// Same steps as the hours branch, but the window is measured in minutes.
						// It is reached only when HoursBack is 0 and MinutesBack is not.
						if (DateTime.Now.AddMinutes(-MinutesBack) < fileLastMod)
						{
							FileInfo fi2 = new FileInfo(strLogFile);
							if (fi2.Length > 1000000)
							{

								ArrayList rgLines = new ArrayList();
								long i = 0;
								string strLogData = "...Log cutted by Envira (" + strLogFile + ").\r\n";

								FileStream fs = new FileStream(strLogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
								StreamReader sr = new StreamReader(fs);

								while (sr.Peek() >= 0)
								{
									rgLines.Add(sr.ReadLine());
									i++;
								}
								sr.Close();
								fs.Close(); // end of reading log file

								for (int a = 0; a < i; a++)
								{
									if (i > 3000)
									{
										if (a >= i - 3000)
										{
											strLogData += rgLines[a];
											strLogData += "\r\n";
										}
									}
									else
									{
										strLogData += rgLines[a];
										strLogData += "\r\n";
									}
								}
								ZipString(zipFileName, strFileName, strLogData);
							}
							else
							{
								arrFiles.Add(strLogFile); //add all files if filesize less than 1Mb
							}
						}
					}

				}
			}
			catch
			{
				// If reading or zipping the cut copy fails, the full file is queued for Zip
				// instead.
				arrFiles.Add(strLogFile);	//add file even if there is some problem with cutting too large files
			}
			
		}
		/// <summary>
		/// Reads the whole file whatever its size and stores it as text under a fixed item name,
		/// applying the same hours or minutes window as CutnAddLogFile. On any failure the original
		/// file is queued in arrFiles instead.
		/// </summary>
		private static void CutAdl3LogFile(string strFilepath, int HoursBack, int MinutesBack)
		{
			try
			{
				if (File.Exists(strFilepath))
				{
					DateTime fileLastMod = File.GetLastWriteTime(strFilepath);
					if (MinutesBack == 0)
					{
						DateTime now = DateTime.Now;
						if (now.AddHours(-HoursBack) < fileLastMod)
						{

							ArrayList rgLines = new ArrayList();
							long i = 0;
							string strLogData = "(adl3 log from " + strFilepath + ")\r\n";

							FileStream fs = new FileStream(strFilepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
							StreamReader sr = new StreamReader(fs);

							while (sr.Peek() >= 0)
							{
								rgLines.Add(sr.ReadLine());
								i++;
							}
							sr.Close();
							fs.Close(); // end of reading log file

							// Over 3000 lines, the header is replaced by a cut notice, so the
							// source path no longer appears in the stored text.
							if (i > 3000)
							{
								strLogData = "...adl3_flash.log cutted by Envira.\r\n";
							}

							for (int a = 0; a < i; a++)
							{
								if (i > 3000)
								{
									if (a > i - 3000)
									{
										strLogData += rgLines[a];
										strLogData += "\r\n";
									}
								}
								else
								{
									strLogData += rgLines[a];
									strLogData += "\r\n";
								}

							}
							ZipString(zipFileName, "adl_flash(3).log", strLogData);
						}
					}
					else if (HoursBack == 0)
					{
						if (DateTime.Now.AddMinutes(-MinutesBack) < fileLastMod)
						{
							ArrayList rgLines = new ArrayList();
							long i = 0;
							string strLogData = "(adl3 log from " + strFilepath + ")\r\n";

							FileStream fs = new FileStream(strFilepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
							StreamReader sr = new StreamReader(fs);

							while (sr.Peek() >= 0)
							{
								rgLines.Add(sr.ReadLine());
								i++;
							}
							sr.Close();
							fs.Close(); // end of reading log file

							if (i > 3000)
							{
								strLogData = "...adl3_flash.log cutted by Envira.\r\n";
							}

							for (int a = 0; a < i; a++)
							{
								if (i > 3000)
								{
									if (a > i - 3000)
									{
										strLogData += rgLines[a];
										strLogData += "\r\n";
									}
								}
								else
								{
									strLogData += rgLines[a];
									strLogData += "\r\n";
								}

							}
							ZipString(zipFileName, "adl_flash(3).log", strLogData);
						}
					}
				}
			}
			catch
			{
				arrFiles.Add(strFilepath);	//add file even if there is some problem with cutting too large files
			}
		}

		/// <summary>
		/// Unlike the extension helpers, this searches subfolders, and it does not skip paths that
		/// are already in the list.
		/// </summary>
		private static void AddAllFiles(string folderpath)
		{
			try
			{
				DirectoryInfo di = new DirectoryInfo(folderpath);
				FileInfo[] rgFiles = di.GetFiles("*.*", SearchOption.AllDirectories);
				foreach (FileInfo fi in rgFiles)
				{
					arrFiles.Add(fi.FullName);
				}
			}
			catch { }
		}


		/// <summary>
		/// Fills the list that is not age-filtered. It searches the top level only and does not
		/// remove duplicates.
		/// </summary>
		private static void AddAllFilesWithExtensionNoTimeLimit(string folderpath, string extension)
		{
			try
			{
				DirectoryInfo di = new DirectoryInfo(folderpath);
				FileInfo[] rgFiles = di.GetFiles("*" + extension + "*", SearchOption.TopDirectoryOnly);
				foreach (FileInfo fi in rgFiles)
				{
					arrFilesNoTimeLimit.Add(fi.FullName);
				}
			}
			catch { }
		}


		/// <summary>
		/// Same wildcard pattern as GetFilesFromDirectory, but it fills the age-filtered arrFiles
		/// and skips paths that are already listed.
		/// </summary>
		private static void AddAllFilesWithExtension(string folderpath, string extension)
		{
			try
			{
				DirectoryInfo di = new DirectoryInfo(folderpath);
				FileInfo[] rgFiles = di.GetFiles("*" + extension + "*", SearchOption.TopDirectoryOnly);
				foreach (FileInfo fi in rgFiles)
				{
					if (!arrFiles.Contains(fi.FullName))
					{
						arrFiles.Add(fi.FullName);
					}
				}
			}
			catch { }
		}
		
		/// <summary>
		/// Adds matches whose bare file name also starts with beginswith. The comparison is
		/// case-sensitive and follows the current culture rules of StartsWith.
		/// </summary>
		private static void AddAllFilesWithExtensionBeginsWith(string folderpath, string extension, string beginswith)
		{
			try
			{
				DirectoryInfo di = new DirectoryInfo(folderpath);
				FileInfo[] rgFiles = di.GetFiles("*" + extension + "*", SearchOption.TopDirectoryOnly);
				string fname;
				foreach (FileInfo fi in rgFiles)
				{
					fname = fi.Name.ToString();
					if  (fname.StartsWith(beginswith) )
					{
						if (!arrFiles.Contains(fi.FullName))
						{
							arrFiles.Add(fi.FullName);
						}
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Adds the path only if the file exists and is not already queued. The check uses the path
		/// exactly as written, so two spellings of the same file are both kept.
		/// </summary>
		private static void AddSingleFile(string strFilepath)
		{
			try
			{
				if (File.Exists(strFilepath))
				{
					if (!arrFiles.Contains(strFilepath))
					{
						arrFiles.Add(strFilepath);
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// The no-time-limit counterpart of AddSingleFile. It requires the file to exist and
		/// removes duplicate paths.
		/// </summary>
		private static void AddSingleFileNoTimeLimit(string strFilepath)
		{
			try
			{
				if (File.Exists(strFilepath))
				{
					if (!arrFilesNoTimeLimit.Contains(strFilepath))
					{
						arrFilesNoTimeLimit.Add(strFilepath);
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Runs on its own thread from GetOsInformation and reports only through strGoogleCon.
		/// HttpWebRequest throws a WebException for error statuses, so "False" is set only for a
		/// non-200 response that does not throw.
		/// </summary>
		private static void ConnectionAvailableGoogle()
		{
			string strServer = "http://www.google.com/";
			try
			{
				HttpWebRequest webreq = (HttpWebRequest)WebRequest.Create(strServer);
				// Timeout is in milliseconds, so 10000 is the 10 seconds named in the timeout
				// message.
				webreq.Timeout = 10000;
				HttpWebResponse webrsp = (HttpWebResponse)webreq.GetResponse();
				if (HttpStatusCode.OK == webrsp.StatusCode)
				{
					webrsp.Close();
					strGoogleCon = "True";
				}
				else
				{
					webrsp.Close();
					strGoogleCon = "False";
				}

			}
			catch (WebException ex)
			{
				// A timeout gets a fixed message. Any other WebException, such as a DNS failure or
				// an error status, records its own message text.
				if (ex.Status == WebExceptionStatus.Timeout)
				{
					strGoogleCon = "Connection Unavailable or Slow, 10 sec Timeout Reached";
				}
				else
				{
					strGoogleCon = ex.Message.ToString();
				}
			}
		}
		/// <summary>
		/// Same probe pattern as ConnectionAvailableGoogle, writing strFireResult1, but it waits
		/// one second before sending the request.
		/// </summary>
		private static void ConnectionAvailableFire1()
		{
			string strServer = "https://updates.example/oti/get_params.do?application_id=2";
			try
			{
				HttpWebRequest webreq = (HttpWebRequest)WebRequest.Create(strServer);
				webreq.Timeout = 10000;
				System.Threading.Thread.Sleep(1000);
				HttpWebResponse webrsp = (HttpWebResponse)webreq.GetResponse();
				if (HttpStatusCode.OK == webrsp.StatusCode)
				{
					webrsp.Close();
					strFireResult1 = "True";
				}
				else
				{
					webrsp.Close();
					strFireResult1 = "False";
				}

			}
			catch (WebException ex)
			{
				if (ex.Status == WebExceptionStatus.Timeout)
				{
					strFireResult1 = "Connection Unavailable or Slow, 10 sec Timeout Reached";
				}
				else
				{
					strFireResult1 = ex.Message.ToString();
				}
			}
		}
		/// <summary>
		/// Third probe, writing strFireResult2 with the same True, False or message results.
		/// </summary>
		private static void ConnectionAvailableFire2()
		{
			string strServer = "https://updates.example/oti/CareSuite";
			try
			{
				HttpWebRequest webreq = (HttpWebRequest)WebRequest.Create(strServer);
				webreq.Timeout = 10000;
				HttpWebResponse webrsp = (HttpWebResponse)webreq.GetResponse();
				if (HttpStatusCode.OK == webrsp.StatusCode)
				{
					webrsp.Close();
					strFireResult2 = "True";
				}
				else
				{
					webrsp.Close();
					strFireResult2 = "False";
				}

			}
			catch (WebException ex)
			{
				if (ex.Status == WebExceptionStatus.Timeout)
				{
					strFireResult2 = "Connection Unavailable or Slow, 10 sec Timeout Reached";
				}
				else
				{
					strFireResult2 = ex.Message.ToString();
				}
			}
		}

		/// <summary>
		/// Gathers host details into two parallel forms: a text report stored as
		/// HW_SW_information.txt, and XML sections under the Environment root that CreateZipFile
		/// stores later. The three network probes run on threads while local data is collected, and
		/// each one is joined before its result is read. The order of the Node_1 assignments
		/// decides which section each N2 call lands in.
		/// </summary>
		static void GetOsInformation(AppName application)
		{
			WinPath winPath = new WinPath();

			// The probes start first, so their waits of up to 10 seconds overlap with the WMI and
			// file work below instead of adding to it.
			Thread ThreadCon1 = new Thread(new ThreadStart(ConnectionAvailableGoogle));
			ThreadCon1.Start();
			Thread ThreadCon2 = new Thread(new ThreadStart(ConnectionAvailableFire1));
			ThreadCon2.Start();
			Thread ThreadCon3 = new Thread(new ThreadStart(ConnectionAvailableFire2));
			ThreadCon3.Start();
			
			//** Processor information
			string WMI_processor = "SELECT * FROM Win32_Processor";
			string[] WMI_processor_arr = new string[] { "DeviceID", 
														"Role", 
														"Status", 
														"Name", 
														"Caption", 
														"Version", 
														"Manufacturer", 
														"ProcessorId", 
														"CpuStatus",
														"DataWidth", 
														"AddressWidth", 
														"CurrentClockSpeed", 
														"MaxClockSpeed", 
														"ExtClock",	
														"Family", 
														"L2CacheSize", 
														"L2CacheSpeed", 
														"LoadPercentage", 
														"PowerManagementSupported", 
														"ProcessorType", 
														"SocketDesignation", 
														"StatusInfo", 
														"UpgradeMethod"};
			
			//** Operating System
			string WMI_os = "SELECT * FROM Win32_OperatingSystem";
			string[] WMI_os_arr = new string[]{"Caption", 
											"Version", 
											"BuildNumber", 
											"CSDVersion", 
											"ServicePackMajorVersion", 
											"ServicePackMinorVersion", 
											"BuildType",  //Enumeration
											"CodeSet", 
											"OSLanguage", 
											"FreePhysicalMemory", 
											"Manufacturer", 
											"Name", 
											"Status", 
											"SystemDrive", 
											"SystemDirectory",
											"WindowsDirectory"};

			//** Computer system
			string WMI_sys = "SELECT * FROM Win32_ComputerSystem";
			string[] WMI_sys_arr = new string[]{"Manufacturer", 
												"Model", 
												"Name", 
												"Domain", 
												"SystemType", 
												"TotalPhysicalMemory"};

			//** System Drivers
			string WMI_drv = "SELECT * FROM Win32_SystemDriver";
			string[] WMI_drv_arr = new string[]{"DisplayName",
												"State",
												"Status",
												"PathName"};

			//** USB info
			string WMI_USB_Hub = "SELECT * FROM Win32_USBhub";
			string[] WMI_USB_Hub_arr = new string[]{"Name",
												"DeviceID",
												"Status",
												"USBVersion"};

			string WMI_USB_Controller = "SELECT * FROM Win32_USBController";
			string[] WMI_USB_Controller_arr = new string[]{"Name",
												"DeviceID",
												"Status"};
			
			string WMI_USB_Controller_Device = "SELECT * FROM Win32_USBControllerDevice";
			string[] WMI_USB_Controller_Device_arr = new string[]{"Antecedent",
												"Dependent"};

			string WMI_USB_PnPEntitys = "SELECT * FROM Win32_PnPEntity";
			string[] WMI_USB_PnPEntitys_arr = new string[]{"Name",
							"DeviceID",
							"Manufacturer",
							"PNPDeviceID",
							"Service",
							"Status"};
			
			
			
			// A new document each run replaces the previous report. The static nodes below all
			// point into this document.
			doc = new XmlDocument();
			docNode = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
			doc.AppendChild(docNode);
			enviraNode = doc.CreateElement("Environment");
			doc.AppendChild(enviraNode);

			// The System section collects each N2 call up to the processor count.
			Node_1 = doc.CreateElement("System");
			enviraNode.AppendChild(Node_1);

			// string to write all collected info to
			string strInfo = "";

			string strTemp = "";
			string strResult = "";

			//OS version
			strTemp = Environment.OSVersion.ToString();
			strInfo += "\r\nOS version: " + strTemp + "\r\n";
			N2("Build", strTemp);

			// get Environment.ExpandEnvironmentVariables("%SystemDrive%");
			string strSysDir = Environment.ExpandEnvironmentVariables("%SystemDrive%");

			// Get available and total space in SysDrive
			ulong i64FreeBytesToCaller, i64TotalBytes, i64FreeBytes;
			// Values come back in bytes and are divided by 1,000,000, which gives decimal
			// megabytes. For example, 120,000,000,000 bytes is reported as 120000 MB.
			GetDiskFreeSpaceEx(strSysDir, out i64FreeBytesToCaller, out i64TotalBytes, out i64FreeBytes);
			i64FreeBytesToCaller = i64FreeBytesToCaller / 1000000;
			i64TotalBytes = i64TotalBytes / 1000000;

			//Administrator rights
			bool isAdmin = IsAdmin();
			strResult = isAdmin.ToString();
			strInfo += "Running as administrator: " + strResult + "\r\n";
			N2("AdminRights",strResult);

			//Physical memory
			try
			{
				
				// The memory figures sit in their own try, so a missing performance counter drops
				// only these entries and not the rest of the report.
				PerformanceCounter availableMemoryCounter = new PerformanceCounter("Memory", "Available MBytes");
				
				//Collect total physical memory
				MemoryStatus stat = new MemoryStatus();
				GlobalMemoryStatus(out stat);
				// Converted with 1024 × 1024, unlike the disk figures, so 2,147,483,648 bytes
				// becomes 2048 MB.
				long totalPhys = stat.TotalPhysical / (1024 * 1024);

				strInfo += "Physical Memory: Available " + availableMemoryCounter.NextValue().ToString() + " MB / Total " + totalPhys.ToString()
					+ " MB \r\n";

				// NextValue is sampled again here, so the XML value can differ slightly from the
				// text report.
				N2("PhysMemoryFree",availableMemoryCounter.NextValue().ToString()+" MB");
				N2("PhysMemoryTotal", totalPhys.ToString() + " MB");
			}
			catch { }

			// get system drive hard drive space information
			strInfo += "System (" + strSysDir + ") Hard Disk Space: Available "
				+ i64FreeBytesToCaller.ToString().Trim() + " MB / Total "
				+ i64TotalBytes.ToString().Trim() + " MB  \r\n";

			N2("SyStemHardDiskSpaceFree", i64FreeBytesToCaller.ToString().Trim() + " MB");
			N2("SystemHardDiskSpaceTotal", i64TotalBytes.ToString().Trim() + " MB");

			//check other system folder paths
			strInfo += "ProgramFiles folder path: " + winPath.strProgramFiles + "\r\n";
			N2("ProgramFilesFolder", winPath.strProgramFiles);
			strInfo += "CommonFiles folder path: " + winPath.strCommonProgramFiles + "\r\n";
			N2("CommonFilesFolder", winPath.strCommonProgramFiles);
			strInfo += "Application data folder path: " + winPath.strUserApplicationData + "\r\n";
			N2("AppDataFolder", winPath.strUserApplicationData);
			strInfo += "Common Application Data folder path: " + winPath.strCommonApplicationData + "\r\n";
			N2("CommonAppDataFolder", winPath.strCommonApplicationData);
			strInfo += "Temp folder path: " + winPath.strTempFolder + "\r\n";
			N2("TempFolder", winPath.strTempFolder);

			//WinNet dll version
			try
			{
				// Read from the system folder. The entry is skipped when the file has no version
				// resource or cannot be read.
				FileVersionInfo fi = FileVersionInfo.GetVersionInfo(winPath.strSystemFolder + "\\wininet.dll");
				if (fi.FileVersion != null)
				{
					strInfo += "wininet.dll version: " + fi.FileVersion.ToString() + "\r\n";
					N2("wininet.dll_Version", fi.FileVersion.ToString());
				}
			}
			catch { }

			//Server connections
			ThreadCon1.Join();
			// Each probe result is read only after its thread has been joined, so the static
			// string is final by then.
			strInfo += "Google availability (http://www.google.com/): " + strGoogleCon + "\r\n";
			N2("GoogleAvailability",strGoogleCon);
			ThreadCon2.Join();
			strInfo += "FiRe availability (https://updates.example/oti/get_params.do?application_id=2): " + strFireResult1 + "\r\n";
			N2("FiReAvailability", strFireResult1);
			ThreadCon3.Join();
			strInfo += "FiRe availability2 (https://updates.example/oti/CareSuite): " + strFireResult2 + "\r\n";
			N2("FiReAvailability2", strFireResult2);
			
			//Processor count
			strInfo += "Processor count: " + Environment.ProcessorCount.ToString() + "\r\n";
			N2("ProcessorCount", Environment.ProcessorCount.ToString());

			// Each WMI section first moves Node_1 to a new element, so the flat WMI_search
			// overload writes its properties there.
			Node_1 = doc.CreateElement("ProcessorInfo");
			enviraNode.AppendChild(Node_1);
			strInfo += "\r\nPROCESSOR INFORMATION:\r\n";
			strInfo += WMI_search(WMI_processor, WMI_processor_arr);
			
			Node_1 = doc.CreateElement("OSInfo");
			enviraNode.AppendChild(Node_1);
			strInfo += "\r\nOPERATING SYSTEM INFORMATION \r\n";
			strInfo += WMI_search(WMI_os, WMI_os_arr);

			Node_1 = doc.CreateElement("ComputerSystem");
			enviraNode.AppendChild(Node_1);
			strInfo += "\r\nCOMPUTER SYSTEM INFORMATION \r\n";
			strInfo += WMI_search(WMI_sys, WMI_sys_arr);

			Node_1 = doc.CreateElement("InstalledApplications");
			enviraNode.AppendChild(Node_1);
			strInfo += "\r\nINSTALLED (not all) PROGRAMS FROM WINDOWS REGISTRY (Add & Remove Programs):\r\n";
			strInfo += GetDSS_Versions();

			// GetRunningProcesses adds one Process element per process under this section.
			Node_1 = doc.CreateElement("RunningProcesses");
			enviraNode.AppendChild(Node_1);
			strInfo += "\r\nRunning processes: \r\n";
			strInfo += GetRunningProcesses();
			// Only the text report gets the USB help block. No XML is written for it.
			strInfo += USB_help();

			Node_1 = doc.CreateElement("USBHubDetails");
			enviraNode.AppendChild(Node_1);
			strInfo += "\r\nUSB HUB DETAILS:\r\n";
			// The three-argument overload wraps each WMI object in its own Item element, so
			// repeated objects stay separate in the XML.
			strInfo += WMI_search(WMI_USB_Hub, WMI_USB_Hub_arr,"3");

			Node_1 = doc.CreateElement("USBControllerDetails");
			enviraNode.AppendChild(Node_1);
			strInfo += "\r\nUSB CONTROLLER DETAILS:\r\n";
			strInfo += WMI_search(WMI_USB_Controller, WMI_USB_Controller_arr,"3");

			Node_1 = doc.CreateElement("USBControllerDeviceDetails");
			enviraNode.AppendChild(Node_1);
			strInfo += "\r\nUSB CONTROLLER DEVICE DETAILS:\r\n";
			strInfo += WMI_search(WMI_USB_Controller_Device, WMI_USB_Controller_Device_arr,"3");

			Node_1 = doc.CreateElement("PnPEntityDetails");
			enviraNode.AppendChild(Node_1);
			strInfo += "\r\nPnP ENTITY DETAILS:\r\n";
			strInfo += WMI_search(WMI_USB_PnPEntitys, WMI_USB_PnPEntitys_arr,"3");

			Node_1 = doc.CreateElement("InstalledDrivers");
			enviraNode.AppendChild(Node_1);
			strInfo += "\r\nINSTALLED DRIVERS \n(Name, State, Status, Path)\r\n";
			strInfo += WMI_search(WMI_drv, WMI_drv_arr,"3"); //** (Name, State, Status, Path)

			// Left as the current section on purpose, so that AllFileVersions, called later from
			// CreateZipFile, appends its File elements here.
			Node_1 = doc.CreateElement("FileVersions");
			enviraNode.AppendChild(Node_1);
			// This is the first write to the new archive. ZipString opens it with OpenOrCreate, so
			// this call creates the file.
			ZipString(zipFileName, "HW_SW_information.txt", strInfo);
		}

		/// <summary>
		/// Creates a text element under the current Node_1 section and makes it the new Node_2. Any
		/// N3 calls that follow nest under it.
		/// </summary>
		private static void N2(string element, string value)
		{
			Node_2 = doc.CreateElement(element);
			Node_2.AppendChild(doc.CreateTextNode(value));
			Node_1.AppendChild(Node_2);
		}

		/// <summary>
		/// Appends a text element under the Node_2 most recently made by N2. If no N2 call has run
		/// since the document was built, this has no valid parent.
		/// </summary>
		private static void N3(string element, string value)
		{
			Node_3 = doc.CreateElement(element);
			Node_3.AppendChild(doc.CreateTextNode(value));
			Node_2.AppendChild(Node_3);
		}
		//Check connection to given server, return string true or false
		private static string ConnectionAvailable(string strServer)
		{
			// Same probe logic as the three thread methods, but it returns the result instead of
			// storing it in a static field.
			try
			{
				HttpWebRequest webreq = (HttpWebRequest)WebRequest.Create(strServer);
				webreq.Timeout = 10000;
				HttpWebResponse webrsp = (HttpWebResponse)webreq.GetResponse();
				if (HttpStatusCode.OK == webrsp.StatusCode)
				{
					webrsp.Close();
					return "True";
				}
				else
				{
					webrsp.Close();
					return "False";
				}
			}
			catch (WebException ex)
			{
				if (ex.Status == WebExceptionStatus.Timeout)
				{
					return "Connection Unavailable or Slow, 10 sec Timeout Reached";
				}
				else
				{
					return ex.Message.ToString();
				}
			}
		}
		//** function for WMI searching without XML item node
		private static string WMI_search(string search, string[] arrInfo)
		{
			// Each property is written once into the text and once as an XML element directly
			// under Node_1. With several matching objects, such as two processors, the same
			// element names repeat in that section.
			string strInfo1 = "";
			ManagementObjectSearcher searcher = new ManagementObjectSearcher(search);
			int i = arrInfo.Length;
			
			foreach (ManagementObject mo in searcher.Get())
			{
				for (int a = 0; a < i; a++)
				{
					// A property that is null or not defined on the class throws, and the text and
					// XML record "N/A" for it instead.
					try
					{
						strInfo1 += arrInfo[a] + ": " + mo[arrInfo[a]].ToString() + "\r\n";
						N2(arrInfo[a], mo[arrInfo[a]].ToString());
					}
					catch
					{
						strInfo1 += arrInfo[a] + ": N/A\r\n";
						N2(arrInfo[a],"N/A");
					}
				}
				strInfo1 += "\r\n";
			}
			return strInfo1;
		}
		//** function for WMI searching with an XML item node for each found object
		private static string WMI_search(string search, string[] arrInfo, string xml2node)
		{
			string strInfo1 = "";
			ManagementObjectSearcher searcher = new ManagementObjectSearcher(search);
			int i = arrInfo.Length;

			foreach (ManagementObject mo in searcher.Get())
			{
				// Creates one Item element per WMI object, which becomes the parent for that
				// object's N3 property elements.
				N2("Item", "test");
				for (int a = 0; a < i; a++)
				{
					try
					{
						strInfo1 += arrInfo[a] + ": " + mo[arrInfo[a]].ToString() + "\r\n";
						N3(arrInfo[a], mo[arrInfo[a]].ToString());
					}
					catch
					{
						strInfo1 += arrInfo[a] + ": N/A\r\n";
						N3(arrInfo[a], "N/A");
					}
				}
				strInfo1 += "\r\n";
			}
			return strInfo1;
		}

		//Check if running as admin
		private static bool IsAdmin()
		{
			// Reports whether the current Windows identity is in the built-in Administrators role.
			WindowsIdentity identity = WindowsIdentity.GetCurrent();
			WindowsPrincipal principal = new WindowsPrincipal(identity);
			bool result = principal.IsInRole(WindowsBuiltInRole.Administrator);
			return result;
		}

		//Check what processes are running in computer
		private static string GetRunningProcesses()
		{
			// Adds one Process element per running process, each with Name and MemUsage children,
			// and returns the same data as text lines.
			long kiloBytes;  
			Process[] processes = Process.GetProcesses();
			string st = "";
			for (int i = 0; i < processes.Length; i++)
			{
				N2("Process", "name");
				// Paged memory is divided by 1000, so 52,428,800 bytes is shown as 52428 k.
				kiloBytes = processes[i].PagedMemorySize64 / 1000;
				st = st + processes[i].ProcessName + ", " + kiloBytes + " k\r\n";
				N3("Name", processes[i].ProcessName);
				N3("MemUsage", kiloBytes.ToString() + " k");
			}
			return st;
		}

		//Zip all files to one zip file
		private string Zip(string zipName, ArrayList sourceFile, ArrayList sourceFileNoTimeLimit, int HoursBack, int MinutesBack)
		{
			string fpath = "";
			string fname = "";

			DateTime fileLastMod;

			// Opens or creates the archive. GetOsInformation and any cut logs have usually written
			// into it already, so their entries are kept.
			ZipForge zip = new ZipForge();
			zip.FileName = zipName;
			zip.OpenArchive(FileMode.OpenOrCreate, FileAccess.ReadWrite);
			// With FullPath storage and BaseDir set to each file's own folder, each file is added
			// by its bare name relative to that folder.
			zip.Options.StorePath = StorePathMode.FullPath;

			foreach (string file in sourceFile)
			{
				try
				{

					// The age window is checked again here, so files queued by any helper into
					// arrFiles still obey the hours or minutes limit. Files that fail for any
					// reason, such as a missing or locked file, are skipped.
					if (MinutesBack == 0)
					{
						fileLastMod = File.GetLastWriteTime(file);
						DateTime now = DateTime.Now;
						if (now.AddHours(-HoursBack) < fileLastMod)
						{
							FileInfo fi = new FileInfo(file);
							fpath = fi.DirectoryName;
							zip.BaseDir = fpath;
							fname = fi.Name;
							zip.AddFiles(fname);

						}

					}
					else if (HoursBack == 0)
					{
						fileLastMod = File.GetLastWriteTime(file);
						if (DateTime.Now.AddMinutes(-MinutesBack) < fileLastMod)
						{
							FileInfo fi = new FileInfo(file);
							fpath = fi.DirectoryName;
							zip.BaseDir = fpath;
							fname = fi.Name;
							zip.AddFiles(fname);
						}
					}
				}
				catch { }
			}

			// These files skip the age check altogether.
			foreach (string file in sourceFileNoTimeLimit)
			{
				try
				{
					FileInfo fi = new FileInfo(file);
					fpath = fi.DirectoryName;
					zip.BaseDir = fpath;
					fname = fi.Name;
					zip.AddFiles(fname);
				}
				catch { }
			}


			zip.CloseArchive();
			return zipFileName;
		}
		//Zip a single string to zip file
		private static void ZipString(string zipName, string ItemName, string ZipString)
		{
			// Opens the archive, creates it if needed, adds one text entry under the given item
			// name, and closes it. Each call reopens the file, so calls must not overlap with an
			// open ZipForge instance on the same path.
			ZipForge zip = new ZipForge();
			zip.FileName = zipName;
			zip.OpenArchive(FileMode.OpenOrCreate, FileAccess.ReadWrite);
			zip.AddFromString(ItemName, ZipString);
			zip.CloseArchive();
		}


		//retrieve all dll versions from given directory and add them to arrList
		private static void AllDSSDllVersions(string folderpath)
		{
			// Recursively lists .dll files with their version into arrDllVersions. A file without
			// version data is still listed with only its path.
			string sa = "";
			try
			{
				DirectoryInfo di = new DirectoryInfo(folderpath);
				FileInfo[] rgFiles = di.GetFiles("*.dll", SearchOption.AllDirectories);
				foreach (FileInfo fi in rgFiles)
				{
					FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(fi.FullName);
					sa = fi.DirectoryName + "\\";
					sa = sa + fi.ToString();
					sa = sa + " ";
					if (myFileVersionInfo.FileVersion != null)
					{
						sa = sa + myFileVersionInfo.FileVersion.ToString();
					}
					arrDllVersions.Add(sa);
				}

			}
			catch { }
		}



		//retrieve all file versions from given directory and add them to arrList
		private static void AllFileVersions(string folderpath)
		{
			// Recursively lists every file in the folder. One exception, such as a folder that
			// cannot be read, ends the whole walk and drops the rest of the folder.
			string sa = "";
			try
			{
				DirectoryInfo di = new DirectoryInfo(folderpath);
				FileInfo[] rgFiles = di.GetFiles("*.*", SearchOption.AllDirectories);
				foreach (FileInfo fi in rgFiles)
				{
					// Each File element becomes the N3 parent for its Filename, Path and, when
					// present, Version children. This relies on Node_1 being the FileVersions
					// section.
					N2("File","name");
					FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(fi.FullName);
					sa = fi.DirectoryName + "\\";
					sa = sa + fi.ToString();
					sa = sa + " ";
					N3("Filename",fi.ToString());
					N3("Path", fi.DirectoryName);
					if (myFileVersionInfo.FileVersion != null)
					{
						sa = sa + myFileVersionInfo.FileVersion.ToString();
						N3("Version", myFileVersionInfo.FileVersion.ToString());
					}
					arrDllVersions.Add(sa);
				}

			}
			catch { }
		}

		//Write DLL versions to zip File
		private static void WriteDllVersions()
		{
			// Joins every collected version line with CRLF and stores the result as
			// FileList_Versions.txt in the current archive.
			string strAll = "";
			foreach (string version in arrDllVersions)
			{
				strAll = strAll + version;
				strAll = strAll + "\r\n";
			}
			ZipString(zipFileName, "FileList_Versions.txt", strAll);
		}

		/// <summary>
		/// Walks every uninstall entry under HKLM and keeps the lines that GetKeyValues accepts. A
		/// failure part way through returns the lines gathered so far.
		/// </summary>
		private static string GetDSS_Versions()
		{
			string outLogData = "";

			try
			{
				RegistryKey rkWinUninstall = Registry.LocalMachine;
				string strfn = "";
				rkWinUninstall = rkWinUninstall.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\");

				foreach (string sname in rkWinUninstall.GetSubKeyNames())
				{
					strfn = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
					strfn = strfn + sname;
					outLogData = outLogData + GetKeyValues(strfn);
				}
			}
			catch
			{
			}

			return outLogData;
		}


		/// <summary>
		/// Lists every item name in an existing archive. The local arrFiles hides the static field
		/// of the same name, so the collection state is not touched.
		/// </summary>
		public ArrayList GetZipFileList(string ZipFile)
		{
			ArrayList arrFiles = new ArrayList();

			ZipForge zip = new ZipForge();
			zip.FileName = ZipFile;
			zip.OpenArchive();

			ArchiveItem item = new ArchiveItem();
			// FindFirst reports whether any item matches. When it does, FindNext is called until
			// it returns false.
			if (zip.FindFirst("*.*", ref item))
			{
				do
				{
					arrFiles.Add(item.FileName);

				} while (zip.FindNext(ref item));
			}
			zip.CloseArchive();

			return arrFiles;
		}
		//Get namekeys and values from given path
		private static string GetKeyValues(string path)
		{
			// Returns "name: version" plus CRLF for accepted entries and an empty string
			// otherwise. A missing key or value is caught, so that entry yields an empty string.
			string strInfo2 = "";
			string appname = "";
			string appversion = "";
			try
			{
				//opening registry to uninstall section
				RegistryKey winUninstall = Registry.LocalMachine;

				//finding correct path in registry
				winUninstall = winUninstall.OpenSubKey(path);

				//get names
				foreach (string name in winUninstall.GetValueNames())
				{
					if (name == "DisplayName")
					{
						appname = winUninstall.GetValue(name).ToString();
					}
					if (name == "DisplayVersion")
					{
						appversion = winUninstall.GetValue(name).ToString();
					}
				}

				// Only display names in this fixed set, or starting with one of the listed
				// prefixes, are reported. These comparisons are case-sensitive.
				if (appname.StartsWith("ASIC Tool") ||
					appname == "BB5 Autotune" ||
					appname == "Diagnostic Log 2" ||
					appname.StartsWith("FastTrace") ||
					appname.StartsWith("Microsoft") ||
					appname == "Envira" ||
					appname == "Flash Update" ||
					appname == "FLS-4 Driver Installation" ||
					appname == "Fuse" ||
					appname == "Fuse Drivers" ||
					appname == "Fuse Drivers Internal" ||
					appname == "Installation Package for Warranty and Identification Check" ||
					appname.StartsWith("MSXML") ||
					appname == "NDF SDK" ||
					appname.StartsWith("Nokia") ||
					appname == "PC Connectivity Solution" ||
					appname == "Phoenix Service Software" ||
					appname == "Phoenix Internal Service Software" ||
					appname == "Phone Flasher Plug-In" ||
					appname == "TSS Communication API" ||
					appname == "TSS Communication API int" ||
					appname == "TSS Instrument API" ||
					appname == "TSS Product API" ||
					appname == "Zebra" ||
					appname == "Zune")
				{
					strInfo2 = appname;
					strInfo2 = strInfo2 + ": " + appversion + "\r\n";
					N2("App", "Name");
					N3("Application", appname);
					N3("Version", appversion);
				}
			}
			catch
			{
			}

			return strInfo2;
		}


		/// <summary>
		/// Returns fixed help text that is appended to the text report only. It does not depend on
		/// the machine.
		/// </summary>
		private static string USB_help()
		{
			string strUSB = "";
			strUSB = strUSB + "\r\n*********************************************************************************************************************************\r\n";
			strUSB = strUSB + "How to check Is USB hub used and what is USB version\r\n\r\n";
			strUSB = strUSB + "Version:\r\n";
			strUSB = strUSB + "- search PnP entity for attached Nokia phone\r\n";
			strUSB = strUSB + "- locate phone from USB CONTROLLER DEVICE DETAILS\r\n";
			strUSB = strUSB + "- compare last part in Antecedent line (e.g. &E8) with USB CONTROLLER DETAILS DeviceID\r\n";
			strUSB = strUSB + "\t\t\t- if value matches with USB2 Enhanced Host Controller, USB 2 is used, otherwise USB 1\r\n\r\n";
			strUSB = strUSB + "EXAMPLE:\r\n";
			strUSB = strUSB + "1* Nokia 95 connected (notice difference in ID: \\ vs \\\\)";
			strUSB = strUSB + "\r\n2* USB controller version 1 was used \r\n";
			strUSB = strUSB + "3* other IDs that are associated with &E8 USB controller (ID searched from PnP ENTITY DETAILS)\r\n";
			strUSB = strUSB + "\t\t-in this case Nokia 95 was connected to USB hub in keyboard\r\n";
			strUSB = strUSB + "4* If Phone is connected to root hub, only Phone related USB CONTROLLER DEVICES and USB\\ROOT_HUB are associated to same USB CONTROLLER\r\n\r\n";
			strUSB = strUSB + "PnP ENTITY DETAILS:\r\n";
			strUSB = strUSB + "Name: Nokia N95 8GB USB Phone Parent\r\n";
			strUSB = strUSB + "DeviceID: USB\\VID_0421&PID_0070\\6&14272943&0&2    <---ID 1* \r\n";
			strUSB = strUSB + "Manufacturer: Nokia\r\n";
			strUSB = strUSB + "PNPDeviceID: USB\\VID_0421&PID_0070\\6&14272943&0&2\r\n";
			strUSB = strUSB + "Service: nmwcd\r\n";
			strUSB = strUSB + "Status: OK\r\n\r\n";
			strUSB = strUSB + "USB CONTROLLER DETAILS:\r\n";
			strUSB = strUSB + "Name: Intel(R) 82801GB USB Universal Host Controller - 27C8\r\n";
			strUSB = strUSB + "DeviceID: PCI\\VEN_8086&DEV_27C8&SUBSYS_01A81028&REV_01\\3&172E68DD&0&E8   <---&E8 2* \r\n";
			strUSB = strUSB + "Status: OK\r\n\r\n";
			strUSB = strUSB + "USB CONTROLLER DEVICE DETAILS:\r\n";
			strUSB = strUSB + "Antecedent: \\host01.example\root\\cimv2:Win32_USBController.DeviceID=PCI\\VEN_8086&DEV_27C8&SUBSYS_01A81028&REV_01\\3&172E68DD&0&E8   <---&E8 2* \r\n";
			strUSB = strUSB + "Dependent: \\host01.example\root\\cimv2:Win32_PnPEntity.DeviceID=USB\\VID_0421&PID_0070\\6&14272943&0&2     <---ID 1* \r\n\r\n";
			strUSB = strUSB + "3* \r\n";
			strUSB = strUSB + "USB Root Hub\r\n";
			strUSB = strUSB + "Generic USB Hub\r\n";
			strUSB = strUSB + "HID Keyboard Device\r\n";
			strUSB = strUSB + "HID-compliant consumer control device\r\n";
			strUSB = strUSB + "HID-compliant device\r\n";
			strUSB = strUSB + "USB Human Interface Device\r\n";
			strUSB = strUSB + "USB Composite Device\r\n\r\n";
			strUSB = strUSB + "*********************************************************************************************************************************\r\n";

			return strUSB;
		}

		//Pick correct papi from different possible paths and return it
		private static string GetPAPIpath()
		{
			// Candidates are checked in array order, and the first one that exists wins.
			WinPath winPath = new WinPath();
			string[] spath = new string[]{
				winPath.strProgramFiles + @"\Nokia\TssProductApiA\ta_main.dll",
				winPath.strCommonProgramFiles + @"\Nokia\Service Layer\A\NslProductApi\ta_main.dll",
				winPath.strCommonProgramFiles + @"\Nokia\Service Layer\F\NslProductApi\ta_main.dll",
				winPath.strCommonProgramFiles + @"\Nokia\Service Layer\C\NslProductApi\ta_main.dll",
				winPath.strCommonProgramFiles + @"\Nokia\Service Layer\B\NslProductApi\ta_main.dll",
				winPath.strCommonProgramFiles + @"\Nokia\Service Layer\H\NslProductApi\ta_main.dll",
				winPath.strProgramFiles + @"\Nokia\Nokia Software Updater 3\productapi\ta_main.dll",
				winPath.strCommonProgramFiles + @"\Nokia\Service Layer\E\NslProductApi\ta_main.dll",
			};

			foreach (string paths in spath)
			{
				if (File.Exists(paths))
				{
					return paths;
				}
			}
			// When no candidate exists, the first path is returned anyway, and the static
			// ProductApi constructor then fails quietly.
			return winPath.strProgramFiles + @"\Nokia\TssProductApiA\ta_main.dll";
		}

		/// <summary>
		/// Information is gathered only when this call opens the connection itself. If the
		/// connection was already open, strInfo stays empty, nothing is written to the archive, and
		/// the connection is still closed below.
		/// </summary>
		public string GetPhoneInformation(string ZipFileName)
		{
			ProductApi ppapi = new ProductApi();
			string strInfo = "";
			string strProdCode = "";
			// Product is null when the API could not be loaded or has been unloaded, and in that
			// case an empty string is returned.
			if (ppapi.Product != null)
			{
				try
				{
					//connect if not already connected
					if (!ppapi.Product.Communication.Connection.IsOpen)
					{
						// Connects over the USB bus. Each later read may throw, and any exception
						// ends in the catch, which returns the partial text with the error
						// message.
						ppapi.Product.Communication.Connection.Open("BUS_NAME:USB");

						strInfo = "___ " + DateTime.Now.ToString() + " ___________________________________________\r\n\r\n";
						ppapi.Product.ProductInformation.Rpc0.Refresh();
						strProdCode = ppapi.Product.ProductInformation.Rpc0.ProductType;

						string strTypeDesignator = "Type Designator: ";
						strInfo += strTypeDesignator + strProdCode + "\r\n";
						string strProdCodePhone = "ProductCode: ";
						strProdCodePhone += ppapi.Product.ProductInformation.ProductInfo.ReadProductionInfo(EnumInfoProduction.extTypeCode);
						strInfo += strProdCodePhone + "\r\n";
						string strHWID = "HardwareID: ";
						strHWID += ppapi.Product.ProductInformation.ProductInfo.ReadVersion(EnumInfoVersion.mcuHW);
						strInfo += strHWID + "\r\n";
						string strSIM = "Sim Status: ";
						strSIM += ppapi.Product.HardwareTest.SimStatus.GetSimStatus().ToString();
						strInfo += strSIM + "\r\n";

						string strMCU = "MCU SW Version: ";
						strMCU += ppapi.Product.ProductInformation.ProductInfo.ReadVersion(EnumInfoVersion.mcuSW);
						// Line breaks inside the MCU version text become spaces, so the version
						// stays on one report line.
						strMCU = strMCU.Replace("\r\n", " ");
						strInfo += strMCU + "\r\n";
						string strENO = "ENO SW Version: ";
						strENO += ppapi.Product.ProductInformation.ProductInfo.ReadVersion2(EnumInfoVersion2.cmtSW);
						strInfo += strENO + "\r\n";
						string strAPE = "APE SW Core Version: ";
						strAPE += ppapi.Product.ProductInformation.ProductInfo.ReadVersion2(EnumInfoVersion2.apeCoreSW);
						strInfo += strAPE + "\r\n\r\n";
					}
				}
				catch (Exception ex)
				{
					//disconnect if already connected
					if (ppapi.Product.Communication.Connection.IsOpen)
					{
						// Closes the connection before returning the error text, so a failed read
						// does not leave the device connected.
						ppapi.Product.Communication.Connection.Close();
					}
					return strInfo + "\r\n" + ex.Message.ToString() + "\r\n";
				}

				// Appends to the archive only when information was read and the archive already
				// exists.
				if ((strInfo != "") && (File.Exists(ZipFileName)))
				{
					//find next Phone information filename
					string filename = "";
					string strNr = "";
					int num1 = -1;
					int num2 = -1;
					// Numbering starts at 1. If any PhoneInfo entries exist, the highest number is
					// incremented. With entries 1 and 3 the new one is 4, with only entry 1 it is
					// 2, and with none it is 1.
					int maxnum = 1;
					
					
					ComponentAce.Compression.ZipForge.ZipForge zip = new ComponentAce.Compression.ZipForge.ZipForge();
					zip.FileName = ZipFileName;
					zip.OpenArchive();

					//parse filename with pattern: "PhoneInfo(*.txt"
					ArchiveItem item = new ArchiveItem();
					if (zip.FindFirst("PhoneInfo(*.txt", ref item))
					{
						do
						{
							filename = item.FileName;
							num1 = filename.IndexOf("(");
							num2 = filename.IndexOf(")");
							// For "PhoneInfo(12)_X.txt", "(" is at 9 and ")" is at 12, so
							// Substring(10, 2) gives "12".
							strNr = filename.Substring(num1 + 1, num2 - num1 - 1);
							int nr = Int32.Parse(strNr);
							if (nr > maxnum)
							{
								maxnum = nr;
							}
						} while (zip.FindNext(ref item));
						maxnum++;
					}
					zip.CloseArchive();

					ZipString(ZipFileName, "PhoneInfo(" + maxnum + ")_" + strProdCode + ".txt", strInfo);
				}

				//disconnect if already connected
				if (ppapi.Product.Communication.Connection.IsOpen)
				{
					// Runs on the success path whether or not this call opened the connection.
					ppapi.Product.Communication.Connection.Close();
				}
				return strInfo;
			}
			return strInfo;
		}
		
		
		/// <summary>
		/// Rows are [name, configuration path], filled by the constructor. The name column must
		/// match the AppName member names.
		/// </summary>
		public string[,] productPaths;
		private ArrayList arrRemoveFolders;

		/// <summary>
		/// Chooses whether the iTimeValue passed to CreateZipFile counts hours or minutes.
		/// </summary>
		public enum TimeSelection
		{
			Hours = 1,
			Minutes = 2
		}

		/// <summary>
		/// Finds the product's configuration file, loads it, and turns each child of the node at
		/// xmlpath into a row of [expanded path, pattern]. A missing file, a missing node or a bad
		/// entry is caught, and a 0×2 table is returned, so the callers' loops do nothing.
		/// </summary>
		public string[,] readConfigurationXML(string product, string xmlpath, WinPath p){
			try
			{

				String strPath = "";
				// An unknown product name leaves strPath empty. convertBasePath then throws on the
				// empty string, and the catch returns an empty table.
				for (int c = 0; c < productPaths.GetLength(0); c++)
				{
					if (productPaths[c, 0].Equals(product))
					{
						strPath = productPaths[c, 1];
						break;
					}
				}

				XmlDocument doc = new XmlDocument();				
				String[] pathAndNode = convertBasePath(strPath, p, product);
				doc.Load(pathAndNode[0]); 
				XmlNode node = doc.SelectSingleNode(xmlpath);
				// The table is sized from the child count, so every child must convert cleanly or
				// the whole section is lost to the catch.
				String[,] pathArray = new String[node.ChildNodes.Count, 2];

				if (node.HasChildNodes)
				{
					for (int i = 0; i < node.ChildNodes.Count; i++)
					{
						// The product name is passed on so that relative entries starting with "."
						// resolve against this product's configuration folder.
						pathAndNode = convertBasePath(node.ChildNodes[i].InnerText, p, product);
						pathArray[i,0] = pathAndNode[0];
						pathArray[i,1] = pathAndNode[1];
					}
				}
				return pathArray;		
			}

			catch (Exception)
			{
				return new String[0, 2];
			}
		}

		/// <summary>
		/// Returns [path, pattern]. A quoted pattern is split off first, then a leading "." or a
		/// %VARIABLE% prefix is expanded through WinPath. Paths with no variable, or with an
		/// unknown one, come back unchanged.
		/// </summary>
		public string[]  convertBasePath(string path, WinPath p, string product)
		{
			String[] pathAndNode = new String[2];
			pathAndNode[0] = "";
			pathAndNode[1] = "";

			// For Tool\logs"log", Split gives "log" as the pattern. The two removals at the last
			// quote then trim "log" and the first quote away, leaving Tool\logs.
			if (path.Contains("\""))
			{
				pathAndNode[1] = path.Split('"')[1];
				path = path.Remove(path.LastIndexOf('"'));
				path = path.Remove(path.LastIndexOf('"'));
			}	
		
			// A path starting with "." is relative to the product's configuration folder. The
			// pattern already split off is kept in pathAndNode[1].
			if (path[0].Equals('.')) //relative to the product's configuration folder
			{
				String strDefaultPath = "";
				for (int c = 0; c < productPaths.GetLength(0); c++)
				{
					if (productPaths[c, 0].Equals(product))
					{
						strDefaultPath = productPaths[c, 1];
						break;
					}
				}
				// Drops the file name from the configuration path, so
				// %PROGRAMFILES%\A\B\envira.xml becomes %PROGRAMFILES%\A\B. The recursive call
				// expands that folder, and ".\logs" is then appended as "\logs".
				strDefaultPath = strDefaultPath.Remove(strDefaultPath.LastIndexOf('\\'), strDefaultPath.Length-strDefaultPath.LastIndexOf('\\'));
				String[] defaultPathAndNode = convertBasePath(strDefaultPath, p, product);
				pathAndNode[0] = defaultPathAndNode[0] + path.Remove(0, 1);
				return pathAndNode;
			}
	
			// %PROGRAMFILES%\A\x.xml splits into "", "PROGRAMFILES" and "\A\x.xml". The variable
			// name is at index 1 and the rest of the path at index 2.
			String[] pathArray = path.Split('%');
			if (pathArray.Length < 3) //no %VARIABLE%: a full path
			{
				pathAndNode[0] = path;
				return pathAndNode;
			}

			// Variable names are matched case-sensitively, so they must be upper case in the
			// configuration.
			if (pathArray[1].Equals("COMMONPROGRAMFILES"))
            {
				pathAndNode[0] = p.strCommonProgramFiles + pathArray[2];
				return pathAndNode;
            }
			if (pathArray[1].Equals("PROGRAMFILES"))
			{
				pathAndNode[0] = p.strProgramFiles + pathArray[2];
				return pathAndNode;
			}
			if (pathArray[1].Equals("APPDATA"))
			{
				pathAndNode[0] = p.strUserApplicationData + pathArray[2];
				return pathAndNode;
			}
			if (pathArray[1].Equals("LOCALAPPDATA"))
			{
				pathAndNode[0] = p.strLocalApplicationData + pathArray[2];
				return pathAndNode;
			}
			if (pathArray[1].Equals("PROGRAMDATA"))
			{
				pathAndNode[0] = p.strCommonApplicationData + pathArray[2];
				return pathAndNode;
			}
			if (pathArray[1].Equals("WINSYS"))
			{
				pathAndNode[0] = p.strSystemFolder + pathArray[2];
				return pathAndNode;
			}
			if (pathArray[1].Equals("WINDIR"))
			{
				pathAndNode[0] = p.strWindowsFolder + pathArray[2];
				return pathAndNode;
			}
			if (pathArray[1].Equals("TEMP"))
			{
				pathAndNode[0] = p.strTempFolder + pathArray[2];
				return pathAndNode;
			}

			// An unrecognised variable leaves the path exactly as written, including its percent
			// signs.
			pathAndNode[0] = path;
			return pathAndNode;
		}

		/// <summary>
		/// Reports a product as installed when its expanded configuration file exists. Product
		/// names fill the array from the start.
		/// </summary>
		public String[] installedProducts()
		{
			WinPath p = new WinPath();
			// The array always has 20 slots. Slots after the last installed product stay null, so
			// callers must stop at the first null.
			String[] installedPaths = new String[20];
			int count = 0;
			for (int i = 0; i < productPaths.GetLength(0); i++)
			{
				// An empty product name is enough here because every table path starts with a
				// variable and never with ".".
				String[] checkPath = convertBasePath(productPaths[i, 1], p, "");
				if (File.Exists(checkPath[0]))
				{
					installedPaths[count] = productPaths[i, 0];
					count++;
				}
			}
			return installedPaths;
		}
	}
}
