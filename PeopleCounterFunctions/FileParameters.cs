/*
 * Holds one .dat file's path, write time, date span and in/out totals; the totals start at zero
 * until GetDatCacheFilesArray reads a ".count" file.
 */
using System;

namespace PeopleCounterFunctions
{
    public class FileParameters
    {
        public DateTime m_lastModificationTime;

        public DateTime m_startDate;
        public DateTime m_finishDate;
        public string m_name;
        public int m_CountIn;
        public int m_CountOut;

        public FileParameters()
        {
            m_name = null;
            m_CountIn = 0;
            m_CountOut = 0;
        }
    }
}
