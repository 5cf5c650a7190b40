using System;
using System.IO;
using System.Linq;
using StatisticsGraphicsInfrastructure;
using StatisticsGraphicsInfrastructure.Mappings;

namespace PeopleCounter.Tests
{
    /// <summary>
    /// The database (tests need PostgreSQL set up by setup-database.sh) emptied, then two report
    /// folders imported by DBStatisticsLoader the way a user runs it. The second folder renames
    /// OldB (imported by the first) to ShopB and holds .dat.count files with heights, encrypted
    /// .dat reports (one with its own .dat.count) and a .time file.
    /// </summary>
    public class ImportedReports : TestFolder
    {
        public const string DecodePassword = "pw";
        public readonly string ReportFolder;

        public ImportedReports()
        {
            SetDecodeKeys(DecodePassword);
            ClearDatabase();

            Import(Report("old", "OldB-1__20090104_090000__20090104_100000.dat.count", "1\r\n1\r\n"));

            ReportFolder = Report("reports", "ShopA-1__20090105_100000__20090105_110000.dat.count",
                "12\r\n7\r\n" + Bands(5, 7) + "\r\n" + Bands(4, 3) + "\r\n");
            Report("reports", "ShopA-1__20090105_110000__20090105_120000.dat.count", "5\r\n4\r\n" + Bands(5, 0) + "\r\n" + Bands(4, 0) + "\r\n");
            Report("reports", "ShopA-1__20090106_100000__20090106_110000.dat.count", "8\r\n6\r\n");
            Report("reports", "ShopA-1__20090810_100000__20090810_110000.dat.count", "4\r\n1\r\n");
            Report("reports", "ShopA-2__20090105_100000__20090105_110000.dat", Encrypt(DecodePassword, "ShopA-2_2009-01-05:10-00-00_2009-01-05:11-00-00\r\n2009-01-05:10-30-00 3 2\r\n"));
            Report("reports", "ShopA-2__20090105_100000__20090105_110000.dat.count", "3\r\n2\r\n");
            Report("reports", "OldB-1__20090106_150000__20090106_160000.dat", Encrypt(DecodePassword, "OldB-1_2009-01-06:15-00-00_2009-01-06:16-00-00\r\n2009-01-06:15-00-00\r\n2009-01-06:15-20-00 6 5\r\n2009-01-06:15-40-00 4 4\r\n"));
            Report("reports", "1.ch", "OldB*ShopB");
            Report("reports", "ShopA_20090106120000.time", "20090106120000");
            Import(ReportFolder);
        }

        /// <summary>
        /// 27 height classes with the 151-155 and 156-160 classes set.
        /// </summary>
        static string Bands(int class151, int class156)
        {
            int[] bands = new int[27];
            bands[14] = class151;
            bands[15] = class156;
            return string.Join(" ", bands);
        }

        /// <summary>
        /// Runs DBStatisticsLoader with the folder, returning the message boxes it showed.
        /// </summary>
        public static System.Collections.Generic.List<string> Import(params string[] args)
        {
            var loader = System.Reflection.Assembly.Load("DBStatisticsLoader").EntryPoint;
            return FormDriver.ClosingMessageBoxes(() => loader.Invoke(null, new object[] { args }));
        }

        public static void ClearDatabase()
        {
            new Repository<Passage>().GetSession().CreateSQLQuery("TRUNCATE Heights, Passage, Entrance, UsersInShops, Shop, Service RESTART IDENTITY").ExecuteUpdate();
        }

        public static Passage[] Passages(string shop, int channel)
        {
            return new Repository<Passage>().GetEntities().Where(p => p.Entrance.Shop.Name == shop && p.Entrance.Channel == channel)
                .OrderBy(p => p.Time).ToList().ToArray();
        }
    }
}
