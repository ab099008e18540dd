/*
 * Drives the COM wrapper from the command line in the way a COM client would. In delete mode it
 * only removes the application's listed log files and prints their paths. Otherwise it prints the
 * EnviraCL version and the installed products, then creates a zip for the time window. It then
 * adds the connected phone's information to that same zip and lists the zip's items.
 */
using System;
using System.Linq;
using envira_com_wrapper;

namespace Example
{
    /// <summary>
    /// Does the COM client's part (as NSU or Phoenix would): creates EnviraClCOM and calls its methods.
    /// Usage: Example.exe AppName (Hours|Minutes) value [additional folder] | Example.exe AppName delete
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // A delete call needs two arguments and any other call needs three. For example, "NSU
            // delete" and "NSU Hours 24" pass, but "NSU Hours" prints the usage text.
            if (args.Length < 2 || (args[1] != "delete" && args.Length < 3))
            {
                Console.WriteLine("Usage: Example.exe <AppName> <Hours|Minutes> <value> [additional folder]\n       Example.exe <AppName> delete");
                return 1;
            }
            // Enum.Parse throws ArgumentException for a name that AppName lacks, so an unknown
            // application ends the program with an exception rather than the usage text.
            AppName application = (AppName)Enum.Parse(typeof(AppName), args[0]);
            EnviraClCOM envira = new EnviraClCOM();
            IEnvironmentInfoCOM environmentInfo;
            envira.get_EnvironmentInfo(out environmentInfo);

            if (args[1] == "delete")
            {
                string[] deletedFiles;
                environmentInfo.DeleteLogFiles(application, out deletedFiles);
                Console.WriteLine("Deleted files:\n  " + String.Join("\n  ", deletedFiles));
                return 0;
            }

            string version;
            envira.get_EnviraVersion(out version);
            Console.WriteLine("EnviraCL version: " + version);
            // This calls EnviraCL directly, not through the COM interface. Its array can hold
            // nulls, which are dropped before joining.
            Console.WriteLine("Installed products: " + String.Join(", ", new EnviraCL.EnvironmentInfo().installedProducts().Where(product => product != null)));

            TimeSelection timeSelection = (TimeSelection)Enum.Parse(typeof(TimeSelection), args[1]);
            string zipFileName;
            // A fourth argument selects the overload that also collects the additional folder.
            if (args.Length > 3)
            {
                environmentInfo.CreateZipFile(application, timeSelection, Int32.Parse(args[2]), args[3], out zipFileName);
            }
            else
            {
                environmentInfo.CreateZipFile(application, timeSelection, Int32.Parse(args[2]), out zipFileName);
            }
            Console.WriteLine("Zip file: " + zipFileName);

            string phoneInformation;
            // The phone report is written into the zip just created, so it shows up in the item
            // list printed next.
            environmentInfo.GetPhoneInformation(zipFileName, out phoneInformation);
            Console.WriteLine("Phone information:\n" + phoneInformation);

            string[] listOfFiles;
            environmentInfo.GetZipFileList(zipFileName, out listOfFiles);
            Console.WriteLine("Zip file items:\n  " + String.Join("\n  ", listOfFiles));
            return 0;
        }
    }
}
