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
            zipFileName = environmentInfoObject.CreateZipFile((EnviraCL.AppName)application, (EnviraCL.TimeSelection)timeSelecton, iTimeValue);
        }

        public void CreateZipFile(AppName application, TimeSelection timeSelecton, int iTimeValue, string additionalSearchFloderPath, out string zipFileName)
        {
            zipFileName = environmentInfoObject.CreateZipFile((EnviraCL.AppName)application, (EnviraCL.TimeSelection)timeSelecton, iTimeValue, additionalSearchFloderPath);
        }

        public void GetPhoneInformation(string zipFileName, out string phoneInformation)
        {
            phoneInformation = environmentInfoObject.GetPhoneInformation(zipFileName);
        }

        public void GetZipFileList(string zipFileName, out string[] listOfFiles)
        {
            System.Collections.ArrayList arrayList = environmentInfoObject.GetZipFileList(zipFileName);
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
            System.Collections.ArrayList arrayList = environmentInfoObject.DeleteLogFiles((EnviraCL.AppName)application);
            string[] arrayOfStrings = new string[arrayList.Count];
            int counter = 0;
            foreach (string str in arrayList)
            {
                arrayOfStrings[counter] = str;
                counter++;
            }
            listOfDeletedFiles = arrayOfStrings;
        }
    }
}
