/*
 * Gathers common Windows folder locations into public string fields, all filled once by the
 * constructor. Both program-files folders prefer the x86 environment variables and fall back to
 * the .NET special folder when those are missing.
 */
using System;
using System.IO;

namespace EnviraCL {
    public class WinPath {
        // common path
        public string strCommonProgramFiles;
        public string strProgramFiles;
        public string strCommonApplicationData;
        public string strUserApplicationData;
        public string strLocalApplicationData;
        public string strSystemFolder;
        public string strWindowsFolder;
        public string strTempFolder;


        /// <summary>
        /// Every path is resolved here once, so later environment changes do not reach these
        /// fields.
        /// </summary>
        public WinPath() {

            strCommonProgramFiles       = GetCommonProgramsFolder();
            strProgramFiles             = GetProgramFilesFolder();
            strCommonApplicationData    = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            strUserApplicationData      = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            strLocalApplicationData     = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            strSystemFolder             = Environment.GetFolderPath(Environment.SpecialFolder.System);
            // Read from the environment, so this is null if windir is unset.
            strWindowsFolder            = System.Environment.GetEnvironmentVariable("windir");
            // Unlike the other fields, GetTempPath returns a path ending in a directory separator.
            strTempFolder               = System.IO.Path.GetTempPath();


        }

        protected string GetCommonProgramsFolder() {
            string strReturnValue = Environment.GetEnvironmentVariable("CommonProgramFiles(x86)");
            // An empty variable is treated like a missing one, so the special folder is used.
            if (String.IsNullOrEmpty(strReturnValue)) {
                strReturnValue = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
            }
            return strReturnValue;
        }

        public string GetProgramFilesFolder() {
            string strReturnValue = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            // Same fallback as GetCommonProgramsFolder, so on systems without the x86 variable
            // this yields the native ProgramFiles folder.
            if (String.IsNullOrEmpty(strReturnValue)) {
                strReturnValue = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }
            return strReturnValue;
        }

    } 
}
