/*
 * Static helpers for a people-counting program. The camera and counting settings live in an
 * encrypted file: each reader loads it, decrypts the whole text with Blowfish and parses it as
 * XML. From that XML it builds Entrance descriptions, counts entrances, or fills a native
 * PCountModelParams structure through a raw address. Other helpers unpack raw 24-bit pixel buffers
 * into bitmaps, and keep per-tag file lists sorted by modification time. Others parse start and
 * finish timestamps out of file names, trim each camera's video folder to a size limit, and read
 * and write flags in the Windows registry. No settings are cached, so every call re-reads the
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.ServiceProcess;
using ServiceController = MonoServices.ServiceController;
using System.Xml;
using System.Diagnostics;
using System.Security.Permissions;
using Microsoft.Win32;
using Blowfish_NET;



namespace PeopleCounterFunctions
{
  
   public class Utilities
    {

       private static object lockObject = new object();
       public static bool stopWorking = false;

       /// <summary>
       /// Chooses the source in GetEncodePassword: the first two values map to fixed strings in
       /// code, and any other value is read from the settings.
       /// </summary>
       public enum PasswordType
       {
           SETTINGS_PASSWORD,
           DATA_PASSWORD,
           REPORTS_PASSWORD
       }

       /// <summary>
       /// One camera entrance as described in the settings, filled in field by field by
       /// LoadEntrances; index stays -1 until LoadEntrances stores the entry's position in the
       /// Entrances list.
       /// </summary>
       public class Entrance
       {
           public Utilities.CameraType type;
           public string url;
           public string ShortName;

           public string login;
           public string pass;
           public string cameraID;

           public bool isAutoCalib;

           public bool videoSurvEnabled;
           public int firstVideoHour;
           public int lastVideoHour;
           public int maxVideoSizeMb;
           public string videoPath;
           public bool showTime;
 
           public bool isPresets;
           public bool isUseSize;

           public int height;
           public int pHeight;
           public int pWidth;

           /// <summary>
           /// One flag per cell number, sized at 1000. A CellIndex of 1000 or more in the settings
           /// throws IndexOutOfRangeException during loading, and LoadEntrances then returns null
           /// for the whole list.
           /// </summary>
           public bool[] ignorableCells;

           public int index;

           public bool isSwitched;
           public bool isSaveToGray;

           public Entrance()
           {
               ignorableCells = new bool[1000];
               index = -1;
               isSwitched = false;
           }
       }

        /// <summary>
        /// The numbers are what the settings store under /Description/Type. LoadEntrances casts the
        /// integer straight to this enum, so a number outside 0..4 becomes an unnamed enum value
        /// rather than an error.
        /// </summary>
        public enum CameraType
        {
            DIRECTSHOW_CAMERA = 0,
            IP_CAMERA = 1,
            IP_CAMERA_MPEG = 2,
            VIRTUAL_CAMERA = 3,
            ITV_CAMERA = 4
        }
       #region DecodePasswords

       /// <summary>
       /// DATA_PASSWORD and SETTINGS_PASSWORD return literals fixed in code. Every other value,
       /// including REPORTS_PASSWORD, takes the text at /CounterParameters/Password through
       /// XmlFunctions.GetXMLParameter.
       /// </summary>
       public static string GetEncodePassword(PasswordType passType)
       {
           string pass = null;

           if (passType == PasswordType.DATA_PASSWORD)
           {
               pass = "DATA_PASSWORD_PLACEHOLDER";
           }
           else
               if (passType == PasswordType.SETTINGS_PASSWORD)
               {
                   pass = "SETTINGS_PASSWORD_PLACEHOLDER";
               }
               else
                   pass = XmlFunctions.GetXMLParameter("/CounterParameters/Password");

           return pass;
       }

       /// <summary>
       /// Returns the list of decode keys from the settings. The whole file is decrypted and
       /// parsed, the DecodeKeys text is split on ';', and each piece is decrypted on its own. An
       /// empty file or a missing DecodeKeys element gives null. Reading, decrypting and LoadXml
       /// run outside the try, so a missing file or malformed XML throws to the caller.
       /// </summary>
       [System.Security.Permissions.FileIOPermission(System.Security.Permissions.SecurityAction.Demand, Unrestricted = true)]
       public static string[] GetDecodePasswords()
       {
           string enc;
           if ((enc = File.ReadAllText(ResourcesDepository.GetString("SettingsFile"))) == null || enc == "")
               return null;
           BlowfishSimple crypter = new BlowfishSimple("BLOWFISH_KEY_PLACEHOLDER");
           string dec;
           dec = crypter.Decrypt(enc);

           XmlDocument XmlDoc;
           XmlDoc = new XmlDocument();
           // With no resolver, the parser does not fetch DTDs or external entities that the
           // decrypted text refers to.
           XmlDoc.XmlResolver = null;
           XmlDoc.LoadXml(dec);

           string strDecPasswords = null;

           string[] passwords = null;
           try
           {
               // The XmlNode indexer yields null for a missing child, so the chained .InnerText
               // throws NullReferenceException, which the catch logs and turns into a null return.
               strDecPasswords = XmlDoc["CounterParameters"]["DecodeKeys"].InnerText;
           }
           catch (Exception ex)
           {
               Log.UpdateDevLog("Error in Utilities::GetDecodePasswords " + ex.Message);
               return null;
           }

           BlowfishSimple decoder = new BlowfishSimple("BLOWFISH_KEY_PLACEHOLDER");

           // StringSplitOptions.None keeps empty pieces, so "a;;b" gives three entries and the
           // middle one is an empty string passed to Decrypt.
           passwords = strDecPasswords.Split(new string[] { ";" }, StringSplitOptions.None);

           for (int i = 0; i < passwords.Length; i++)
           {
               passwords[i] = decoder.Decrypt(passwords[i]);
           }

           return passwords;
       }
        #endregion DecodePasswords

        #region BITMAPS

       /// <summary>
       /// Copies a raw pixel buffer into a 24bpp bitmap. If tempBmp is given it is reused and the
       /// same object is returned; otherwise a new width x height bitmap is made. The buffer length
       /// must equal stride times height exactly, and null comes back on mismatch, on null bytes,
       /// or on a copy failure.
       /// </summary>
       [System.Security.Permissions.FileIOPermission(System.Security.Permissions.SecurityAction.Demand, Unrestricted = true)]

       public static Bitmap UnpackImage(byte[] bytes, int width, int height, Bitmap tempBmp)
        {
            Bitmap bmp = null;
            BitmapData bmpData = null;

            bmp = tempBmp;           
            // Checked before any allocation, so a null buffer never creates a bitmap.
            if (bytes == null)
            {
                return null;
            }

            if (bmp == null)
                bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    
            // Stride includes row padding to a multiple of four bytes. For width 10 a row holds 30
            // bytes padded to a stride of 32, so height 5 needs a 160-byte buffer; 150 bytes would
            // be rejected below.
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, width, height);

            // When tempBmp is smaller than width x height, this rectangle falls outside it and
            // LockBits throws. That exception is not caught here.
            bmpData = bmp.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            IntPtr ptr = bmpData.Scan0;

            // Ensure image can fit into array.
            if ((bmpData.Stride * bmpData.Height) == bytes.Length)
            {
                try
                {
                    // Copy the RGB values back to the bitmap
                    System.Runtime.InteropServices.Marshal.Copy(bytes, 0, ptr, bytes.Length);


                }
                catch (Exception ex) 
                {
                    Log.UpdateDevLog("Error in Utilities::UnpackImage " + ex.Message);
                    // Every exit unlocks the bits first, because a bitmap left locked cannot be
                    // locked again or drawn later.
                    bmp.UnlockBits(bmpData);
                    return null;
                }
                bmp.UnlockBits(bmpData);
                return bmp;
            }
            else
            {
                bmp.UnlockBits(bmpData);
                return null;
            }
        }
        #endregion BITMAPS

        #region FILES

        /// <summary>
        /// Groups files by tag in _files, a list of FileStruct. Each group's m_files stays ordered
        /// by ascending m_lastModificationTime. A new file goes before the first entry whose time
        /// is equal or later, so ties go ahead of existing entries. For example, times 1,3,5 plus a
        /// new 3 become 1,3(new),3,5, and a new 6 is appended. Only the first group with a matching
        /// tag is used.
        /// </summary>
        public static void AddFile(FileParameters f, System.Collections.ArrayList _files, string tag)
        {
            FileStruct fs = null;
            // An empty list gets the same new group as the not-found branch at the end; this just
            // skips the search.
            if (_files.Count == 0)
            {
                fs = new FileStruct();
                fs.m_tag = tag;
                fs.m_files = new System.Collections.ArrayList();
                fs.m_files.Add(f);
                _files.Add(fs);
                return;
            }
            bool tagFound = false;

            for (int i = 0; i < _files.Count; i++)
            {
                fs = (FileStruct)_files[i];
                if (fs.m_tag == tag)
                {
                    tagFound = true;
                    bool inserted = false;
                    for (int fileIdx = 0; fileIdx < fs.m_files.Count; fileIdx++)
                    {
                        if (f.m_lastModificationTime.CompareTo(((FileParameters)fs.m_files[fileIdx]).m_lastModificationTime) <= 0)
                        {
                            // The list grows by one null slot, then the loop shifts entries one
                            // place right from the end down to fileIdx, opening a gap for f.
                            fs.m_files.Add(null);

                            for (int j = fs.m_files.Count - 1; j > fileIdx; j--)
                            {
                                fs.m_files[j] = fs.m_files[j - 1];
                            }

                            fs.m_files[fileIdx] = f;
                            inserted = true;
                            break;
                        }
                    }
                    if (!inserted)
                        fs.m_files.Add(f);
                    break;
                }
            }
            // A tag with no group yet gets a new group appended after all existing ones.
            if (!tagFound)
            {
                fs = new FileStruct();
                fs.m_tag = tag;
                fs.m_files = new System.Collections.ArrayList();
                fs.m_files.Add(f);
                _files.Add(fs);
            }
        }

        /// <summary>
        /// Sets both dates from the file name that XmlFunctions.GetFilename gives for m_name. A
        /// parse error is logged and gives false. If only the second date fails, m_startDate has
        /// already been overwritten.
        /// </summary>
        public static bool GetDatesForFile(FileParameters f)
        {
            string fileName = null;      

            try
            {
                fileName = XmlFunctions.GetFilename(f.m_name);

                f.m_startDate = GetFirstDateForFile(fileName);

                f.m_finishDate = GetSecondDateForFile(fileName);
            }
            catch (Exception e) 
            {
                Log.UpdateDevLog("Error in StatisticsThread::GetDatesForFile " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Expects "__" followed by a 15-character stamp laid out as yyyyMMdd, one separator
        /// character, then HHmmss. Without "__", IndexOf gives -1 and parsing starts at index 1. A
        /// name too short for the stamp throws ArgumentOutOfRangeException, and bad digits throw
        /// FormatException.
        /// </summary>
        public static DateTime GetFirstDateForFile(string fileName)
        {
            string strDate = null;
            string strDay = null;

            int startIndex = fileName.IndexOf("__");

            // Skips the two underscores, then takes the full stamp; characters 0-7 are the day
            // part and 9-14 the time part, with character 8 ignored.
            strDate = fileName.Substring(startIndex + 2, 15);
            strDay = strDate.Substring(0, 8);
            string strTime = strDate.Substring(9, 6);

            int year = Convert.ToInt32(strDay.Substring(0, 4));
            int month = Convert.ToInt32(strDay.Substring(4, 2));
            int day = Convert.ToInt32(strDay.Substring(6, 2));
            int hour = Convert.ToInt32(strTime.Substring(0, 2));
            int minute = Convert.ToInt32(strTime.Substring(2, 2));
            int second = Convert.ToInt32(strTime.Substring(4, 2));

            DateTime date = new DateTime(year, month, day, hour, minute, second);
            return date;
        }

        public static DateTime GetSecondDateForFile(string fileName)
        {
            string strDate = null;
            string strDay = null;
            // This looks for the first single '_', not "__". The offsets line up with
            // GetFirstDateForFile only when the first underscore in the name is the one that opens
            // "__".
            int startIdx = fileName.IndexOf('_');

            // From that underscore, 2 characters reach the first stamp, 15 cover it, and 2 more
            // separate it from the second stamp: 2+15+2 = 19, written here as 3+16.
            strDate = fileName.Substring(startIdx + 3 + 16, 15);
            strDay = strDate.Substring(0, 8);
            string strTime = strDate.Substring(9, 6);

            int year = Convert.ToInt32(strDay.Substring(0, 4));
            int month = Convert.ToInt32(strDay.Substring(4, 2));
            int day = Convert.ToInt32(strDay.Substring(6, 2));
            int hour = Convert.ToInt32(strTime.Substring(0, 2));
            int minute = Convert.ToInt32(strTime.Substring(2, 2));
            int second = Convert.ToInt32(strTime.Substring(4, 2));

            DateTime date = new DateTime(year, month, day, hour, minute, second);

            return date;
        }

        #endregion FILES

        #region ENTRANCES
        /// <summary>
        /// Builds one Entrance per /CounterParameters/Entrances/Entrance node. Scalar values come
        /// through XmlFunctions.GetCameraXMLParameter by position i, but ignorable cells are read
        /// from the document parsed here by matching the index attribute to i. Each entry's index
        /// attribute must therefore equal its position. Any failure, including one bad value in one
        /// entrance, is logged and the whole result is null rather than a partial list.
        /// </summary>
        [FileIOPermission(SecurityAction.Demand, Unrestricted = true)]

       public static List<Entrance> LoadEntrances()
        {
            XmlNodeList nodes;
            XmlDocument XmlDoc = null;
            XmlNodeList nodeList = null;
            
            string enc = null;
            BlowfishSimple crypter = null;
            string dec = null;
            Entrance entrance = null;
            List<Entrance> entrances = null;
            int i;

            try
            {
                entrances = new List<Entrance>();
                enc = File.ReadAllText(ResourcesDepository.GetString("SettingsFile"));
                crypter = new BlowfishSimple("BLOWFISH_KEY_PLACEHOLDER");
                dec = crypter.Decrypt(enc);

                XmlDoc = new XmlDocument();
                XmlDoc.XmlResolver = null;
                XmlDoc.LoadXml(dec);

                nodeList = XmlDoc.SelectNodes("/CounterParameters/Entrances/Entrance");

                if (entrances == null)
                    throw new ApplicationException("Entrances are null.");

                for (i = 0; i < nodeList.Count; i++)
                {
                    entrance = new Entrance();
                    entrance.ShortName = XmlFunctions.GetCameraXMLParameter("/Description/ShortName", i);
                    // Relies on Type holding an integer string; a non-numeric value throws
                    // FormatException and ends the whole load.
                    entrance.type = (CameraType)(Convert.ToInt32(XmlFunctions.GetCameraXMLParameter("/Description/Type", i)));
                    entrance.url = XmlFunctions.GetCameraXMLParameter("/Description/URLID", i);
                    entrance.login = XmlFunctions.GetCameraXMLParameter("/Description/Login", i);
                    entrance.pass = XmlFunctions.GetCameraXMLParameter("/Description/Password", i);
                    entrance.cameraID = XmlFunctions.GetCameraXMLParameter("/Description/CameraID", i);

                    // Convert.ToBoolean accepts only "True" or "False" (any case); other text
                    // throws and the whole load returns null.
                    entrance.videoSurvEnabled = Convert.ToBoolean(XmlFunctions.GetCameraXMLParameter("/VideoSurveillance/Enabled", i));
                    entrance.firstVideoHour = Convert.ToInt32(XmlFunctions.GetCameraXMLParameter("/VideoSurveillance/FirstHour", i));
                    entrance.lastVideoHour = Convert.ToInt32(XmlFunctions.GetCameraXMLParameter("/VideoSurveillance/LastHour", i));
                    entrance.maxVideoSizeMb = Convert.ToInt32(XmlFunctions.GetCameraXMLParameter("/VideoSurveillance/MaxSize", i));
                    entrance.videoPath = XmlFunctions.GetCameraXMLParameter("/VideoSurveillance/Folder", i);
                    entrance.showTime = Convert.ToBoolean(XmlFunctions.GetCameraXMLParameter("/VideoSurveillance/ShowTime", i));

                    entrance.isPresets = Convert.ToBoolean(XmlFunctions.GetCameraXMLParameter("/UsePresets", i));
                    entrance.isAutoCalib = Convert.ToBoolean(XmlFunctions.GetCameraXMLParameter("/UseAutoCalibration", i));
                    entrance.isUseSize = Convert.ToBoolean(XmlFunctions.GetCameraXMLParameter("/UseSize", i));
                    entrance.pHeight = Convert.ToInt32(XmlFunctions.GetCameraXMLParameter("/pHeight", i));
                    entrance.pWidth = Convert.ToInt32(XmlFunctions.GetCameraXMLParameter("/pWidth", i));
                    entrance.height = Convert.ToInt32(XmlFunctions.GetCameraXMLParameter("/CameraHeight", i));


                    // A fresh array for each entrance, so cell flags from one camera never carry
                    // over to the next.
                    entrance.ignorableCells = new bool[1000];
                    nodes = XmlDoc.SelectNodes(String.Format("/CounterParameters/Entrances/Entrance[@index='{0}']/IgnorableCells/CellIndex", i));
                    for (int j = 0; j < nodes.Count; j++)
                    {
                        // Each CellIndex text is a cell number set to true; numbers not listed
                        // stay false.
                        entrance.ignorableCells[Convert.ToInt32(nodes[j].InnerText)] = true;
                    }

                    entrance.isSwitched = Convert.ToBoolean(XmlFunctions.GetCameraXMLParameter("/IsSwitched", i));

                    // Records the position so later per-camera lookups by index hit the same
                    // entry.
                    entrance.index = i;
                    entrances.Add(entrance);
                }
                return entrances;
            }
            catch (Exception e)
            {
                Log.UpdateDevLog("Error in Utilities::LoadEntrances():"+e.Message);
                return null;
            }
        }

        /// <summary>
        /// Counts Entrance nodes in the decrypted settings. There is no try, so a missing file, a
        /// failed decrypt or malformed XML throws to the caller, unlike LoadEntrances, which
        /// returns null.
        /// </summary>
        [FileIOPermission(SecurityAction.Demand, Unrestricted = true)]

        public static int GetNumberOfEntrances()
        {
            XmlNodeList nodeList;
            XmlDocument XmlDoc;
            
            string enc;
            string dec;
            BlowfishSimple decr;
            enc = null;
            decr = null;
            dec = null;
            XmlDoc = null;

            nodeList = null;
            enc = File.ReadAllText(ResourcesDepository.GetString("SettingsFile"));

            decr = new BlowfishSimple("BLOWFISH_KEY_PLACEHOLDER");
            dec = decr.Decrypt(enc);

            XmlDoc = new XmlDocument();
            XmlDoc.XmlResolver = null;
            XmlDoc.LoadXml(dec);


            // SelectNodes returns an empty list, not null, when nothing matches, so an
            // entrance-less file yields 0 through Count.
            nodeList = XmlDoc.SelectNodes("/CounterParameters/Entrances/Entrance");
            if (nodeList != null)
                return nodeList.Count;
            else
                return 0;
        }

        #endregion Entrances

        #region EncodeFunctions

        /// <summary>
        /// Uses the same literal as the SETTINGS_PASSWORD branch of GetEncodePassword, so the two
        /// match only while both literals are kept identical.
        /// </summary>
        public static BlowfishSimple CreateInternalCrypter()
        {
            BlowfishSimple decrypter = new BlowfishSimple("SETTINGS_PASSWORD_PLACEHOLDER");
            return decrypter;
        }

        /// <summary>
        /// Writes counting parameters for one camera into the native PCountModelParams at the given
        /// address. The caller must pass the address of a live structure that stays in place for
        /// the whole call. Optical-flow values come first, then object-flow limits from
        /// LoadPCountObjFlowParams. Preset interpolation may then overwrite MinObjFlow and
        /// MaxObjFlow. Offsets, thresholds, size and ignorable cells follow. Returns false when the
        /// file is missing or empty, or when any step inside the try throws.
        /// </summary>
        [System.Security.Permissions.FileIOPermission(System.Security.Permissions.SecurityAction.Demand, Unrestricted = true)]
        public unsafe static bool LoadPCountParameters(string settingdFile, long PCountModelParamsAdress, int cameraIdx, bool avoidUSBKEY)
        {
            PCountModelParams* PCountModel = (PCountModelParams*)PCountModelParamsAdress;

            if (!File.Exists(settingdFile))
            {
                Log.UpdateDevLog("Error in Utilities::LoadPCountParameters: SettingsFile doesn't exist.");
                return false;
            }

            string enc;
            if ((enc = File.ReadAllText(settingdFile)) == null || enc == "")
            {
                Log.UpdateDevLog("Error in Utilities::LoadPCountParameters: SettingsFile is empty");
                return false;
            }

            BlowfishSimple crypter = new BlowfishSimple("BLOWFISH_KEY_PLACEHOLDER");
            string dec;
            XmlNodeList nodeList;
            XmlDocument XmlDoc;
            XmlNodeList nodes;

            // Decrypt and LoadXml sit before the try, so failures here throw to the caller instead
            // of returning false.
            dec = crypter.Decrypt(enc);

            XmlDoc = new XmlDocument();
            XmlDoc.XmlResolver = null;
            XmlDoc.LoadXml(dec);

            try
            {
                // Per-camera values come through XmlFunctions.GetCameraXMLParameter, while presets
                // and ignorable cells come from XmlDoc parsed from settingdFile.
                PCountModel->OFPointStep = (float)ConvertToDouble(XmlFunctions.GetCameraXMLParameter("OFPointStep", cameraIdx));
                PCountModel->OFWinSize = (float)ConvertToDouble(XmlFunctions.GetCameraXMLParameter("OFWinSize", cameraIdx));
                PCountModel->OFVectorThresholdMin = (float)ConvertToDouble(XmlFunctions.GetCameraXMLParameter("OFVectorThresholdMin", cameraIdx));
                PCountModel->OFVectorThresholdMax = (float)ConvertToDouble(XmlFunctions.GetCameraXMLParameter("OFVectorThresholdMax", cameraIdx));

                // Must run before the preset block, because that block relies on overwriting the
                // flow limits set here.
                LoadPCountObjFlowParams(PCountModelParamsAdress, cameraIdx, avoidUSBKEY);

                bool isPresets;

                isPresets = Convert.ToBoolean(XmlFunctions.GetCameraXMLParameter("UsePresets", cameraIdx));

                if (isPresets)
                {
                    double height = ConvertToDouble(XmlFunctions.GetCameraXMLParameter("CameraHeight", cameraIdx));

                    nodeList = XmlDoc.SelectNodes("/CounterParameters/Presets/Points/Point");

                    // At least two presets are needed to draw a line through; with fewer, the flow
                    // limits from LoadPCountObjFlowParams stay as they are.
                    if (nodeList != null && nodeList.Count >= 2)
                    {
                        int count = nodeList.Count;

                        int i;
                        double closestHeight;
                        double secondClosestHeight;
                        int minIndex;
                        int secondMinIndex;

                        double[] pointedHeights = new double[count];
                        double[] pointedHeightsMinFlow = new double[count];
                        double[] pointedHeightsMaxFlow = new double[count];

                        // closestHeight holds the height of the closest preset and
                        // secondClosestHeight that of the second closest. The value -1 marks
                        // closestHeight as not yet set.
                        minIndex = -1;
                        closestHeight = -1;
                        secondClosestHeight = 0;
                        secondMinIndex = -1;

                        // Tracks the nearest and second-nearest preset heights, measured as
                        // Module1.fabs of the difference from the camera height. On the first
                        // point closestHeight is -1, so the first branch runs and shifts -1 into
                        // secondClosestHeight. The next point that is not nearer then passes the
                        // secondClosestHeight < 0 test, so both indices are valid once two points
                        // are seen. Trace with camera height 2.6 and presets 2.0, 3.0, 2.5: the
                        // nearest ends as 2.5 (index 2) and the second as 3.0 (index 1).
                        for (i = 0; i < count; i++)
                        {
                            pointedHeights[i] = ConvertToDouble(nodeList[i]["Height"].InnerText);
                            pointedHeightsMaxFlow[i] = ConvertToDouble(nodeList[i]["MaxFlow"].InnerText);
                            pointedHeightsMinFlow[i] = ConvertToDouble(nodeList[i]["MinFlow"].InnerText);

                            if (closestHeight < 0 || Module1.fabs(closestHeight - height) > Module1.fabs(pointedHeights[i] - height))
                            {
                                secondMinIndex = minIndex;
                                secondClosestHeight = closestHeight;
                                minIndex = i;
                                closestHeight = pointedHeights[i];
                            }
                            else
                                if (secondClosestHeight < 0 || Module1.fabs(secondClosestHeight - height) > Module1.fabs(pointedHeights[i] - height))
                                {
                                    secondMinIndex = i;
                                    secondClosestHeight = pointedHeights[i];
                                }
                        }
                        // Draws a straight line through the two nearest presets and reads it at
                        // the camera height, extrapolating when the height lies outside both. With
                        // the trace above: MinObjFlow = min[2] +
                        // (2.6-2.5)*(min[1]-min[2])/(3.0-2.5) = min[2] + 0.2*(min[1]-min[2]). When
                        // the two heights differ by 0.0001 or less, the division is skipped and
                        // the earlier values stay.
                        if (Module1.fabs(secondClosestHeight - closestHeight) > 0.0001)
                        {
                            PCountModel->MinObjFlow = (float)(pointedHeightsMinFlow[minIndex] + (height - closestHeight) * (pointedHeightsMinFlow[secondMinIndex] - pointedHeightsMinFlow[minIndex]) / (secondClosestHeight - closestHeight));
                            PCountModel->MaxObjFlow = (float)(pointedHeightsMaxFlow[minIndex] + (height - closestHeight) * (pointedHeightsMaxFlow[secondMinIndex] - pointedHeightsMaxFlow[minIndex]) / (secondClosestHeight - closestHeight));
                        }
                    }
                }

                PCountModel->YOffset1 = (float)ConvertToDouble(XmlFunctions.GetCameraXMLParameter("YOffset1", cameraIdx));
                PCountModel->YOffset2 = (float)ConvertToDouble(XmlFunctions.GetCameraXMLParameter("YOffset2", cameraIdx));
                PCountModel->XOffset1 = (float)ConvertToDouble(XmlFunctions.GetCameraXMLParameter("XOffset1", cameraIdx));
                PCountModel->XOffset2 = (float)ConvertToDouble(XmlFunctions.GetCameraXMLParameter("XOffset2", cameraIdx));
                PCountModel->MotionThreshold = (float)ConvertToDouble(XmlFunctions.GetCameraXMLParameter("MotionThreshold", cameraIdx));
                PCountModel->Width = (float)ConvertToDouble(XmlFunctions.GetCameraXMLParameter("Width", cameraIdx));
                PCountModel->Height = (float)ConvertToDouble(XmlFunctions.GetCameraXMLParameter("Height", cameraIdx));

                string strIgnorableCells;

                // Cells are only ever set to true here; flags already true in the structure from
                // before are never cleared.
                strIgnorableCells = String.Format("/CounterParameters/Entrances/Entrance[@index='{0}']/IgnorableCells/CellIndex", cameraIdx);
                nodes = XmlDoc.SelectNodes(strIgnorableCells);
                for (int j = 0; j < nodes.Count; j++)
                {
                    PCountModel->IgnorableCells[Convert.ToInt32(nodes[j].InnerText)] = true;
                }
            }
            catch (Exception e) {
                Log.UpdateDevLog("Error in Utilities::LoadPCountParameters: " + e.Message);
                return false;
            }  

            return true;

        }

        [System.Security.Permissions.FileIOPermission(System.Security.Permissions.SecurityAction.Demand, Unrestricted = true)]
        public static bool LoadPCountParameters(long PCountModelParamsAdress, int camIdx, bool avoidUSBKEY)
        {
            // Uses the settings file named in ResourcesDepository.
            return LoadPCountParameters(ResourcesDepository.GetString("SettingsFile"), PCountModelParamsAdress, camIdx, avoidUSBKEY);
        }

        public static bool LoadPCountParameters(long PCountModelParamsAdress, int camIdx)
        {
            // Defaults avoidUSBKEY to false, so flow limits are read through
            // CalibrationParamsReadWriter.
            return LoadPCountParameters(PCountModelParamsAdress, camIdx, false);
        }

        /// <summary>
        /// Sets MinObjFlow, AbsMinObjFlow and MaxObjFlow. When avoidUSBKEY is false, they come from
        /// CalibrationParamsReadWriter. An ApplicationException there is fatal: the message is
        /// shown, the service-running flag is cleared if this is the service process, and the
        /// process is killed. Other exception types propagate to LoadPCountParameters, which logs
        /// them and returns false. When avoidUSBKEY is true, the values come from the settings
        /// instead.
        /// </summary>
        [System.Security.Permissions.FileIOPermission(System.Security.Permissions.SecurityAction.Demand, Unrestricted = true)]
        private unsafe static void LoadPCountObjFlowParams(long PCountModelParamsAdress, int cameraIdx, bool avoidUSBKEY)
        {
            PCountModelParams *PCountModel = (PCountModelParams *)PCountModelParamsAdress;
            if (!avoidUSBKEY)
            {
                CalibrationParamsReadWriter.ReaderWriter readerWriter = null;
                try
                {
                    readerWriter = CalibrationParamsReadWriter.ReaderWriterCreator.CreateReaderWriter();

                    PCountModel->MinObjFlow = (float)readerWriter.ReadFloatParam("MinObjFlow", cameraIdx);
                    PCountModel->AbsMinObjFlow = (float)readerWriter.ReadFloatParam("AbsMinObjFlow", cameraIdx);
                    PCountModel->MaxObjFlow = (float)readerWriter.ReadFloatParam("MaxObjFlow", cameraIdx);

                    readerWriter.EndReadWriting();
                }
                catch (ApplicationException e)
                {
                    // ServiceNotification lets the box appear even when the code runs inside a
                    // service without a user desktop.
                    MessageBox.Show(e.Message, ResourcesDepository.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                    if (Process.GetCurrentProcess().ProcessName == ResourcesDepository.GetString("ServiceProcessName"))
                        SetRegistryVariableServiceRunnning(false, false);
                    Process.GetCurrentProcess().Kill();
                }
            }
            else
            {
                PCountModel->MinObjFlow = (float)ConvertToDouble(XmlFunctions.GetCameraXMLParameter("MinObjFlow", cameraIdx));
                PCountModel->AbsMinObjFlow = (float)ConvertToDouble(XmlFunctions.GetCameraXMLParameter("AbsMinObjFlow", cameraIdx));
                PCountModel->MaxObjFlow = (float)ConvertToDouble(XmlFunctions.GetCameraXMLParameter("MaxObjFlow", cameraIdx));
            }
        }

        /// <summary>
        /// Sums the sizes of this camera's files matching "*__entrance{camIdx}.avi", converting
        /// each file to whole megabytes separately. Three files of 1.9 MB each add up to 3, not 5,
        /// so small files count as zero.
        /// </summary>
        [System.Security.Permissions.FileIOPermission(System.Security.Permissions.SecurityAction.Demand, Unrestricted = true)]
        public static int GetVideoFilesSize(string path, int camIdx)
        {
            System.IO.DirectoryInfo info = null;
            System.IO.FileInfo[] files = null;
            string fMask;
            int videoSize;

            info = new System.IO.DirectoryInfo(path);
            fMask = String.Format("*__entrance{0}.avi", camIdx);
            files = info.GetFiles(fMask);

            videoSize = 0;

            for (int i = 0; i < files.Length; i++) // size in Mb
                videoSize += (int)(files[i].Length / 1024 / 1024);

            return videoSize;
        }

        /// <summary>
        /// Deletes this camera's video files one at a time, taking the first name after
        /// Module1.SortVideoFiles orders them. It stops when no files are left, or when the folder
        /// is within limitMB and free space is above MinimalFreeSpaceMB. It returns true only if
        /// the folder ends within limitMB, even if free space is still low. A vanished or
        /// undeletable file returns false at once.
        /// </summary>
        [System.Security.Permissions.FileIOPermission(System.Security.Permissions.SecurityAction.Demand, Unrestricted = true)]
        public static bool DeleteFilesExeedingLimit(string folder, int limitMB, int camIdx)
        {
            System.IO.FileInfo[] files = null;
            string[] filenames = null;

            filenames = GetVideoFilesInFolder(folder, camIdx);

            Module1.SortVideoFiles(filenames);

            System.IO.DirectoryInfo info = new System.IO.DirectoryInfo(folder);

            // GetFreeSpaceMB throws ArgumentException for a path it cannot resolve, and that
            // exception is not caught here.
            while (filenames.Length != 0 && (PeopleCounterFunctions.Utilities.GetVideoFilesSize(folder, camIdx) > limitMB || PeopleCounterFunctions.Utilities.GetFreeSpaceMB(folder) <= PeopleCounterFunctions.Utilities.MinimalFreeSpaceMB))
            {
                // GetFiles treats the bare file name as a search pattern in this folder; no match
                // means the file disappeared between listing and deleting.
                files = info.GetFiles(filenames[0]);

                if (files.Length <= 0)
                    return false;

                try
                {
                    System.IO.File.Delete(files[0].FullName);
                }
                catch (Exception e)
                {
                    Log.UpdateDevLog("Error in Utilities::DeleteFilesExeedingLimit: " + e.Message);
                    return false;
                }
                // Re-lists and re-sorts after each deletion, so the next pass sees files added or
                // removed meanwhile.
                filenames = GetVideoFilesInFolder(folder, camIdx);
                Module1.SortVideoFiles(filenames);
            }
            if (GetVideoFilesSize(folder, camIdx) <= limitMB)
                return true;
            return false;
        }

        /// <summary>
        /// Returns free space on the drive of the given path in whole megabytes, rounded down. A
        /// path beginning with ".\" is replaced by the current directory first. Any failure is
        /// logged and rethrown as ArgumentException, so callers lose the original exception type.
        /// </summary>
        [System.Security.Permissions.FileIOPermission(System.Security.Permissions.SecurityAction.Demand, Unrestricted = true)]
        public static long GetFreeSpaceMB(string disk)
        {
            System.IO.DriveInfo diskInfo = null;

            try
            {
                if (disk.IndexOf(".\\") == 0)
                    disk = System.IO.Directory.GetCurrentDirectory();
                diskInfo = new System.IO.DriveInfo(disk);
                return diskInfo.TotalFreeSpace / 1024 / 1024;
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in Utilities::GetFreeSpaceMb " + ex.Message);
            }
            throw new ArgumentException("Wrong disk name");
        }

        /// <summary>
        /// The free-space floor used by DeleteFilesExeedingLimit; deletion keeps going while free
        /// space is at or below it.
        /// </summary>
        public static long MinimalFreeSpaceMB
        {
            get
            {
                return 300;
            }
        }

        /// <summary>
        /// Current-user setting that defaults to true when absent. CreateSubKey creates the key if
        /// needed, so even a read can write to the registry. An unparseable stored value is logged
        /// and also reads as true. Writing a bool stores its text form, which Convert.ToBoolean
        /// reads back.
        /// </summary>
        public static bool playVideoOnMouseReg
        {
            get
            {
                RegistryKey regKey = null;
                regKey = Registry.CurrentUser;
                regKey = regKey.CreateSubKey("Software\\Telvanor\\PeopleCounterCalibrate");
                if (regKey.GetValue("PlayVideoOnMouse") != null)
                {
                    bool bValue = true;
                    try
                    {
                        bValue = Convert.ToBoolean(regKey.GetValue("PlayVideoOnMouse"));
                    }
                    catch (Exception e)
                    {
                        Log.UpdateDevLog("Error in Utilities::playVideoOnMouseReg " + e.Message);
                    }

                    return bValue;
                }
                else
                    return true;
            }
            set
            {
                RegistryKey regKey = null;
                regKey = Registry.CurrentUser;
                regKey = regKey.CreateSubKey("Software\\Telvanor\\PeopleCounterCalibrate");
                regKey.SetValue("PlayVideoOnMouse", value);
            }
        }

        /// <summary>
        /// Current-user integer setting that defaults to 0 when absent or unparseable. Writing an
        /// int stores a DWORD value.
        /// </summary>
        public static int percentMissedFramesReg
        {
            get
            {
                RegistryKey regKey = null;
                regKey = Registry.CurrentUser;
                regKey = regKey.CreateSubKey("Software\\Telvanor\\PeopleCounterCalibrate");
                if (regKey.GetValue("PercentMissedFrames") != null)
                {
                    int iValue = 0;
                    try
                    {
                        iValue = Convert.ToInt32(regKey.GetValue("PercentMissedFrames"));
                    }
                    catch (Exception e)
                    {
                        Log.UpdateDevLog("Error in Utilities::percentMissedFramesReg " + e.Message);
                    }

                    return iValue;
                }
                else
                    return 0;
            }
            set
            {
                RegistryKey regKey = null;
                regKey = Registry.CurrentUser;
                regKey = regKey.CreateSubKey("Software\\Telvanor\\PeopleCounterCalibrate");
                regKey.SetValue("PercentMissedFrames", value);
            }
        }

        /// <summary>
        /// Defaults to true when the value is absent or cannot be read as a boolean.
        /// </summary>
        public static bool showCameraViewReg
        {
            get
            {
                RegistryKey regKey = null;
                regKey = Registry.CurrentUser;
                regKey = regKey.CreateSubKey("Software\\Telvanor\\PeopleCounter");
                if (regKey.GetValue("ShowCameraView") != null)
                {
                    bool bValue = true;
                    try
                    {
                        bValue = Convert.ToBoolean(regKey.GetValue("ShowCameraView"));
                    }
                    catch (Exception e)
                    {
                        Log.UpdateDevLog("Error in Utilities::showCameraViewReg " + e.Message);
                    }

                    return bValue;
                }
                else
                    return true;
            }
            set
            {
                RegistryKey regKey = null;
                regKey = Registry.CurrentUser;
                regKey = regKey.CreateSubKey("Software\\Telvanor\\PeopleCounter");
                regKey.SetValue("ShowCameraView", value);
            }
        }

        /// <summary>
        /// Defaults to true when the value is absent or cannot be read as a boolean.
        /// </summary>
        public static bool showQueryGroupReg
        {
            get
            {
                RegistryKey regKey = null;
                regKey = Registry.CurrentUser;
                regKey = regKey.CreateSubKey("Software\\Telvanor\\PeopleCounter");
                if (regKey.GetValue("ShowQueryGroup") != null)
                {
                    bool bValue = true;
                    try
                    {
                        bValue = Convert.ToBoolean(regKey.GetValue("ShowQueryGroup"));
                    }
                    catch (Exception e)
                    {
                        Log.UpdateDevLog("Error in Utilities::showQueryGroupReg " + e.Message);
                    }
                    return bValue;
                }
                else
                    return true;
            }
            set
            {
                RegistryKey regKey = null;
                regKey = Registry.CurrentUser;
                regKey = regKey.CreateSubKey("Software\\Telvanor\\PeopleCounter");
                regKey.SetValue("ShowQueryGroup", value);
            }
        }

        /// <summary>
        /// Unlike the other boolean settings, this one defaults to false when absent or
        /// unparseable.
        /// </summary>
        public static bool showAllCountersTogetherReg
        {
            get
            {
                RegistryKey regKey = null;
                regKey = Registry.CurrentUser;
                regKey = regKey.CreateSubKey("Software\\Telvanor\\PeopleCounter");
                if (regKey.GetValue("ShowAllCountersTogether") != null)
                {
                    bool bValue = false;
                    try
                    {
                        bValue = Convert.ToBoolean(regKey.GetValue("ShowAllCountersTogether"));
                    }
                    catch (Exception e)
                    {
                        Log.UpdateDevLog("Error in Utilities::showAllCountersTogetherReg " + e.Message);
                    }

                    return bValue;
                }
                else
                    return false;
            }
            set
            {
                RegistryKey regKey = null;
                regKey = Registry.CurrentUser;
                regKey = regKey.CreateSubKey("Software\\Telvanor\\PeopleCounter");
                regKey.SetValue("ShowAllCountersTogether", value);
            }
        }

        /// <summary>
        /// Returns bare file names without directories, which is what the delete loop needs to pass
        /// as search patterns to GetFiles.
        /// </summary>
        [System.Security.Permissions.FileIOPermission(System.Security.Permissions.SecurityAction.Demand, Unrestricted = true)]
        private static string[] GetVideoFilesInFolder(string folder, int camId)
        {
            System.IO.DirectoryInfo info = null;
            System.IO.FileInfo[] files = null;
            string[] names = null;

            info = new System.IO.DirectoryInfo(folder);
            files = info.GetFiles("*__entrance" + camId +".avi");

            names = new string[files.Length];

            for (int i = 0; i < names.Length; i++)
            {
                names[i] = files[i].Name;
            }

            return names;
        }

        /// <summary>
        /// Writes SerialsChanged at the local-machine location first. If that throws, for example
        /// for lack of rights, it logs and writes to the current-user location instead. An
        /// exception in that fallback reaches the caller. CreateSubKey ensures the sub-key exists
        /// before Registry.SetValue writes through the full path.
        /// </summary>
        [System.Security.Permissions.RegistryPermission(System.Security.Permissions.SecurityAction.Demand, Unrestricted = true)]
        public static void SetSerialsChanged(bool value)
        {
            object val;
            Exception e;
            RegistryKey LMRegKey = null;
            RegistryKey CUMRegKey = null;
            e = null;
            val = null;

            try
            {
                
                LMRegKey = Registry.LocalMachine;
                LMRegKey.CreateSubKey(ResourcesDepository.GetString("LocalMachineRegSerialsValueSubKey"));

                Registry.SetValue(ResourcesDepository.GetString("LocalMachineRegSerialsValue"), "SerialsChanged", value);

                

            }
            catch (Exception ex)
            {
                e = ex;
                Log.UpdateDevLog("Error in Utilities::SetSerialsChanged(bool) " + e.Message);

                CUMRegKey = Registry.CurrentUser;
                CUMRegKey.CreateSubKey(ResourcesDepository.GetString("CurrentUserRegSerialsValueSubKey"));

                Registry.SetValue(ResourcesDepository.GetString("CurrentUserRegSerialsValue"), "SerialsChanged", value);
            }
        }

        
        
        
        /// <summary>
        /// Reads SerialsChanged from the local-machine location, falling back to the current-user
        /// location only when that read throws. Registry.GetValue returns null when the key itself
        /// is missing, and that gives false. The defaults differ: a missing value name reads as
        /// false at the local-machine location, but as true at the current-user fallback.
        /// </summary>
        [System.Security.Permissions.RegistryPermission(System.Security.Permissions.SecurityAction.Demand, Unrestricted = true)]
        public static bool GetSerialsChanged()
        {
            bool retVal = false;
            object value;
            Exception e = null;
            value = null;

            try
            {
                bool temp = false;

                value = Registry.GetValue(ResourcesDepository.GetString("LocalMachineRegSerialsValue"), "SerialsChanged", temp.ToString());
                if (value != null)
                {
                    retVal = Convert.ToBoolean(value);  
                } 
            }
            catch (Exception ex)
            {
                e = ex;
                Log.UpdateDevLog("Error in Utilities::SetSerialsChanged " + e.Message);
                
                bool temp = true;
                value = Registry.GetValue(ResourcesDepository.GetString("CurrentUserRegSerialsValue"), "SerialsChanged", temp.ToString());
                if (value !=null)
                {
                    retVal = Convert.ToBoolean(value);
                }                   
            }
            return retVal;

        }
        public static double ConvertToDouble(string dbl)
        {
            double value;

            try
            {
                value = Convert.ToDouble(dbl, CultureManager.GetCultureOfXml());
            }
            catch (Exception e)
            {
                Log.UpdateDevLog(String.Format("Error in Utilities::ConvertToDouble({0}): ", dbl) + e.Message);

                try
                {
                   
                    string dbl1 = dbl.Replace(".", ",");
                    value = Convert.ToDouble(dbl1, CultureManager.GetCultureOfXml());
                }
                catch (Exception e1)
                {
                    Log.UpdateDevLog(String.Format("Error in Utilities::ConvertToDouble({0}) 2 ", dbl) + e1.Message);

                    try
                    {
                        string dbl2 = dbl.Replace(",", ".");
                        value = Convert.ToDouble(dbl2, CultureManager.GetCultureOfXml());
                    }
                    catch (Exception e2)
                    {
                        Log.UpdateDevLog(String.Format("Error in Utilities::ConvertToDouble({0}) 3 ", dbl) + e2.Message);

                        value = Convert.ToDouble(dbl, CultureManager.GetCultureOfXml());
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Counts a paused service as running as well as a running one. Any exception from the
        /// controller is logged and reported as not running.
        /// </summary>
        [System.Security.Permissions.FileIOPermission(System.Security.Permissions.SecurityAction.Demand, Unrestricted = true)]
        [System.ServiceProcess.ServiceControllerPermission(System.Security.Permissions.SecurityAction.Demand, Unrestricted = true)]
        public static bool IsPeopleCounterServiceRunning()
        {
            ServiceController selController = null;

            string serviceName = null;

            serviceName = ResourcesDepository.GetString("PeopleCounterServiceName");

            try
            {
                selController = new ServiceController(serviceName);

                if (selController.Status == ServiceControllerStatus.Running || selController.Status == ServiceControllerStatus.Paused)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in Utilities::IsPeopleCounterServiceRunning " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Keeps a shared ServiceRunning value: 1 running, 0 stopped, 2 crashed. crushed writes 2
        /// and ignores running. A normal stop writes 0 only when the current value is not 2, so a
        /// crash mark survives a later stop. Starting always overwrites with 1. Errors are logged
        /// and swallowed.
        /// </summary>
        [System.Security.Permissions.FileIOPermission(System.Security.Permissions.SecurityAction.Demand, Unrestricted = true)]
        [System.Security.Permissions.RegistryPermission(System.Security.Permissions.SecurityAction.Demand, Unrestricted = true)]
        public static void SetRegistryVariableServiceRunnning(bool running, bool crushed)
        {
            object value;
            string strValue = null;
            value = null;

            try
            {
                if (crushed)
                {
                    Registry.SetValue(ResourcesDepository.GetString("ServiceRunningRegistryPath"), "ServiceRunning", (2).ToString());
                    return;
                }

                if (!running)
                {
                    strValue = "0";

                    value = Registry.GetValue(ResourcesDepository.GetString("ServiceRunningRegistryPath"), "ServiceRunning", "0");
                    if (value != null)
                    {
                        strValue = value.ToString();
                    }

                    // A non-numeric stored value makes Convert.ToInt32 throw, the outer catch logs
                    // it, and nothing is written.
                    if (Convert.ToInt32(strValue) != 2)
                    {
                        int iRunning = Convert.ToInt32(running);
                        Registry.SetValue(ResourcesDepository.GetString("ServiceRunningRegistryPath"), "ServiceRunning", iRunning.ToString());
                    }
                }
                else
                {
                    int iRunning = Convert.ToInt32(running);
                    Registry.SetValue(ResourcesDepository.GetString("ServiceRunningRegistryPath"), "ServiceRunning", iRunning.ToString());
                }
            }
            catch (Exception e)
            {
                Log.UpdateDevLog("Error in Utilities::SetRegistryVariableServiceRunnning " + e.Message);
            }
        }

        /// <summary>
        /// Any nonzero value counts as running, so the crash value 2 also returns true. A stored
        /// value that is not an integer makes the final Convert.ToInt32 throw, and because that
        /// line is outside the try, the exception reaches the caller.
        /// </summary>
        [System.Security.Permissions.FileIOPermission(System.Security.Permissions.SecurityAction.Demand, Unrestricted = true)]
        [System.Security.Permissions.RegistryPermission(System.Security.Permissions.SecurityAction.Demand, Unrestricted = true)]
        public static bool GetRegistryVariableServiceRunnning()
        {
            string strValue = null;
            object value;
            value = null;

            strValue = "0";

            try
            {
                value = null;
                // The default "0" covers a missing value name; a missing key yields null, which
                // keeps strValue at "0".
                value = Registry.GetValue(ResourcesDepository.GetString("ServiceRunningRegistryPath"), "ServiceRunning", "0");
                if (value != null)
                {
                    strValue = value.ToString();
                }
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in Utilities::GetRegistryVariableServiceRunnning " + ex.Message);
            }

            return Convert.ToInt32(strValue) != 0;
        }

        #endregion
    }
}
