/*
 * Passes each COM call on to one EnviraCL.EnvironmentInfo object made in the constructor,
 * converting types on the way. Application values are matched to EnviraCL's enum by name through
 * ToEnviraCL, time selections are cast by number, and ArrayList results are copied into string
 * arrays so COM clients get typed arrays. Results come back through out parameters, not return
 * values.
 */
namespace envira_com_wrapper
{
    class EnvironmentInfoCOM : IEnvironmentInfoCOM
    {
        private EnviraCL.EnvironmentInfo environmentInfoObject;

        public EnvironmentInfoCOM()
        {
            environmentInfoObject = new EnviraCL.EnvironmentInfo();
        }

        public void CreateZipFile(AppName application, TimeSelection timeSelecton, int iTimeValue, out string zipFileName)
        {
            // The cast keeps the numeric value, so Hours goes across as 1 and Minutes as 2,
            // whatever EnviraCL names them.
            zipFileName = environmentInfoObject.CreateZipFile(ToEnviraCL(application), (EnviraCL.EnvironmentInfo.TimeSelection)timeSelecton, iTimeValue);
        }

        public void CreateZipFile(AppName application, TimeSelection timeSelecton, int iTimeValue, string additionalSearchFloderPath, out string zipFileName)
        {
            zipFileName = environmentInfoObject.CreateZipFile(ToEnviraCL(application), (EnviraCL.EnvironmentInfo.TimeSelection)timeSelecton, iTimeValue, additionalSearchFloderPath);
        }

        public void GetPhoneInformation(string zipFileName, out string phoneInformation)
        {
            phoneInformation = environmentInfoObject.GetPhoneInformation(zipFileName);
        }

        public void GetZipFileList(string zipFileName, out string[] listOfFiles)
        {
            System.Collections.ArrayList arrayList = environmentInfoObject.GetZipFileList(zipFileName);
            // The array is sized from Count, so an empty list gives an empty array; the foreach
            // cast throws InvalidCastException if any element is not a string.
            string[] arrayOfStrings = new string[arrayList.Count];
            int counter = 0;
            foreach (string str in arrayList)
            {
                arrayOfStrings[counter] = str;
                counter++;
            }
            listOfFiles = arrayOfStrings;
        }

        public void DeleteLogFiles(AppName application, out string[] listOfDeletedFiles)
        {
            System.Collections.ArrayList arrayList = environmentInfoObject.DeleteLogFiles(ToEnviraCL(application));
            string[] arrayOfStrings = new string[arrayList.Count];
            int counter = 0;
            foreach (string str in arrayList)
            {
                arrayOfStrings[counter] = str;
                counter++;
            }
            listOfDeletedFiles = arrayOfStrings;
        }

        /// <summary>
        /// Converts the application to EnviraCL's application of the same name (the numbers differ)
        /// </summary>
        /// <param name="application">Name of the application</param>
        /// <returns>EnviraCL's application; ArgumentException when EnviraCL has no such name</returns>
        private static EnviraCL.EnvironmentInfo.AppName ToEnviraCL(AppName application)
        {
            // Matching is by name, so NSU3 (8 here) becomes EnviraCL's NSU3 whatever its number;
            // an undefined value such as 99 turns into the text "99", which Parse reads as a
            // number.
            return (EnviraCL.EnvironmentInfo.AppName)System.Enum.Parse(typeof(EnviraCL.EnvironmentInfo.AppName), application.ToString());
        }
    }
}
