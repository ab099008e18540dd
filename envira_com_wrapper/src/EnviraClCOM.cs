using System.Reflection;
using System.Runtime.InteropServices;

namespace envira_com_wrapper
{
    /// <summary>
    /// The Envira Class Library class is meant to be used by client application. 
    /// This class will create the zip file which contains all the log files. 
    /// </summary>  
    [ComVisible(true)]
    [Guid("10680B7D-927E-4a64-9237-2DA8A6C2FDF9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IEnviraClCOM
    {
        /// <summary>
        /// Returns the interface to enviornment Info COM object
        /// </summary>
        /// <param name="environmentInfo">an interface to environment info object</param>
        void get_EnvironmentInfo(out IEnvironmentInfoCOM environmentInfo);

        /// <summary>
        /// Returns the version number of Envira Class Library
        /// </summary>
        /// <param name="version">Version number</param>
        void get_EnviraVersion(out string version);
    }

    /// <summary>
    /// Each instance creates one EnvironmentInfoCOM in its constructor and hands that same object
    /// to every get_EnvironmentInfo caller, so they all share it.
    /// </summary>
    public class EnviraClCOM : IEnviraClCOM
    {
        private IEnvironmentInfoCOM EnvironmentInfo;

        public EnviraClCOM()
	    {
            EnvironmentInfo = new EnvironmentInfoCOM();
	    }

        /// <summary>
        /// Returns the interface to enviornment Info COM object
        /// </summary>
        /// <param name="environmentInfo">an interface to environment info object</param>
        public void get_EnvironmentInfo(out IEnvironmentInfoCOM environmentInfo)
        {
            environmentInfo = EnvironmentInfo;
        }

        /// <summary>
        /// Returns the version number of Envira Class Library
        /// </summary>
        /// <param name="version">Version number</param>
        public void get_EnviraVersion(out string version)
        {
            // Returned only if the load yields null; when EnviraCL cannot be located,
            // Assembly.Load throws and the exception reaches the caller instead.
            version = "0.0.0.0";
            Assembly assemblyInfo = Assembly.Load("EnviraCL");
            if (assemblyInfo != null)
            {
                // Reports the EnviraCL assembly version, not this wrapper's own.
                System.Version versionInfo = assemblyInfo.GetName().Version;
                version = versionInfo.ToString();
            }
        }
    }
}
