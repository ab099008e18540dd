using System.Runtime.InteropServices;

namespace envira_com_wrapper
{
    /// <summary>
    /// This interface class provides a public interface to create zip file. 
    /// </summary>    
    [ComVisible(true)]
    [Guid("F13AD0B5-D2E8-4d80-9B1A-3828BC07D4A3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IEnvironmentInfoCOM 
    {
        /// <summary>
        /// This function creates a ZIP file which contains all the log file list.
        /// </summary>
        /// <param name="application">Name of the application</param>
        /// <param name="timeSelecton">Parameters to decide the log all the log files</param>
        /// <param name="iTimeValue">Time value</param>        
        /// <param name="zipFileName">zip file name</param>            
        void CreateZipFile(AppName application, TimeSelection timeSelecton, int iTimeValue, out string zipFileName);

        /// <summary>
        /// This function creates a ZIP file which contains all the log file list.
        /// </summary>
        /// <param name="application">Name of the application</param>
        /// <param name="timeSelecton">Parameters to decide the log all the log files</param>
        /// <param name="iTimeValue">Time value</param>        
        /// <param name="additionalSearchFloderPath">to add additional files to zip file</param>
        /// <param name="zipFileName">zip file name</param>     
        void CreateZipFile(AppName application, TimeSelection timeSelecton,
                                             int iTimeValue, string additionalSearchFloderPath, out string zipFileName);

        /// <summary>
        /// Get the phone information
        /// </summary>
        /// <param name="zipFileName">Zip file name as input</param>
        /// <param name="phoneInformation">Phone information</param>
        void GetPhoneInformation(string zipFileName, out string phoneInformation);

        /// <summary>
        /// Getting a list of file inside a zip file
        /// </summary>
        /// <param name="zipFileName">Zip file name inpu</param>
        /// <param name="listOfFiles">List of files</param>
        void GetZipFileList(string zipFileName, out string[] listOfFiles);

        /// <summary>
        /// Deleting all the log files of the specified application
        /// </summary>
        /// <param name="application">application name</param>
        /// <param name="listOfDeletedFiles">List of files which are deleted</param>
        void DeleteLogFiles(AppName application, out string[] listOfDeletedFiles);

    }
}
