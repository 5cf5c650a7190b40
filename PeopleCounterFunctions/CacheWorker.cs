/*
 * Keeps one cache of decrypted report .dat files for each reports folder, and decides which parts
 * of that cache must be rebuilt. The cache folder is named from a hash of the reports folder's
 * full path. IsCacheUpToDate reads the cache XML and checks it against the current report files
 * and passwords. It fills a list of per-tag time spans to rebuild, or clears the list when
 * everything must be rebuilt. RecreateCache takes that list, rewrites the matching cached files
 * and their ".count" totals, and saves a new XML. Before use, the spans are rounded to whole
 * hours, merged per tag where they meet, and widened by 59:59.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Security;
using System.Runtime.InteropServices;

using Blowfish_NET;

namespace PeopleCounterFunctions
{
    public partial class CacheWorker
    {
        #region Fields

        /// <summary>
        /// Reports folder path, passed through XmlFunctions.AddLastSlashToFolderPath in both
        /// constructors before use.
        /// </summary>
        private string m_reportsFolder;
        /// <summary>
        /// Set only by InitCacheFolder; every cache read, write and delete below works inside this
        /// folder.
        /// </summary>
        private string m_cacheFolder;

        #endregion Fields

        #region Properties

        public string CacheFolder
        {
            get
            {
                return m_cacheFolder;
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Takes the reports folder from the caller and derives the cache folder from it straight
        /// away, so CacheFolder is ready after construction.
        /// </summary>
        public CacheWorker(string reportsFolder)
        {
            m_reportsFolder = XmlFunctions.AddLastSlashToFolderPath(reportsFolder);

            InitCacheFolder();
        }

        /// <summary>
        /// Same as the other constructor, but the reports folder comes from the settings object
        /// made by OfficeSettings.Create.
        /// </summary>
        public CacheWorker()
        {
            OfficeSettings office = null;
            office = OfficeSettings.Create();
            m_reportsFolder = XmlFunctions.AddLastSlashToFolderPath(office.ReportFolder);

            InitCacheFolder();
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Gives each reports folder its own cache: the string hash of the full path, as decimal
        /// text, becomes a subfolder of the "CacheFolder" resource path. A negative hash keeps its
        /// minus sign in the folder name.
        /// </summary>
        public void InitCacheFolder()
        {
            string folderHash;
            string fullPath = null;

            folderHash = null;

            // Resolving to a full path first means relative and absolute spellings of the same
            // folder hash to the same cache.
            fullPath = Path.GetFullPath(m_reportsFolder);

            folderHash = fullPath.GetHashCode().ToString();

            m_cacheFolder = Path.Combine(ResourcesDepository.GetString("CacheFolder"), folderHash);
        }

        //Проверяет, существуют ли dat'файлы
        public bool AreDatFilesExist()
        {
            bool areDatFilesExist;
            ArrayList datFilesArray = null;

            // A non-null result only means the folder holds at least one .dat file, so this
            // returns true even when no file had readable dates and the list is empty.
            datFilesArray = GetDatFilesArray(m_reportsFolder);
            if (datFilesArray == null)
                areDatFilesExist = false;
            else
                areDatFilesExist = true;

            return areDatFilesExist;
        }

        /// <summary>
        /// Returns true only when the cache folder and its XML exist, the XML lists at least one
        /// file, the stored passwords match, and CreateNewReportsList adds no span. In every early
        /// false case, and after any exception, recreateList is cleared, which RecreateCache reads
        /// as "rebuild every report".
        /// </summary>
        public bool IsCacheUpToDate(ref List<NewReportItem> recreateList, IWaitClient waitForm)
        {
            bool isUpToDate;

            DirectoryInfo cacheFolder = null;

            string xmlCachePath;
            FileInfo xmlCacheFile = null;
            string xmlTxt;

            XmlDocument xml = null;
            XmlNodeList xmlFiles = null;

            try
            {
                cacheFolder = new DirectoryInfo(m_cacheFolder);

                if (!cacheFolder.Exists)
                {
                    recreateList.Clear();
                    isUpToDate = false;

                    return isUpToDate;
                }

                // Same resource name that RecreateCache uses when it saves the XML.
                xmlCachePath = Path.Combine(m_cacheFolder, ResourcesDepository.GetString("CacheXmlFilename"));
                xmlCacheFile = new FileInfo(xmlCachePath);

                if (!xmlCacheFile.Exists)
                {
                    recreateList.Clear();
                    isUpToDate = false;

                    return isUpToDate;
                }

                xmlTxt = File.ReadAllText(xmlCachePath);

                xml = new XmlDocument();
                xml.LoadXml(xmlTxt);

                // File entries written by UpdateCacheXML during the last rebuild, each holding
                // Path, CreationDate and ModificationDate.
                xmlFiles = xml.SelectNodes("/Cache/OriginalFiles/File");
                // A cache that lists no files, or was built under a different password set, counts
                // as wholly stale rather than partly stale.
                if (xmlFiles.Count == 0 || WerePasswordsChanged(xml))
                {
                    recreateList.Clear();
                    isUpToDate = false;

                    return isUpToDate;
                }

                // Only appends to recreateList without clearing it first, so items the caller
                // passed in stay and are rounded, merged and widened with the new ones.
                CreateNewReportsList(ref recreateList, xmlFiles, xml, waitForm);
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in Utilities::IsCacheUpToDate 2 " + ex.Message);
                recreateList.Clear();
                isUpToDate = false;

                return isUpToDate;
            }

            // Stale exactly when at least one span was found to rebuild.
            if (recreateList.Count != 0)
                isUpToDate = false;
            else
                isUpToDate = true;

            return isUpToDate;
        }

        /// <summary>
        /// Deletes the cache folder recursively, files and subfolders included; a missing folder is
        /// left alone. After this, IsCacheUpToDate returns false with an empty list.
        /// </summary>
        public void ClearCache(ref List<NewReportItem> recreateList)
        {
            DirectoryInfo cacheFolderInfo = null;

            cacheFolderInfo = new DirectoryInfo(m_cacheFolder);

            if (!cacheFolderInfo.Exists)
            {
                return;
            }

            cacheFolderInfo.Delete(true);
        }

        /// <summary>
        /// Lists the cached .dat files grouped by tag and loads each file's in/out totals from the
        /// ".count" side file that RecreateCache wrote next to it. Files without a side file, or
        /// with fewer than two lines in it, keep the zero totals set by the FileParameters
        /// constructor. A read or parse error is logged and the loop goes on to the next file.
        /// </summary>
        public ArrayList GetDatCacheFilesArray()
        {
            int i, j;
            ArrayList dataCacheFilesArray = null;
            FileStruct tagDatCache = null;
            FileParameters parameters = null;
            string[] linesArray = null;

            dataCacheFilesArray = GetDatFilesArray(m_cacheFolder);

            // Null, as from GetDatFilesArray, when the cache holds no data files.
            for (i = 0; dataCacheFilesArray != null && i < dataCacheFilesArray.Count; i++)
            {
                tagDatCache = (FileStruct)dataCacheFilesArray[i];
                for (j = 0; j < tagDatCache.m_files.Count; j++)
                {
                    parameters = (FileParameters)tagDatCache.m_files[j];
                    try
                    {
                        if (File.Exists(parameters.m_name + ".count"))
                        {
                            linesArray = File.ReadAllLines(parameters.m_name + ".count");
                            if (linesArray != null && linesArray.Length >= 2)
                            {
                                // The first line is the in total and the second the out total, the
                                // order CountPassages writes.
                                parameters.m_CountIn = Convert.ToInt32(linesArray[0]);
                                parameters.m_CountOut = Convert.ToInt32(linesArray[1]);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.UpdateDevLog("Error in StatisticsThread::GetDatCacheFilesArray " + ex.Message);
                    }
                }
            }

            return dataCacheFilesArray;
        }

        /// <summary>
        /// Builds a span for every report .dat file, merges them per tag, rounds and widens them,
        /// then rebuilds the cache with a wait client that never stops the work.
        /// </summary>
        public void CreateNewCacheForDBFilling()
        {
            int i;
            string[] fileNamesArray = null;
            List<NewReportItem> recreateList = null;

            fileNamesArray = Directory.GetFiles(m_reportsFolder, "*.dat");

            // An empty reports folder throws ApplicationException with the "ReportsFolderIsEmpty"
            // resource text instead of building an empty cache.
            if (fileNamesArray.Length == 0)
            {
                throw new ApplicationException(ResourcesDepository.GetString("ReportsFolderIsEmpty"));
            }
            

            recreateList = new List<NewReportItem>();

            for (i = 0; i < fileNamesArray.Length; i++)
            {
                AddNewReportItem(ref recreateList, fileNamesArray[i]);
            }

            // Here spans are merged before rounding, so two spans that meet only after rounding to
            // the hour stay separate items.
            PackRecreateList(ref recreateList);
            TrunkDates(ref recreateList);
            
            RecreateCache(ref recreateList, new FakeWaitClient());
        }

        /// <summary>
        /// The .dat files of the folder grouped by tag, each tag's files in modification order;
        /// null when the folder holds none.
        /// </summary>
        private ArrayList GetDatFilesArray(string folder)
        {
            FileInfo[] datFiles = null;
            ArrayList datFilesArray = null;
            FileParameters parameters = null;

            if (!Directory.Exists(folder))
                return null;
            datFiles = new DirectoryInfo(folder).GetFiles("*.dat");
            if (datFiles.Length == 0)
                return null;

            datFilesArray = new ArrayList();
            for (int i = 0; i < datFiles.Length; i++)
            {
                parameters = new FileParameters();
                parameters.m_name = datFiles[i].FullName;
                parameters.m_lastModificationTime = datFiles[i].LastWriteTime;
                // Files whose dates can't be read are left out, so the result can be an empty list
                // that is not null.
                if (Utilities.GetDatesForFile(parameters))
                    Utilities.AddFile(parameters, datFilesArray, GetTag(datFiles[i].Name));
            }

            return datFilesArray;
        }

        /// <summary>
        /// Rounds the spans out to whole hours, as CreateNewReportsList does.
        /// </summary>
        private void TrunkDates(ref List<NewReportItem> recreateList)
        {
            // The order matters: rounding first, then widening. Reversed, a finish of 10:00:00
            // would widen to 10:59:59 and then round up to 11:00:00.
            RoundDates(ref recreateList);
            EnlargeRightBorder(ref recreateList);
        }

        /// <summary>
        /// Rebuilds the cache for the listed tags and spans (every report when the list is empty). Each
        /// report .dat file of a listed tag whose span meets a listed span is decrypted into the cache folder, with its in/out totals
        /// in a ".count" side file: the report's own .dat.count where the reports folder has one,
        /// otherwise the sums of the in and out columns of its "time-stamp in out" lines. The cache
        /// XML then lists every report file of the folder. Returns false when stopped, on error or when
        /// no report could be opened.
        /// </summary>
        public unsafe bool RecreateCache(ref List<NewReportItem> recreateList, IWaitClient waitClient)
        {
            FileInfo[] datFiles = null;
            string content, cachePath;
            XmlDocument cacheXml = null;
            IntPtr[] fileNames = null;
            DataFileUnmanaged* files = null;
            FileListUnmanaged fileList;
            FileStructUnmanaged* tagDatFiles;

            try
            {
                Directory.CreateDirectory(m_cacheFolder);
                datFiles = new DirectoryInfo(m_reportsFolder).GetFiles("*.dat");

                // Cached copies of the listed spans go first, so reports deleted since are dropped.
                foreach (string cachedFile in Directory.GetFiles(m_cacheFolder, "*.dat"))
                {
                    // The cached copy is matched by its own tag and dates; removing it first means
                    // a span whose report is gone does not keep a stale copy.
                    if (IsInRecreateList(recreateList, cachedFile))
                    {
                        File.Delete(cachedFile);
                        // Deleting a ".count" file that is not there does nothing, so no existence
                        // check is needed.
                        File.Delete(cachedFile + ".count");
                    }
                }

                for (int i = 0; i < datFiles.Length; i++)
                {
                    // A stop request returns false before the new XML is written; the finally
                    // block still runs.
                    if (waitClient.GetIsStopWorking())
                        return false;
                    // Progress by index: 4 files give 0, 25, 50 and 75, and 100 is set after the
                    // XML is saved.
                    waitClient.SetPercentage(100 * i / datFiles.Length);

                    if (!IsInRecreateList(recreateList, datFiles[i].FullName))
                        continue;
                    // Null content skips the file, so neither a cached copy nor a ".count" file is
                    // written for it.
                    content = StatisticsThread.GetFileContent(datFiles[i].FullName, false);
                    if (content == null)
                        continue;

                    // The cached copy keeps the report's file name, so GetDatFilesArray on the
                    // cache folder finds the same tags.
                    cachePath = Path.Combine(m_cacheFolder, datFiles[i].Name);
                    File.WriteAllText(cachePath, content);
                    // A ".count" file beside the report is copied over any existing one; only when
                    // it is missing are totals computed from the decrypted text.
                    if (File.Exists(datFiles[i].FullName + ".count"))
                        File.Copy(datFiles[i].FullName + ".count", cachePath + ".count", true);
                    else
                        File.WriteAllLines(cachePath + ".count", CountPassages(content));
                }

                // No report could be opened: an empty cache would read as up to date at the next start.
                if (Directory.GetFiles(m_cacheFolder, "*.dat").Length == 0)
                    return false;

                // The file list goes to UpdateCacheXML through unmanaged memory. Each name is
                // copied into a UTF-16 string in global memory, and its pointer is stored in an
                // array of DataFileUnmanaged. The array is wrapped in a FileListUnmanaged on the
                // stack and passed as a pointer to a pointer.
                cacheXml = GetCacheXMLTemplate();
                fileNames = new IntPtr[datFiles.Length];
                // Space for datFiles.Length + 1 structures is allocated; only the first
                // datFiles.Length get a name pointer.
                files = (DataFileUnmanaged*)Marshal.AllocHGlobal(sizeof(DataFileUnmanaged) * (datFiles.Length + 1));
                for (int i = 0; i < datFiles.Length; i++)
                {
                    fileNames[i] = Marshal.StringToHGlobalUni(datFiles[i].FullName);
                    files[i].full_file_name = (char*)fileNames[i];
                }
                fileList.datafile_count = (uint)datFiles.Length;
                fileList.files = files;
                // The address of the local fileList is cast to FileStructUnmanaged* and stays
                // valid only while this method runs, which covers the UpdateCacheXML call.
                tagDatFiles = (FileStructUnmanaged*)&fileList;
                UpdateCacheXML(cacheXml, &tagDatFiles);
                // The XML is saved last, so the cache only reads as complete once every cached
                // file has been written.
                cacheXml.Save(Path.Combine(m_cacheFolder, ResourcesDepository.GetString("CacheXmlFilename")));

                waitClient.SetPercentage(100);
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in CacheWorker::RecreateCache " + ex.Message);
                return false;
            }
            finally
            {
                // Frees the name strings and the structure array on every exit path. Slots not yet
                // filled, and a null array pointer, are IntPtr.Zero, which FreeHGlobal ignores.
                if (fileNames != null)
                    foreach (IntPtr fileName in fileNames)
                        Marshal.FreeHGlobal(fileName);
                Marshal.FreeHGlobal((IntPtr)files);
            }

            return true;
        }

        /// <summary>
        /// True when a listed item has the file's tag and a span that meets the file's span, and
        /// for every file when the list is empty: IsCacheUpToDate empties it when the whole cache
        /// has to be built again.
        /// </summary>
        private bool IsInRecreateList(List<NewReportItem> recreateList, string fileName)
        {
            List<NewReportItem> file = new List<NewReportItem>();
            // A one-item list for the file, so its tag and dates are read the same way as the
            // listed spans; the file's own span is not rounded or widened.
            AddNewReportItem(ref file, fileName);

            return recreateList.Count == 0 || IsContainIntersect(file[0], recreateList) != -1;
        }

        /// <summary>
        /// In and out totals of a decrypted report: the sums of the two numbers after the time stamp
        /// of each "time-stamp in out" line.
        /// </summary>
        private static string[] CountPassages(string content)
        {
            int countIn = 0, countOut = 0;
            string[] fields = null;

            // Splitting on both CR and LF, with empty entries dropped, handles either line ending.
            foreach (string line in content.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                fields = line.Split(' ');
                // Only lines with exactly three space-separated fields and a valid first field
                // count. For example, "<stamp> 3 1" and "<stamp> 2 0" give {"5", "1"}. A count
                // that is not a number throws FormatException, which RecreateCache catches and
                // logs.
                if (fields.Length == 3 && StatisticsThread.IsReportContentValid(fields[0]))
                {
                    countIn += Convert.ToInt32(fields[1]);
                    countOut += Convert.ToInt32(fields[2]);
                }
            }

            return new string[] { countIn.ToString(), countOut.ToString() };
        }

        /// <summary>
        /// Adds spans for files listed in the cache XML but no longer among the .dat files, for
        /// .dat files written since the XML listed them, and for .dat files the XML does not list.
        /// Spans are then hour-rounded, merged per tag and widened.
        /// </summary>
        private void CreateNewReportsList(ref List<NewReportItem> recreateList, XmlNodeList xmlFiles, XmlDocument xml, IWaitClient waitForm)
        {
            int i, j;
            string inCachePath;

            string fullFilename;

            FileInfo[] datFiles = null;
            List<FileInfo> filesList = null;
            string currentXmlFilePath;

            XmlNode node = null;

            DirectoryInfo reportsFolder = null;
            // The report files are copied into a list so matched ones can be removed; what is left
            // afterwards are files the XML does not list.
            reportsFolder = new DirectoryInfo(m_reportsFolder);
            datFiles = reportsFolder.GetFiles("*.dat");
            filesList = new List<FileInfo>();

            int datFilesLength = datFiles.Length;
            for (i = 0; i < datFilesLength; i++)
            {
                filesList.Add(datFiles[i]);
            }

            for (i = 0; i < xmlFiles.Count; i++)
            {
                currentXmlFilePath = xmlFiles[i]["Path"].InnerText;
                // The modification time recorded when the cache was built, compared below in the
                // same formatted form.
                DateTime xmlFileLastModTime = DateStringConverter.GetDateTime(xmlFiles[i]["ModificationDate"].InnerText);

                for (j = 0; j < filesList.Count; j++)
                {
                    fullFilename = filesList[j].FullName;

                    if (fullFilename == currentXmlFilePath)
                    {
                        // A file rewritten since the cache was built has its span cached again.
                        if (DateStringConverter.GetCurrentFormattedTime(filesList[j].LastWriteTime) != DateStringConverter.GetCurrentFormattedTime(xmlFileLastModTime))
                            AddNewReportItem(ref recreateList, fullFilename);
                        // Stepping j back after the removal keeps j below filesList.Count after
                        // the break. For example, with 3 files matched at index 2, Count becomes 2
                        // and j becomes 1. Without it j would equal Count, and the check below
                        // would treat a matched file as missing.
                        filesList.RemoveAt(j);
                        j--;

                        // Progress is the share of report files matched so far.
                        waitForm.SetPercentage((int)(100.0 * (1.0 - (double)(filesList.Count) / (double)datFilesLength)));

                        break;
                    }
                }

                // The inner loop ran to the end without a match: the XML lists a file the reports
                // folder no longer holds, so its span is added from the recorded path.
                if (j == filesList.Count)
                {
                    AddNewReportItem(ref recreateList, currentXmlFilePath);
                }
            }

            //Теперь можно проверить, все ли новые файлы есть в списке файлов, помещённых в кэш
            for (i = 0; i < filesList.Count; i++)
            {
                inCachePath = filesList[i].FullName;
                // The path becomes an XPath string literal; one that contains an apostrophe is
                // quoted with double quotes instead.
                if (inCachePath.IndexOf('\'') == -1)
                    node = xml.SelectSingleNode(string.Format("/Cache/OriginalFiles/File[Path='{0}']", inCachePath));
                else
                    node = xml.SelectSingleNode(string.Format("/Cache/OriginalFiles/File[Path=\"{0}\"]", inCachePath));

                // A left-over report with no File entry was added after the cache was built.
                if (node == null)
                {
                    AddNewReportItem(ref recreateList, inCachePath);
                }

                waitForm.SetPercentage((int)(100.0 * (1.0 - (double)(filesList.Count) / (double)datFilesLength)));
            }

            // Spans are rounded before merging, so spans that meet only at whole hours merge. For
            // example, 10:05–10:40 and 10:50–11:20 round to 10:00–11:00 and 10:00–12:00, merge
            // into 10:00–12:00, and widen to 10:00–12:59:59.
            RoundDates(ref recreateList);
            PackRecreateList(ref recreateList);
            EnlargeRightBorder(ref recreateList);
        }

        /// <summary>
        /// Merges spans of the same tag that meet, through TryToPut, then replaces the list
        /// contents in place. For example, a 10–12, a 11–14 and b 11–13 become a 10–14 and b 11–13.
        /// </summary>
        private void PackRecreateList(ref List<NewReportItem> recreateList)
        {
            int i;
            List<NewReportItem> packList = null;
            NewReportItem item = null;
            packList = new List<CacheWorker.NewReportItem>();

            for (i = 0; i < recreateList.Count; i++)
            {
                item = recreateList[i];
                TryToPut(item, packList);
            }

            recreateList.Clear();
            for (i = 0; i < packList.Count; i++)
            {
                recreateList.Add(packList[i]);
            }
        }

        /// <summary>
        /// The span comes from Utilities.GetDatesForFile and its bool result is not checked, so the
        /// item takes whatever start and finish FileParameters holds afterwards.
        /// </summary>
        private void AddNewReportItem(ref List<NewReportItem> recreateList, string fileName)
        {
            NewReportItem item;
            FileParameters currentParameters = null;
            string tag = null;
            item = null;

            currentParameters = new FileParameters();
            currentParameters.m_name = fileName;

            Utilities.GetDatesForFile(currentParameters);

            // The tag comes from the bare file name, not the full path.
            tag = GetTag(XmlFunctions.GetFilename(fileName));

            item = new NewReportItem();
            item._start = currentParameters.m_startDate;
            item._finish = currentParameters.m_finishDate;
            item._tag = tag;


            recreateList.Add(item);
        }

        /// <summary>
        /// After a merge with the first same-tag span that meets the item, the wider result is
        /// tried again, since it may now meet other spans. For example, with a 10–11 and a 13–14 in
        /// the list, an item a 10:30–13:30 becomes 10–13:30 and then 10–14. Each step removes one
        /// item, so the recursion ends.
        /// </summary>
        private void TryToPut(NewReportItem item, List<NewReportItem> packList)
        {
            int containIndex = IsContainIntersect(item, packList);

            if (containIndex != -1)
            {
                item = Merge(item, packList[containIndex]);
                packList.RemoveAt(containIndex);

                TryToPut(item, packList); // нужно ставить именно сюда, так как у нас могут быть как непересечённые интервалы, так и интервалы с другими тегами
            }
            else
            {
                packList.Add(item);
            }
        }

        /// <summary>
        /// Joins the decoded passwords, each followed by ", ", so "p" and "q" give "p, q, ". The
        /// result is only encrypted or compared, never parsed.
        /// </summary>
        private string GetStringWithPasswords()
        {
            int i;
            string result = null;
            string[] passwordsArray = null;

            result = null;
            passwordsArray = Utilities.GetDecodePasswords();

            result = "";
            for (i = 0; i < passwordsArray.Length; i++)
                result += passwordsArray[i] + ", ";

            return result;
        }

        /// <summary>
        /// Decrypts the CachePasswords text with the settings password and compares it with the
        /// current join of passwords. A missing node or a failed decryption is logged and replaced
        /// by an empty stored value for the comparison; an empty node text is compared without
        /// decrypting.
        /// </summary>
        private bool WerePasswordsChanged(XmlDocument xml)
        {
            bool changed;

            string passwordsBF;
            BlowfishSimple blowfish;

            string currentPasswords = GetStringWithPasswords();

            blowfish = null;
            passwordsBF = "";

            try
            {
                passwordsBF = xml.SelectSingleNode("/Cache/CachePasswords").InnerText;
                if (!string.IsNullOrEmpty(passwordsBF))
                {
                    blowfish = new BlowfishSimple(Utilities.GetEncodePassword(Utilities.PasswordType.SETTINGS_PASSWORD));
                    passwordsBF = blowfish.Decrypt(passwordsBF);
                }
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in Utilities::IsCacheUpToDate " + ex.Message);
                passwordsBF = "";
            }

            changed = (passwordsBF != currentPasswords);

            return changed;
        }

        /// <summary>
        /// Starts a cache XML with the build time, the encrypted password list and an empty
        /// OriginalFiles element, which UpdateCacheXML then fills.
        /// </summary>
        private XmlDocument GetCacheXMLTemplate()
        {
            string passwordsBF = null;

            XmlDocument xmlToCreate;
            string cacheDate;
            BlowfishSimple blowfish;

            blowfish = null;
            xmlToCreate = null;

            passwordsBF = GetStringWithPasswords();

            blowfish = new BlowfishSimple(Utilities.GetEncodePassword(Utilities.PasswordType.SETTINGS_PASSWORD));
            passwordsBF = blowfish.Encrypt(passwordsBF);

            cacheDate = DateStringConverter.GetCurrentFormattedTime(DateTime.Now);

            cacheDate = string.Format("<Cache><CacheDate>{0}</CacheDate><CachePasswords>{1}</CachePasswords><OriginalFiles></OriginalFiles></Cache>", cacheDate, passwordsBF);

            xmlToCreate = new XmlDocument();
            xmlToCreate.LoadXml(cacheDate);

            return xmlToCreate;
        }

        /// <summary>
        /// Reads the file count and names back from the unmanaged list. For each file it adds a
        /// File element with the path and the current creation and write times, formatted by
        /// DateStringConverter as CreateNewReportsList expects. SecurityElement.Escape keeps XML
        /// special characters in paths intact, and InnerText later returns the plain path for
        /// comparison.
        /// </summary>
        private unsafe void UpdateCacheXML(XmlDocument cacheXml, FileStructUnmanaged** tagDatFiles)
        {
            int i;
            string curFileName = null;
            int filesCount;
            XmlNode fileNode;
            string fileNodeInnerXml;
            DateTime lastModTime, creationTime;
            fileNode = null;

            // Index [0] reads the single FileListUnmanaged behind the pointer.
            filesCount = (int)((FileListUnmanaged*)*tagDatFiles)[0].datafile_count;
            for (i = 0; i < filesCount; i++)
            {
                curFileName = new string(((DataFileUnmanaged*)((FileListUnmanaged*)*tagDatFiles)[0].files)[i].full_file_name);

                lastModTime = File.GetLastWriteTime(curFileName);
                creationTime = File.GetCreationTime(curFileName);

                fileNode = cacheXml.CreateNode(XmlNodeType.Element, "File", null);

                fileNodeInnerXml = string.Format("<Path>{0}</Path><CreationDate>{1}</CreationDate><ModificationDate>{2}</ModificationDate>",
                                                                SecurityElement.Escape(curFileName), DateStringConverter.GetCurrentFormattedTime(creationTime), DateStringConverter.GetCurrentFormattedTime(lastModTime));
                fileNode.InnerXml = fileNodeInnerXml;

                cacheXml["Cache"]["OriginalFiles"].AppendChild(fileNode);
            }
        }

        /// <summary>
        /// Takes the text before the first underscore and lower-cases it, so "Door1_x.dat" gives
        /// "door1". A name without an underscore makes IndexOf return -1, and Substring then throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string GetTag(string filename)
        {
            string tag = null;

            tag = filename.Substring(0, filename.IndexOf('_'));
            tag = tag.ToLower();

            return tag;
        }

        /// <summary>
        /// Start rounds down to the hour and finish up, for example 10:25:13 to 10:00:00 and
        /// 11:40:05 to 12:00:00.
        /// </summary>
        private void RoundDates(ref List<NewReportItem> recreateList)
        {
            if (recreateList == null)
                return;

            for (int i = 0; i < recreateList.Count; i++)
            {
                //Округляем start вниз до ближайшего часа
                recreateList[i]._start = recreateList[i]._start.AddMinutes(-recreateList[i]._start.Minute);
                recreateList[i]._start = recreateList[i]._start.AddSeconds(-recreateList[i]._start.Second);

                // A finish already on the hour, like 11:00:00, is kept rather than pushed to
                // 12:00:00.
                if (recreateList[i]._finish.Minute != 0 || recreateList[i]._finish.Second != 0)
                {
                    //Округляем finish вверх до ближайшего часа
                    recreateList[i]._finish = recreateList[i]._finish.AddMinutes(-recreateList[i]._finish.Minute);
                    recreateList[i]._finish = recreateList[i]._finish.AddSeconds(-recreateList[i]._finish.Second);
                    recreateList[i]._finish = recreateList[i]._finish.AddHours(1);
                }
            }
        }

        /// <summary>
        /// Moves each finish to the last second of its hour, 12:00:00 becoming 12:59:59, so the
        /// span covers the whole last hour.
        /// </summary>
        private void EnlargeRightBorder(ref List<NewReportItem> recreateList)
        {
            if (recreateList == null)
                return;

            for (int i = 0; i < recreateList.Count; i++)
            {
                recreateList[i]._finish = recreateList[i]._finish.AddMinutes(59);
                recreateList[i]._finish = recreateList[i]._finish.AddSeconds(59);
            }
        }

        /// <summary>
        /// Both ends are inclusive.
        /// </summary>
        private bool IsDateInRange(DateTime date, DateTime start, DateTime finish)
        {
            bool isInRange;
            if (date.CompareTo(start) >= 0 && date.CompareTo(finish) <= 0)
            {
                isInRange = true;
            }
            else
            {
                isInRange = false;
            }

            return isInRange;
        }

        /// <summary>
        /// The four endpoint tests cover partial overlap and either span containing the other.
        /// Spans that only touch also count, so 10–11 and 11–12 intersect.
        /// </summary>
        private bool IsIntervalsIntersected(DateTime interval1Start, DateTime interval1End, DateTime interval2Start, DateTime interval2End)
        {
            bool isIntersected;

            if (IsDateInRange(interval1Start, interval2Start, interval2End) || IsDateInRange(interval1End, interval2Start, interval2End) ||
                IsDateInRange(interval2Start, interval1Start, interval1End) || IsDateInRange(interval2End, interval1Start, interval1End))
            {
                isIntersected = true;
            }
            else
            {
                isIntersected = false;
            }

            return isIntersected;
        }

        /// <summary>
        /// Returns the index of the first span with the same tag that meets the item, or -1 if
        /// there is none. The tag comparison is case-sensitive; GetTag has already lower-cased both
        /// tags.
        /// </summary>
        private int IsContainIntersect(NewReportItem item, List<NewReportItem> packList)
        {
            int containIndex;

            for (int i = 0; i < packList.Count; i++)
            {
                if (packList[i]._tag == item._tag)
                {
                    DateTime packListItemStart = packList[i]._start;
                    DateTime packListItemEnd = packList[i]._finish;
                    DateTime itemStart = item._start;
                    DateTime itemEnd = item._finish;

                    if (IsIntervalsIntersected(packListItemStart, packListItemEnd, itemStart, itemEnd))
                    {
                        containIndex = i;

                        return containIndex;
                    }
                }
            }

            containIndex = -1;

            return containIndex;
        }

        /// <summary>
        /// Takes the earlier start, the later finish and item1's tag; callers only merge same-tag
        /// spans that meet.
        /// </summary>
        private NewReportItem Merge(NewReportItem item1, NewReportItem item2)
        {
            NewReportItem merged = null;
            merged = new NewReportItem();
            if (item1._start.CompareTo(item2._start) < 0)
                merged._start = item1._start;
            else
                merged._start = item2._start;

            if (item1._finish.CompareTo(item2._finish) > 0)
                merged._finish = item1._finish;
            else
                merged._finish = item2._finish;

            merged._tag = item1._tag;

            return merged;
        }
        #endregion Methods

        #region NewReportItem Class
        /// <summary>
        /// One tag and the inclusive time span of its reports to rebuild in the cache.
        /// </summary>
        public class NewReportItem
        {
            public string _tag;
            public DateTime _start;
            public DateTime _finish;
        }
        #endregion NewReportItem class
    }
}
