/*
 * Loads a folder of counter report files into the database through one DBAccess instance, in
 * ordered phases within a single call. First, .time files are read into a map holding the latest
 * time per shop. Then .ch rename files, sorted by their numeric names, rename a shop in the
 * database and rename its .dat and .dat.count files on disk, and each .ch file is deleted once
 * applied. Next, the cache folder is rebuilt and the .dat.count files are copied into it. Each
 * copy becomes a Passage with incoming and outgoing totals and 27 height buckets per direction,
 * taken from the count file itself or from the matching .hin and .hout height lists. Finally, the
 * per-shop last send times and the load time are stored, and the .time files are deleted.
 */
using System;

using System.Collections;

using System.Collections.Generic;

using System.IO;


using StatisticsGraphicsInfrastructure.Mappings;

using PeopleCounterFunctions;

namespace StatisticsPersistingEngine

{
    /// <summary>
    /// Holds the import entry point, its file-name comparer and the garbage-collection helper. It
    /// keeps no state between calls, because everything lives in locals of ConvertReportsToDB.
    /// </summary>
    public static class ReportsToDBConverter

    {

        

        /// <summary>
        /// Orders paths by the number in the file name without its extension, so rename files apply
        /// in numeric order rather than text order: "900.ch" sorts before "1500.ch", where a string
        /// comparison would put "1500.ch" first.
        /// </summary>
        public class DateTimeComparer : IComparer

        {

            

            #region IComparer Members



            /// <summary>
            /// Each argument goes through ToString, so it must be a path string. A name that is not
            /// a whole number makes Convert.ToInt64 throw FormatException, and the Sort that uses
            /// this comparer fails.
            /// </summary>
            int IComparer.Compare(Object x, Object y)

            {

                // The file names are expected to be numeric timestamps, compared as numbers.
                return Convert.ToInt64(Path.GetFileNameWithoutExtension(x.ToString())).CompareTo(Convert.ToInt64(Path.GetFileNameWithoutExtension(y.ToString())));

            }

            #endregion

        }



        /// <summary>
        /// Runs the whole import for one folder. The folder must exist, since Directory.GetFiles
        /// throws otherwise. Input files are removed only as each phase succeeds: a .ch file after
        /// its rename, and the .time files at the very end. The .dat and .dat.count files stay in
        /// the folder, renamed where needed.
        /// </summary>
        public static void ConvertReportsToDB(String folderName)

        {



            // Maps a shop name to the largest time string seen in its .time files. It is filled
            // before any renames run, so its keys are the names as the .time files spell them.
            Dictionary<String, String> lastSendTimes = new Dictionary<string, string>();



            // One DBAccess instance serves every database call in this run: renames, passage saves
            // and both time stamps.
            StatisticsGraphicsInfrastructure.DBAccess dba = new StatisticsGraphicsInfrastructure.DBAccess();



            // These four lists are taken once, up front. The .dat and .dat.count lists are taken
            // again later, because renames move those files.
            String[] buildingFilePath = Directory.GetFiles(folderName, "*.ch");

            String[] countFilePath = Directory.GetFiles(folderName,"*.dat");

            String[] countCountFilePath = Directory.GetFiles(folderName, "*.dat.count");

            String[] timeFilePath = Directory.GetFiles(folderName, "*.time");



            if (timeFilePath != null)

            {

                foreach (String file in timeFilePath)

                {

                    // The shop name is the file name with its last '_' part dropped.
                    // "Mall_North_7.time" splits into Mall, North and 7; the loop appends "Mall_",
                    // and the final step adds "North", giving "Mall_North". A name with no '_'
                    // asks for index -1 and throws.
                    String shopName = Path.GetFileNameWithoutExtension(file);

                    String[] shopParts = shopName.Split('_');

                    shopName = "";

                    for (int i = 0; i < shopParts.Length - 2; i++)

                    {

                        shopName = shopName + shopParts[i] + "_";

                    }

                    shopName = shopName + shopParts[shopParts.Length - 2];



                    // The whole file content is the time value, parsed at the end with the exact
                    // pattern yyyyMMddHHmmss. Any other content makes that final parse throw after
                    // the passages are already stored.
                    String time = File.ReadAllText(file);



                    String candidateOldTime;



                    if (!lastSendTimes.TryGetValue(shopName, out candidateOldTime))

                    {

                        lastSendTimes.Add(shopName, time);

                    }

                    else

                    {

                        // For same-length digit strings in that pattern, the comparison ranks them
                        // as their times rank, so the later time wins. An equal value simply
                        // overwrites.
                        if (String.Compare(candidateOldTime, time) <= 0)

                        {

                            lastSendTimes[shopName] = time;

                        }

                    }

                }

            }

            {

                // Everything to the end of the method runs inside this block. Renames go first, so
                // the count files imported below already carry the new names.
                if (buildingFilePath != null)

                {

                    //Сначала записываем названия из .ch файлов

                    ArrayList renameFiles = new ArrayList(buildingFilePath);

                    DateTimeComparer comparer = new DateTimeComparer();

                    // The list is sorted by the timestamps the file names hold, so renames run in
                    // time order, and a later rename file can rename a name produced by an
                    // earlier one.
                    renameFiles.Sort(comparer);

                    

                    foreach(String file in renameFiles)

                    {

                        String renameText = File.ReadAllText(file);

                        // A .ch file contains "oldName*newName", possibly with trailing newlines
                        // that are trimmed off. A file without '*' leaves names[1] missing, and the
                        // indexer throws.
                        String[] names = renameText.Trim('\n').Split('*');

                        

                        // The database rename happens before the file moves. If a later step in
                        // this loop throws, the .ch file is not deleted, and the next run applies
                        // the same rename again.
                        dba.ChangeShopName(names[0], names[1]);



                        // Re-listing picks up names already changed by earlier .ch files in this
                        // loop, so the moves below never point at a path that was renamed away.
                        countFilePath = Directory.GetFiles(folderName, "*.dat");

                        for (int j = 0; j < countFilePath.Length; j++)

                        {

                            // The building name is the text between the last directory separator and the
                            // first "__". A path with no "__" gives a negative length, and
                            // Substring throws.
                            int index = countFilePath[j].LastIndexOf(Path.DirectorySeparatorChar) + 1;

                            int endIndex = countFilePath[j].IndexOf("__");

                            String buildingName = countFilePath[j].Substring(index, endIndex - index);

                            // The pattern splits a building name at its last '-' that is followed
                            // only by digits, because (.+) is greedy: "Shop-A-3" gives shop
                            // "Shop-A". A name without such a suffix does not match and yields an
                            // empty shop name.
                            System.Text.RegularExpressions.Regex check = new System.Text.RegularExpressions.Regex(@"^(.+)-(\d+)$");



                            System.Text.RegularExpressions.Match m = check.Match(buildingName);

                            String shopName = m.Groups[1].Value;



                            if (shopName == names[0])

                            {

                                // Replace swaps every occurrence of the old name in the file name,
                                // not only the prefix. With old "Shop" and new "Store",
                                // "Shop-2__5.dat" becomes "Store-2__5.dat". File.Move throws if a
                                // file with the target name already exists.
                                String newFileName = Path.GetFileName(countFilePath[j]).Replace(names[0], names[1]);

                                File.Move(countFilePath[j], Path.Combine(Path.GetDirectoryName(countFilePath[j]), newFileName));

                            }



                        }



                        // The .dat.count list is read again on each rename as well.
                        countCountFilePath = Directory.GetFiles(folderName, "*.dat.count");

                        // The same steps as the .dat loop, applied to the count files that the
                        // import below reads.
                        foreach (String countCountFile in countCountFilePath)

                        {

                            int index = countCountFile.LastIndexOf(Path.DirectorySeparatorChar) + 1;

                            int endIndex = countCountFile.IndexOf("__");

                            String buildingName = countCountFile.Substring(index, endIndex - index);

                            System.Text.RegularExpressions.Regex check = new System.Text.RegularExpressions.Regex(@"^(.+)-(\d+)$");



                            System.Text.RegularExpressions.Match m = check.Match(buildingName);

                            String shopName = m.Groups[1].Value;





                            if (shopName == names[0])

                            {

                                String newFileName = Path.GetFileName(countCountFile).Replace(names[0], names[1]);

                                File.Move(countCountFile, Path.Combine(Path.GetDirectoryName(countCountFile), newFileName));

                            }

                        }



                        // The rename file is deleted only after both move loops finish, so a
                        // rename that completes is not replayed on a later run.
                        File.Delete(file);

                    }

                }

                //Разбираем .dat.count файлы, изменивше имя порта, затем переносим опять

                countCountFilePath = Directory.GetFiles(folderName, "*.dat.count");



                PeopleCounterFunctions.CacheWorker cacheWork = new PeopleCounterFunctions.CacheWorker(folderName);

                // The cache folder is wiped and recreated on each call, so files left there by an
                // earlier run are not imported again.
                if (Directory.Exists(cacheWork.CacheFolder))

                {

                    Directory.Delete(cacheWork.CacheFolder, true);

                }

                Directory.CreateDirectory(cacheWork.CacheFolder);



                try

                {

                    cacheWork.CreateNewCacheForDBFilling();

                }

                catch (Exception ex)

                {

                    // A failure while building the cache is ignored when there are count files to
                    // import. With none, the exception is rethrown, and the call ends before any
                    // .time file is deleted.
                    if (countCountFilePath.Length == 0)

                    {

                        throw ex;

                    }

                }



                foreach (String countCountFile in countCountFilePath)

                {

                    String newFileName = Path.Combine(cacheWork.CacheFolder, Path.GetFileName(countCountFile));

                    String oldFileName = Path.GetFullPath(countCountFile);

                    // Each count file is copied, not moved, so a failed import leaves it in the
                    // input folder for the next run. It replaces the copy the cache builder made
                    // of it.
                    File.Copy(oldFileName, newFileName, true);

                }



                countCountFilePath = Directory.GetFiles(cacheWork.CacheFolder, "*.dat.count");



                // Reading from the cache means only the files copied just above, plus anything the
                // cache builder placed there, get imported.
                for (int i = 0; i < countCountFilePath.Length; i++)

                {

                    // Records whether the count file itself supplied the height buckets. When it
                    // stays false, the buckets are built from the .hin and .hout lists instead.
                    Boolean isRead = false;

                    

                    DateTime firstDateTime = Utilities.GetFirstDateForFile(countCountFilePath[i]);

                    // Starts with every bucket at its default. A file that holds only the two
                    // totals, with no height lists, stores a Passage with those defaults.
                    Heights lastHeights = new Heights();

                    int incoming;

                    int outgoing;



                    using (StreamReader sr = File.OpenText(countCountFilePath[i]))

                    {

                        // A file with fewer than two lines passes null to Int32.Parse, which
                        // throws and stops the whole import.
                        incoming = Int32.Parse(sr.ReadLine());

                        outgoing = Int32.Parse(sr.ReadLine());



                        // A .dat.count file holds the incoming total on its first line and the
                        // outgoing total on its second. When more lines follow, the third line
                        // carries the 27 space-separated incoming bucket counts and the fourth the
                        // 27 outgoing ones, so splitter[0] through splitter[26] must all exist, or
                        // the parse throws and the whole import stops.
                        if (sr.Peek() >= 0)

                        {

                            String incomingLine = sr.ReadLine();

                            String outgoingLine = sr.ReadLine();

                            var splitter = incomingLine.Split(' ');



                            // Index 0 is 80–85, and each later index k covers 81+5k to 85+5k, so
                            // index 26 is 211–215. Values past index 26 are ignored.
                            lastHeights.I80_85 = Int32.Parse(splitter[0]);

                            lastHeights.I86_90 = Int32.Parse(splitter[1]);

                            lastHeights.I91_95 = Int32.Parse(splitter[2]);

                            lastHeights.I96_100 = Int32.Parse(splitter[3]);

                            lastHeights.I101_105 = Int32.Parse(splitter[4]);

                            lastHeights.I106_110 = Int32.Parse(splitter[5]);

                            lastHeights.I111_115 = Int32.Parse(splitter[6]);

                            lastHeights.I116_120 = Int32.Parse(splitter[7]);

                            lastHeights.I121_125 = Int32.Parse(splitter[8]);

                            lastHeights.I126_130 = Int32.Parse(splitter[9]);

                            lastHeights.I131_135 = Int32.Parse(splitter[10]);

                            lastHeights.I136_140 = Int32.Parse(splitter[11]);

                            lastHeights.I141_145 = Int32.Parse(splitter[12]);

                            lastHeights.I146_150 = Int32.Parse(splitter[13]);

                            lastHeights.I151_155 = Int32.Parse(splitter[14]);

                            lastHeights.I156_160 = Int32.Parse(splitter[15]);

                            lastHeights.I161_165 = Int32.Parse(splitter[16]);

                            lastHeights.I166_170 = Int32.Parse(splitter[17]);

                            lastHeights.I171_175 = Int32.Parse(splitter[18]);

                            lastHeights.I176_180 = Int32.Parse(splitter[19]);

                            lastHeights.I181_185 = Int32.Parse(splitter[20]);

                            lastHeights.I186_190 = Int32.Parse(splitter[21]);

                            lastHeights.I191_195 = Int32.Parse(splitter[22]);

                            lastHeights.I196_200 = Int32.Parse(splitter[23]);

                            lastHeights.I201_205 = Int32.Parse(splitter[24]);

                            lastHeights.I206_210 = Int32.Parse(splitter[25]);

                            lastHeights.I211_215 = Int32.Parse(splitter[26]);



                            // The outgoing line uses the same 27 positions, filling the O fields.
                            splitter = outgoingLine.Split(' ');



                            lastHeights.O80_85 = Int32.Parse(splitter[0]);

                            lastHeights.O86_90 = Int32.Parse(splitter[1]);

                            lastHeights.O91_95 = Int32.Parse(splitter[2]);

                            lastHeights.O96_100 = Int32.Parse(splitter[3]);

                            lastHeights.O101_105 = Int32.Parse(splitter[4]);

                            lastHeights.O106_110 = Int32.Parse(splitter[5]);

                            lastHeights.O111_115 = Int32.Parse(splitter[6]);

                            lastHeights.O116_120 = Int32.Parse(splitter[7]);

                            lastHeights.O121_125 = Int32.Parse(splitter[8]);

                            lastHeights.O126_130 = Int32.Parse(splitter[9]);

                            lastHeights.O131_135 = Int32.Parse(splitter[10]);

                            lastHeights.O136_140 = Int32.Parse(splitter[11]);

                            lastHeights.O141_145 = Int32.Parse(splitter[12]);

                            lastHeights.O146_150 = Int32.Parse(splitter[13]);

                            lastHeights.O151_155 = Int32.Parse(splitter[14]);

                            lastHeights.O156_160 = Int32.Parse(splitter[15]);

                            lastHeights.O161_165 = Int32.Parse(splitter[16]);

                            lastHeights.O166_170 = Int32.Parse(splitter[17]);

                            lastHeights.O171_175 = Int32.Parse(splitter[18]);

                            lastHeights.O176_180 = Int32.Parse(splitter[19]);

                            lastHeights.O181_185 = Int32.Parse(splitter[20]);

                            lastHeights.O186_190 = Int32.Parse(splitter[21]);

                            lastHeights.O191_195 = Int32.Parse(splitter[22]);

                            lastHeights.O196_200 = Int32.Parse(splitter[23]);

                            lastHeights.O201_205 = Int32.Parse(splitter[24]);

                            lastHeights.O206_210 = Int32.Parse(splitter[25]);

                            lastHeights.O211_215 = Int32.Parse(splitter[26]);



                            isRead = true;

                        }

                    }



                    // The building name is cut from the cache copy's path the same way as during
                    // renames: from after the last separator up to the first "__".
                    int idx = countCountFilePath[i].LastIndexOf(Path.DirectorySeparatorChar) + 1;

                    int endIdx = countCountFilePath[i].IndexOf("__");

                    String buildName = countCountFilePath[i].Substring(idx, endIdx - idx);

                    if (!isRead)

                    {

                        try

                        {

                            // The height list sits beside the count file, with ".count" swapped
                            // for ".hin": "Shop-2__5.dat.count" becomes "Shop-2__5.dat.hin". A
                            // missing file raises an IOException subtype, which is swallowed and
                            // leaves the incoming buckets as they were.
                            using (StreamReader sr = File.OpenText(countCountFilePath[i].Replace(".count", ".hin")))

                            {

                                while (!sr.EndOfStream)

                                {

                                    // Each line holds one height. A line that is not an integer
                                    // throws FormatException, which the IOException handler does
                                    // not catch.
                                    int height = System.Convert.ToInt32(sr.ReadLine());



                                    // Heights fall into the same 27 buckets: 172 lands in
                                    // I171_175. Values below 80 or above 215 match no branch and
                                    // are not counted.
                                    if (height >= 80 && height <= 85)

                                        lastHeights.I80_85++;

                                    else if (height >= 86 && height <= 90)

                                        lastHeights.I86_90++;

                                    else if (height >= 91 && height <= 95)

                                        lastHeights.I91_95++;

                                    else if (height >= 96 && height <= 100)

                                        lastHeights.I96_100++;

                                    else if (height >= 101 && height <= 105)

                                        lastHeights.I101_105++;

                                    else if (height >= 106 && height <= 110)

                                        lastHeights.I106_110++;

                                    else if (height >= 111 && height <= 115)

                                        lastHeights.I111_115++;

                                    else if (height >= 116 && height <= 120)

                                        lastHeights.I116_120++;

                                    else if (height >= 121 && height <= 125)

                                        lastHeights.I121_125++;

                                    else if (height >= 126 && height <= 130)

                                        lastHeights.I126_130++;

                                    else if (height >= 131 && height <= 135)

                                        lastHeights.I131_135++;

                                    else if (height >= 136 && height <= 140)

                                        lastHeights.I136_140++;

                                    else if (height >= 141 && height <= 145)

                                        lastHeights.I141_145++;

                                    else if (height >= 146 && height <= 150)

                                        lastHeights.I146_150++;

                                    else if (height >= 151 && height <= 155)

                                        lastHeights.I151_155++;

                                    else if (height >= 156 && height <= 160)

                                        lastHeights.I156_160++;

                                    else if (height >= 161 && height <= 165)

                                        lastHeights.I161_165++;

                                    else if (height >= 166 && height <= 170)

                                        lastHeights.I166_170++;

                                    else if (height >= 171 && height <= 175)

                                        lastHeights.I171_175++;

                                    else if (height >= 176 && height <= 180)

                                        lastHeights.I176_180++;

                                    else if (height >= 181 && height <= 185)

                                        lastHeights.I181_185++;

                                    else if (height >= 186 && height <= 190)

                                        lastHeights.I186_190++;

                                    else if (height >= 191 && height <= 195)

                                        lastHeights.I191_195++;

                                    else if (height >= 196 && height <= 200)

                                        lastHeights.I196_200++;

                                    else if (height >= 201 && height <= 205)

                                        lastHeights.I201_205++;

                                    else if (height >= 206 && height <= 210)

                                        lastHeights.I206_210++;

                                    else if (height >= 211 && height <= 215)

                                        lastHeights.I211_215++;

                                }

                            }

                        }

                        catch (IOException)

                        {



                        }

                        // The outgoing list is read in its own try block, so a missing .hin file
                        // does not stop the .hout file from filling the outgoing buckets.
                        try

                        {

                            using (StreamReader sr = File.OpenText(countCountFilePath[i].Replace(".count", ".hout")))

                            {

                                while (!sr.EndOfStream)

                                {

                                    int height = System.Convert.ToInt32(sr.ReadLine());



                                        // The same bucketing as the incoming list, applied to the
                                        // outgoing fields.
                                        if (height >= 80 && height <= 85)

                                            lastHeights.O80_85++;

                                        else if (height >= 86 && height <= 90)

                                            lastHeights.O86_90++;

                                        else if (height >= 91 && height <= 95)

                                            lastHeights.O91_95++;

                                        else if (height >= 96 && height <= 100)

                                            lastHeights.O96_100++;

                                        else if (height >= 101 && height <= 105)

                                            lastHeights.O101_105++;

                                        else if (height >= 106 && height <= 110)

                                            lastHeights.O106_110++;

                                        else if (height >= 111 && height <= 115)

                                            lastHeights.O111_115++;

                                        else if (height >= 116 && height <= 120)

                                            lastHeights.O116_120++;

                                        else if (height >= 121 && height <= 125)

                                            lastHeights.O121_125++;

                                        else if (height >= 126 && height <= 130)

                                            lastHeights.O126_130++;

                                        else if (height >= 131 && height <= 135)

                                            lastHeights.O131_135++;

                                        else if (height >= 136 && height <= 140)

                                            lastHeights.O136_140++;

                                        else if (height >= 141 && height <= 145)

                                            lastHeights.O141_145++;

                                        else if (height >= 146 && height <= 150)

                                            lastHeights.O146_150++;

                                        else if (height >= 151 && height <= 155)

                                            lastHeights.O151_155++;

                                        else if (height >= 156 && height <= 160)

                                            lastHeights.O156_160++;

                                        else if (height >= 161 && height <= 165)

                                            lastHeights.O161_165++;

                                        else if (height >= 166 && height <= 170)

                                            lastHeights.O166_170++;

                                        else if (height >= 171 && height <= 175)

                                            lastHeights.O171_175++;

                                        else if (height >= 176 && height <= 180)

                                            lastHeights.O176_180++;

                                        else if (height >= 181 && height <= 185)

                                            lastHeights.O181_185++;

                                        else if (height >= 186 && height <= 190)

                                            lastHeights.O186_190++;

                                        else if (height >= 191 && height <= 195)

                                            lastHeights.O191_195++;

                                        else if (height >= 196 && height <= 200)

                                            lastHeights.O196_200++;

                                        else if (height >= 201 && height <= 205)

                                            lastHeights.O201_205++;

                                        else if (height >= 206 && height <= 210)

                                            lastHeights.O206_210++;

                                        else if (height >= 211 && height <= 215)

                                            lastHeights.O211_215++;

                                }

                            }

                        }

                        catch (IOException)

                        {

                        }

                    }



                    // The totals always come from the first two lines of the count file, even when
                    // the buckets came from the height lists, so the totals and the bucket sums
                    // are filled independently.
                    Passage currentPassage = new Passage()

                    {

                        Time = firstDateTime,

                        Entrance = dba.ParseTag(buildName),

                        Incoming = incoming,

                        Outgoing = outgoing,

                    };



                    // Both links are set before AddOrReplacePassage, which receives only the
                    // passage.
                    lastHeights.Passage = currentPassage;

                    currentPassage.Heights = lastHeights;



                    dba.AddOrReplacePassage(currentPassage);

                    // The GC helper acts on index 0 and on every 5000th file after it.
                    HelpCollectGarbage(i);

                    

                }



                // Проставляем в базе последние принятые данные

                foreach (KeyValuePair<String, String> lastTime in lastSendTimes)

                {

                    // Each pair prints to the console as "[shop, time]".
                    Console.WriteLine(lastTime);

                    // The keys are the shop names from the .time files, taken before any .ch
                    // renames. The value must be exactly 14 digits in yyyyMMddHHmmss, or
                    // ParseExact throws and the .time files are kept.
                    dba.SetLastSendTime(lastTime.Key, DateTime.ParseExact(lastTime.Value, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture));

                }



                //Записываем данные о времени загрузки файлов в базу данных

                dba.SetLastLoadTime();



                    // The .time files are deleted last, only after the database holds their times,
                    // so a failure anywhere above leaves them to be read again on the next run.
                    foreach (String file in timeFilePath)

                {

                    File.Delete(file);

                }

            }

        }



        /// <summary>
        /// Forces a full collection and waits for finalizers on iterations 0, 5000, 10000 and so
        /// on. Every other iteration number does nothing.
        /// </summary>
        public static void HelpCollectGarbage(int iterationNumber)

        {

            if (iterationNumber % 5000 == 0)

            {

                GC.Collect();

                GC.WaitForPendingFinalizers();

            }



        }



    }

}
