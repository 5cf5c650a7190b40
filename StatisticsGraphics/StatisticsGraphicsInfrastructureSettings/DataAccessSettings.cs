/*
 * Keeps two flags, one enabling the cache source and one enabling the database source, in an XML
 * file whose path comes from resources. Deserialize first writes a file with both flags set to
 * true when none exists, then reads that file. SelfSerialize overwrites the whole file.
 */
using System.IO;
using System.Xml.Serialization;

namespace StatisticsGraphicsInfrastructureSettings
{
    public class DataAccessSettings
    {
        /// <summary>
        /// The path is read once, when the class is first used.
        /// </summary>
        private static string settingsFileName = PeopleCounterFunctions.ResourcesDepository.GetString("DataAccessSettingsFullPath");

        public bool IsCacheEnabled;
        public bool IsDBEnabled;

        private DataAccessSettings()
        {
        }


        public void SelfSerialize()
        {
            FileStream settinigsFile = null;

            // FileMode.Create empties any existing file before writing, and the finally block
            // closes the file even when serialising throws.
            settinigsFile = File.Open(settingsFileName, FileMode.Create);
            try
            {
                XmlSerializer x = new XmlSerializer(typeof(DataAccessSettings));
                x.Serialize(settinigsFile, this);
            }
            finally
            {
                settinigsFile.Close();
            }
        }

        public static DataAccessSettings Deserialize()
        {
            FileStream settinigsFile = null;
            DataAccessSettings toReturn;


            toReturn = null;
            // Makes sure the file exists so that OpenRead below does not fail on the first run.
            CheckSettingsFileExistance();

            settinigsFile = File.OpenRead(settingsFileName);
            try
            {
                XmlSerializer x = new XmlSerializer(typeof(DataAccessSettings));
                toReturn = (DataAccessSettings)x.Deserialize(settinigsFile);
            }
            finally
            {
                settinigsFile.Close();
            }

            return toReturn;
        }

        private static void CheckSettingsFileExistance()
        {
            DataAccessSettings s = null;

            if (!File.Exists(settingsFileName))
            {
                s = new DataAccessSettings();
                s.IsCacheEnabled = true;
                s.IsDBEnabled = true;
                s.SelfSerialize();
            }
        }
    }
}
