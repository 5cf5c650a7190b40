/*
 * Stores the counter's settings as an XML document encrypted with BlowfishSimple under one static
 * key, and offers static helpers to read, write and copy single values in it. FromParamNameToQuery
 * turns short parameter names into XPath queries, and any other string is taken as an XPath as it
 * stands; this is how the camera variants reach a numbered Entrance element. Reads decrypt the
 * whole file and then query it. SetXMLParameter holds the shared lock across the full load,
 * change, encrypt and rewrite, so concurrent writers do not lose updates. A missing settings file
 * is first created from an embedded resource by RecreateSettings, and time and cell lists travel
 * as comma-separated strings parsed by the two Convert methods.
 */
using System;
using System.Resources;
using System.Reflection;
using System.IO;
using System.Collections;
using System.Threading;
using System.Xml;
using Blowfish_NET;

namespace PeopleCounterFunctions
{
    /// <summary>
    /// Every member is static and shares lockObject and key, so all callers in the process work on
    /// the same file under one lock.
    /// </summary>
    public class XmlFunctions
    {
        /// <summary>
        /// Serializes the read-decrypt-modify-encrypt-write cycle in SetXMLParameter so two
        /// concurrent writers cannot each load the old file and overwrite the other's change.
        /// Readers take it only to read the file, so they never see it half rewritten.
        /// </summary>
        static Object lockObject = new object();

        /// <summary>
        /// Every BlowfishSimple in this class is built from this one key, so text written by
        /// SetXMLParameter is decrypted by GetXMLParameter and GetSettingsXmlContent with the same
        /// key.
        /// </summary>
        static readonly string key = "BLOWFISH_KEY_PLACEHOLDER";


        /// <summary>
        /// Returns a fixed, unencrypted default settings document as one string; no method in this
        /// class writes it to disk or passes it to Encrypt.
        /// </summary>
        public static string CreateXMLTemplate()
        {
            string res = null;
            // The spaces and tabs between elements become whitespace text in the parsed document.
            // The element layout (Reports/Email, Reports/ReportTimes, Logging, Entrances/Entrance
            // with an index attribute) is the shape the XPath strings in FromParamNameToQuery and
            // the camera methods address. Decimal values such as 124,8769 are written with a comma
            // separator.
            res = "<CounterParameters>"
                            + "                        <PreviousKeyState>true</PreviousKeyState>"
                            + "                        <EncodeKey>ENCODE_KEY_PLACEHOLDER</EncodeKey>"
                            + "                        <DecodeKeys />"
                            + "                        <ShopID>1</ShopID>"
                            + "                        <WorkAllDay>True</WorkAllDay>"
                            + "                        <WorkTimeFrom>8</WorkTimeFrom>"
                            + "                        <WorkTimeTill>21</WorkTimeTill>"
                            + "                        <AllowIdentification>true</AllowIdentification>"
                            + "                        <Reports>\t\t\t\t\t\t<Enabled>False</Enabled>\t\t\t\t\t\t<Server>\t\t\t\t\t\t<Enabled>False</Enabled>\t\t\t\t\t\t<IP></IP>\t\t\t\t\t\t<Port></Port>\t\t\t\t\t\t<Proxy></Proxy>\t\t\t\t\t\t</Server>\t\t\t\t\t\t<SaveToXml>False</SaveToXml>\t\t\t\t\t\t<XmlReportFolder></XmlReportFolder>\t\t\t\t\t\t<SaveToDbf>False</SaveToDbf>\t\t\t\t\t\t<DbfReportFolder></DbfReportFolder>\t\t\t\t\t\t<COMPort>\t\t\t\t\t\t<Enabled>\t\t\t\t\t\t</Enabled>\t\t\t\t\t\t<Name/>\t\t\t\t\t\t</COMPort>\t\t\t\t\t\t<Server>\t\t\t\t\t\t<Enabled>\t\t\t\t\t\t</Enabled>\t\t\t\t\t\t<IP/>\t\t\t\t\t\t<Port/>\t\t\t\t\t\t<Proxy/>\t\t\t\t\t\t</Server>"
                            + "                        <Email>"
                            + "                        <Enabled>False</Enabled>"
                            + "                        <From />"
                            + "                        <To />"
                            + "                        <SMTPServer />"
                            + "                        <Authentication>False</Authentication>"
                            + "                        <EnableSSL>False</EnableSSL>"
                            + "                        <Username />"
                            + "                        <Password />"
                            + "                        <NumberOfAttempts>10</NumberOfAttempts>"
                            + "                        </Email>"
                            + "                        <Shared>"
                            + "                        <Enabled>False</Enabled>"
                            + "                        <Folder>c:\\temp\\</Folder>"
                            + "                        </Shared>"
                            + "                        <ReportTimes>"
                            + "                        <ManualSetting>False</ManualSetting>"
                            + "                        <SendOldData>False</SendOldData>"
                            + "                        <IntervalHours>1</IntervalHours>"
                            + "                        <TimeList>"
                            + "                        <ReportTime Index=\"0\">"
                            + "                        <Hour>23</Hour>"
                            + "                        <Minute>0</Minute>"
                            + "                        </ReportTime>"
                            + "                        </TimeList>"
                            + "                        </ReportTimes>"
                            + "                        </Reports>"
                            + "                        <ReportsIn>"
                            + "                        <Enabled>False</Enabled>"
                            + "                        <Email>"
                            + "                        <Enabled>False</Enabled>"
                            + "                        <POPServer />"
                            + "                        <NumberOfAttempts>10</NumberOfAttempts>"
                            + "                        <Timeout>60</Timeout>"
                            + "                        <Username />"
                            + "                        <Password />"
                            + "                        <SecureConnection>False</SecureConnection>"
                            + "                        </Email>"
                            + "                        <Shared>"
                            + "                        <Folder>C:\\Temp\\</Folder>"
                            + "                        </Shared>"
                            + "                        <ReportTimes>"
                            + "                        <ManualSetting>True</ManualSetting>"
                            + "                        <IntervalHours>24</IntervalHours>"
                            + "                        <TimeList>"
                            + "                        <ReportTime Index=\"0\">"
                            + "                        <Hour>0</Hour>"
                            + "                        <Minute>0</Minute>"
                            + "                        </ReportTime>"
                            + "                        </TimeList>"
                            + "                        </ReportTimes>"
                            + "                        </ReportsIn>"
                            + "                        <Defaults>"
                            + "                        <Mean1>214</Mean1>"
                            + "                        <Sigma1>124,8769</Sigma1>"
                            + "                        <Mean2>496</Mean2>"
                            + "                        <Sigma2>105,3907</Sigma2>"
                            + "                        </Defaults>"
                            + "                        <Entrances>"
                            + "                        <Entrance index=\"0\">"
                            + "                        <Description>"
                            + "                        <Type>1</Type>"
                            + "                        <URLID>http://203.0.113.10</URLID>"
                            + "                        <ShortName>Entrance 1</ShortName>"
                            + "                        <Login />"
                            + "                        <Password />"
                            + "                        <CameraID />"
                            + "                        </Description>"

                            + "                        <EntranceID>1</EntranceID>"
                            + "                        <MinObjFlow>279,5</MinObjFlow>"
                            + "                        <AbsMinObjFlow>279,5</AbsMinObjFlow>"
                            + "                        <MaxObjFlow>9486,5</MaxObjFlow>"
                            + "                        <Mean1>3638</Mean1>"
                            + "                        <Sigma1>1273,92</Sigma1>"
                            + "                        <Mean2>8839</Mean2>"
                            + "                        <Sigma2>1410,96</Sigma2>"
                            + "                        <OFPointStep>0,04</OFPointStep>"
                            + "                        <OFWinSize>10</OFWinSize>"
                            + "                        <OFVectorThresholdMin>0,25</OFVectorThresholdMin>"
                            + "                        <OFVectorThresholdMax>5</OFVectorThresholdMax>"
                            + "                        <XOffset1>0,05</XOffset1>"
                            + "                        <XOffset2>0,95</XOffset2>"
                            + "                        <YOffset1>0,59</YOffset1>"
                            + "                        <YOffset2>0,99</YOffset2>"
                            + "                        <MotionThreshold>20</MotionThreshold>"
                            + "                        <Width>320</Width>"
                            + "                        <Height>240</Height>"

                            + "                        <VideoSurveillance>"
                            + "                        <Enabled>False</Enabled>"
                            + "                        <ShowTime>True</ShowTime>"
                            + "                        <FirstHour>0</FirstHour>"
                            + "                        <LastHour>23</LastHour>"
                            + "                        <MaxSize>2000</MaxSize>"
                            + "                        <Folder>.\\video</Folder>"
                            + "                        </VideoSurveillance>"
                            + "                        <UsePresets>False</UsePresets>"
                            + "                        <CameraHeight>300</CameraHeight>"
                            + "\t\t\t\t\t\t<UseAutoCalibration>False</UseAutoCalibration>"
                            + "\t\t\t\t\t\t<UseSize>False</UseSize>"
                            + "\t\t\t\t\t\t<pHeight>0</pHeight>"
                            + "\t\t\t\t\t\t<pWidth>0</pWidth>"
                            + "                        <IgnorableCells />"
                            + "                        <IsSwitched>False</IsSwitched>"
                            + "                        </Entrance>"
                            + "                        </Entrances>"
                            + "                        <Presets>"
                            + "                        <Points>"
                            + "                        <Point>"
                            + "                        <Height>225</Height>"
                            + "                        <MaxFlow>28301,5</MaxFlow>"
                            + "                        <MinFlow>10027,75</MinFlow>"
                            + "                        </Point>"
                            + "                        <Point>"
                            + "                        <Height>267</Height>"
                            + "                        <MaxFlow>13619</MaxFlow>"
                            + "                        <MinFlow>6766,807</MinFlow>"
                            + "                        </Point>"
                            + "                        <Point>"
                            + "                        <Height>302</Height>"
                            + "                        <MaxFlow>9391</MaxFlow>"
                            + "                        <MinFlow>4403,719</MinFlow>"
                            + "                        </Point>"
                            + "                        <Point>"
                            + "                        <Height>350</Height>"
                            + "                        <MaxFlow>6376</MaxFlow>"
                            + "                        <MinFlow>2468,332</MinFlow>"
                            + "                        </Point>"
                            + "                        </Points>"
                            + "                        </Presets>"
                            + "                        <Logging>"
                            + "                        <To_Log />"
                            + "                        <UseMail>False</UseMail>"
                            + "                        <SendAdmLogPeriodically>False</SendAdmLogPeriodically>"
                            + "                        <SendAdmLogPeriod>7</SendAdmLogPeriod>"
                            + "                        <SendAdmLogImmediately>False</SendAdmLogImmediately>"
                            + "                        <LogDepth>7</LogDepth>"
                            + "                        <ReportServiceOnOff>False</ReportServiceOnOff>"
                            + "                        <ReportNoPassages>False</ReportNoPassages>"
                            + "                        <NoPassagesCheckPeriod>1</NoPassagesCheckPeriod>"
                            + "                        <ReportCameraCovered>False</ReportCameraCovered>"
                            + "                        <CameraCoveredCheckPeriod>5</CameraCoveredCheckPeriod>"
                            + "                        <CleanLogPeriod>1</CleanLogPeriod>"
                            + "                        <LastTimeAdmLogSent>27.02.2009 18:42:16</LastTimeAdmLogSent>"
                            + "                        </Logging>"
                            + "                        </CounterParameters>";

            return res;
        }

        /// <summary>
        /// Appends a trailing separator of the kind the path already uses, so "C:\temp" becomes
        /// "C:\temp\" and "/data/out" becomes "/data/out/". A path with no separator at all, such
        /// as "temp", comes back unchanged.
        /// </summary>
        public static string AddLastSlashToFolderPath(string folder)
        {
            // Null and empty are returned as given rather than becoming a bare separator; this
            // also keeps the index below from reading before the start.
            if (String.IsNullOrEmpty(folder))
                return folder;

            if (folder[folder.Length - 1] != '\\' && folder[folder.Length - 1] != '/')
            {
                // When both kinds occur, the backslash is chosen, so "C:/x\y" becomes "C:/x\y\".
                if (folder.IndexOf('\\') != -1)
                {
                    folder += "\\";
                }
                else if (folder.IndexOf('/') != -1)
                {
                    folder += "/";
                }
            }

            return folder;
        }

        /// <summary>
        /// Returns the text after the last backslash, or after the last slash only when no
        /// backslash exists, so "C:\a\b.txt" gives "b.txt" and "a\b/c" gives "b/c". A path ending
        /// in a separator yields "", a path with neither separator yields null, and a null path
        /// throws on LastIndexOf.
        /// </summary>
        public static string GetFilename(string path)
        {
            int index = path.LastIndexOf('\\');
            if (index == -1)
            {
                index = path.LastIndexOf('/');
            }

            if (index == -1)
            {
                return null;
            }

            return path.Substring(index + 1);
        }





        /// <summary>
        /// Maps a bare parameter name to an absolute XPath by looking it up in four name lists
        /// checked in a fixed order. Anything not found is returned unchanged, so full XPath
        /// strings pass straight through.
        /// </summary>
        public static string FromParamNameToQuery(string paramName)
        {


            // Each name is wrapped in semicolons and searched for as ";name;", so "Mean1" cannot
            // match inside a longer name and the spaces between entries do not matter. Names here
            // map to children of the root, so "Mean1" becomes "/CounterParameters/Mean1", not the
            // copy under Defaults or Entrance.
            string camera = @";PreviousKeyState; ;EncodeKey; ;MinObjFlow; ;AbsMinObjFlow; ;MaxObjFlow;" +
                "     ;Mean1; ;Sigma1; ;Mean2; ;Sigma2; ;OFPointStep; ;OFWinSize; ;OFVectorThresholdMin; ;OFVectorThresholdMax;" +
                "     ;XOffset1; ;XOffset2; ;YOffset1; ;YOffset2; ;MotionThreshold; ;Width; ;Height;" +
                "     ;ShopID; ;WorkAllDay; ;WorkTimeFrom; ;WorkTimeTill;";

            // Because this list is checked right after the camera list, the names Enabled,
            // Username, Password and NumberOfAttempts resolve to the outgoing Reports/Email
            // element; for example, "Password" becomes
            // "/CounterParameters/Reports/Email/Password".
            string email = @";Enabled; ;From; ;To; ;SMTPServer; ;Authentication;" +
                "     ;EnableSSL; ;Username; ;Password; ;NumberOfAttempts;";

            string reportTimes = @";ManualSetting; ;SendOldData; ;IntervalHours; ;TimeList;";

            string logging = @";To_Log; ;SendAdmLogPeriodically; ;SendAdmLogPeriod; ;SendAdmLogImmediately; ;LogDepth;" +
                "     ;UseMail;" +
                "     ;ReportServiceOnOff; ;ReportNoPassages; ;NoPassagesCheckPeriod; ;ReportCameraCovered;" +
                "     ;CameraCoveredCheckPeriod; ;CleanLogPeriod; ;LastTimeAdmLogSent;";

            // For example, "SMTPServer" becomes the search text ";SMTPServer;", which is found in
            // the email list and yields "/CounterParameters/Reports/Email/SMTPServer".
            string search = string.Format(";{0};", paramName);
            string query = "";
            // The first list that matches decides the path, so a name placed in two lists takes
            // the earlier one's prefix.
            if (camera.IndexOf(search) != -1)
            {
                query = string.Format("/CounterParameters/{0}", paramName);
            }
            else if (email.IndexOf(search) != -1)
            {
                query = string.Format("/CounterParameters/Reports/Email/{0}", paramName);
            }
            else if (paramName == "Folder")
            {
                // "Folder" always maps to the outgoing Reports/Shared/Folder, never to ReportsIn or
                // VideoSurveillance.
                query = "/CounterParameters/Reports/Shared/Folder";
            }
            else if (reportTimes.IndexOf(search) != -1)
            {
                query = string.Format("/CounterParameters/Reports/ReportTimes/{0}", paramName);
            }
            else if (logging.IndexOf(search) != -1)
            {
                query = string.Format("/CounterParameters/Logging/{0}", paramName);
            }
            else
            {
                // A string such as "/CounterParameters/Entrances/Entrance[@index='0']/Width"
                // matches no ";...;" entry and is used as the query itself. An unknown plain name
                // such as "Foo" stays "Foo", a relative XPath from the document node.
                query = paramName;
            }

            return query;
        }



        /// <summary>
        /// Reads "settings.xml" resolved against the process's current directory, not through the
        /// SettingsFile resource that SetXMLParameter and GetSettingsXmlContent use.
        /// </summary>
        public static string GetXMLParameter(string param)
        {
            return GetXMLParameter(param, "settings.xml");
        }


        /// <summary>
        /// Loads, decrypts and parses the whole file on every call, then delegates to the
        /// XmlDocument overload. Any failure (missing file, undecodable text, malformed XML) is
        /// logged and turned into null, the same value a missing node gives.
        /// </summary>
        public static string GetXMLParameter(string param, string fileName)
        {
            string res = null;
            string xmlStr = null;
            string decryptedStr = null;
            BlowfishSimple bf = null;
            XmlDocument xml = null;
            try
            {
                // Only the file read is under the lock. SetXMLParameter replaces the file while
                // holding it, so this read sees either the old or the new encrypted text, and
                // decryption and parsing then run without blocking other callers.
                lock (lockObject)
                    xmlStr = System.IO.File.ReadAllText(fileName);
                bf = new BlowfishSimple(key);

                decryptedStr = bf.Decrypt(xmlStr);
                xml = new XmlDocument();
                xml.LoadXml(decryptedStr);

                res = GetXMLParameter(param, xml);
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in XmlFunctions::GetXMLParameter(String^ , String^ ):" + ex.Message);
                return null;
            }

            return res;
        }



        /* 
         * xml - currently opened xml document
         */
        public static string GetXMLParameter(string param, XmlDocument xml)
        {
            // Queries an already loaded document, so callers that hold an XmlDocument skip the
            // file read and decryption. The result is the InnerText of the first matching node, or
            // null when nothing matches. It is also null, after logging, when the query or the
            // document throws.
            string res = null;
            XmlNode node = null;

            string query = FromParamNameToQuery(param);

            try
            {
                // TimeList needs its own branch because its value spans several ReportTime
                // children. They are joined as zero-padded "HH:MM" text, so Hour 23/Minute 0 and
                // Hour 7/Minute 5 give "23:00, 07:05", and no ReportTime children give "".
                if (param == "TimeList" || query == "/CounterParameters/Reports/ReportTimes/TimeList")
                {
                    res = "";
                    XmlNodeList reportTimes = xml.SelectNodes("/CounterParameters/Reports/ReportTimes/TimeList/ReportTime");
                    if (reportTimes != null)
                    {
                        foreach (XmlNode reportTime in reportTimes)
                        {
                            // A ReportTime without Hour or Minute makes the indexer return null
                            // and the InnerText access throw, and a non-numeric value throws in
                            // Convert.ToInt32. Both end in the catch below, which returns null for
                            // the whole list.
                            int hour = Convert.ToInt32(reportTime["Hour"].InnerText);
                            int minutes = Convert.ToInt32(reportTime["Minute"].InnerText);
                            if (res != "")
                            {
                                res += ", ";
                            }
                            res += string.Format("{0:00}:{1:00}", hour, minutes);
                        }
                    }

                    return res;
                }

                // A string that is not valid XPath makes SelectSingleNode throw an XPathException,
                // which is logged and turned into null.
                node = xml.SelectSingleNode(query);

                if (node != null)
                {
                    return node.InnerText;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in XmlFunctions::GetXMLParameter(String^ , XmlDocument^ ):" + ex.Message);
                return null;
            }
        }


        public static string GetCameraXMLParameter(string param, int cameraIndex)
        {
            try
            {
                param = string.Format("/CounterParameters/Entrances/Entrance[@index='{0}']/", cameraIndex) + param;
                return GetXMLParameter(param);
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in XmlFunctions::GetCameraXMLParameter:" + ex.Message);
                return null;
            }
        }


        /// <summary>
        /// Runs the whole read, decrypt, change, encrypt and write cycle under lockObject. It
        /// returns true once the file is rewritten, or false after logging if any step throws. The
        /// TimeList and IgnorableCells names rebuild a list of child elements; any other name sets
        /// the text of one node.
        /// </summary>
        public static bool SetXMLParameter(string paramName, string paramValue)
        {
            string decryptedStr = null;
            string query = null;
            string textToSave = null;
            BlowfishSimple bf = null;
            XmlDocument xml = null;
            HourMinute[] times = null;
            HourMinute time = null;
            XmlNode parentNode = null;
            XmlNode node = null;
            XmlNode nodeTimes = null;
            XmlNode nodeIgnorable = null;
            XmlAttribute attrIndex = null;
            int[] cells = null;
            int i = 0;
            int cell = 0;



            try
            {
                // The lock is taken inside the try so that the finally below releases it on every
                // path, including the early return false statements and exceptions.
                Monitor.Enter(lockObject);
                // The path comes from the SettingsFile resource. When no file exists there,
                // RecreateSettings writes the embedded default first, so the read below has
                // something to load.
                if (!File.Exists(ResourcesDepository.GetString("SettingsFile")))
                {
                    XmlFunctions.RecreateSettings();
                }

                string xmlStr = File.ReadAllText(ResourcesDepository.GetString("SettingsFile"));
                bf = new BlowfishSimple(key);

                decryptedStr = bf.Decrypt(xmlStr);
                xml = new XmlDocument();
                xml.LoadXml(decryptedStr);

                // TimeList is matched by exact name only, and its paramValue is a comma-separated
                // time string rather than XML.
                if (paramName == "TimeList")
                {
                    query = "/CounterParameters/Reports/ReportTimes/TimeList";
                    nodeTimes = xml.SelectSingleNode(query);
                    if (nodeTimes != null)
                    {
                        // Clearing InnerXml removes all old ReportTime children, so the new list
                        // replaces the old one rather than extending it.
                        nodeTimes.InnerXml = "";
                    }
                    else
                    {
                        // If neither TimeList nor its ReportTimes parent exists, the method
                        // returns false without writing anything.
                        parentNode = xml.SelectSingleNode("/CounterParameters/Reports/ReportTimes");
                        if (parentNode == null)
                            return false;

                        // The new TimeList element has no namespace and is appended after any
                        // existing children of ReportTimes.
                        nodeTimes = xml.CreateNode(XmlNodeType.Element, "TimeList", null);
                        parentNode.AppendChild(nodeTimes);
                    }

                    // This returns null for null, empty or malformed input. times.Length then
                    // throws, and the call ends in the catch with false, before anything is
                    // written.
                    times = ConvertStringToArrayOfTimes(paramValue);

                    // Each parsed time becomes one ReportTime with an Index attribute counting
                    // from 0. For example, "8:30, 23:00" writes Index 0 with Hour 8, Minute 30 and
                    // Index 1 with Hour 23, Minute 0. Minutes are written unpadded;
                    // GetXMLParameter pads them when reading back. Input of only commas and blanks
                    // gives an empty array and leaves TimeList empty.
                    for (i = 0; i < times.Length; ++i)
                    {
                        time = times[i];
                        node = xml.CreateNode(XmlNodeType.Element, "ReportTime", null);
                        attrIndex = xml.CreateAttribute("Index");
                        attrIndex.Value = i.ToString();
                        node.Attributes.Append(attrIndex);
                        node.InnerXml = string.Format("<Hour>{0}</Hour><Minute>{1}</Minute>", time.hour, time.minute);
                        nodeTimes.AppendChild(node);
                    }
                }
                else if (paramName.Contains("IgnorableCells"))
                {
                    // The list is parsed before the document is touched, so a null or non-numeric
                    // list throws into the catch and leaves the file as it was.
                    cells = ConvertStringToArrayOfSells(paramValue);

                    // paramName is used directly as the XPath here, so it must be a full path such
                    // as the one SetCameraXMLParameter builds, ending in
                    // "Entrance[@index='0']/IgnorableCells".
                    nodeIgnorable = xml.SelectSingleNode(paramName);
                    if (nodeIgnorable != null)
                    {
                        nodeIgnorable.InnerXml = "";
                    }
                    else
                    {
                        // When the named node is missing, a new IgnorableCells element is appended
                        // directly under CounterParameters, whichever Entrance the path named.
                        parentNode = xml.SelectSingleNode("/CounterParameters");
                        if (parentNode == null)
                            return false;

                        nodeIgnorable = xml.CreateNode(XmlNodeType.Element, "IgnorableCells", null);
                        parentNode.AppendChild(nodeIgnorable);
                    }

                    // Each index becomes one CellIndex child, so "3,7,12," writes three of them;
                    // an empty list leaves the element empty.
                    for (i = 0; i < cells.Length; ++i)
                    {
                        cell = cells[i];
                        node = xml.CreateNode(XmlNodeType.Element, "CellIndex", null);
                        node.InnerXml = string.Format("{0}", cell);
                        nodeIgnorable.AppendChild(node);
                    }
                }
                else
                {
                    query = FromParamNameToQuery(paramName);

                    node = xml.SelectSingleNode(query);
                    // If the query matches nothing, no node changes, yet the document is still
                    // encrypted, written back and reported as true.
                    if (node != null)
                    {
                        node.InnerText = paramValue;
                    }
                }

                // InnerXml here is the full serialized document, including the whitespace nodes
                // loaded from the file.
                textToSave = xml.InnerXml;


                // StreamWriter truncates and overwrites the file. The lock is still held, so
                // readers that take lockObject cannot read it between truncation and Close.
                System.IO.StreamWriter writer = new System.IO.StreamWriter(ResourcesDepository.GetString("SettingsFile"));
                writer.Write(bf.Encrypt(textToSave));
                writer.Close();
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in XmlFunctions::SetXMLParameter:" + ex.Message);
                return false;
            }
            finally
            {
                Monitor.Exit(lockObject);
            }


            return true;
        }



        /// <summary>
        /// Builds the same Entrance path as GetCameraXMLParameter and turns a false result from
        /// SetXMLParameter into an ApplicationException with the message "ParametersNotSaved", so
        /// callers must catch it rather than check a return value. A missing leaf node still yields
        /// true and raises nothing.
        /// </summary>
        public static void SetCameraXMLParameter(string param, int cameraIndex, string paramValue)
        {
            param = string.Format("/CounterParameters/Entrances/Entrance[@index='{0}']/", cameraIndex) + param;
            if (!SetXMLParameter(param, paramValue))
            {
                throw new ApplicationException("ParametersNotSaved");
            }
        }

        /// <summary>
        /// Copies one value between two loaded documents, using the same query on both sides.
        /// </summary>
        public static void UpdateNodeIfPossible(XmlDocument xmlTo, XmlDocument xmlFrom, string query)
        {
            UpdateNodeIfPossible(xmlTo, query, xmlFrom, query);
        }

        /// <summary>
        /// The source is read through GetXMLParameter, so queryFrom may be a short parameter name
        /// or TimeList, while queryTo goes straight to SelectSingleNode and must be an XPath. A
        /// null source value leaves the target untouched. A missing target node throws a
        /// NullReferenceException that is only logged, so the caller sees no error.
        /// </summary>
        public static void UpdateNodeIfPossible(XmlDocument xmlTo, string queryTo, XmlDocument xmlFrom, string queryFrom)
        {
            string value = null;
            try
            {
                value = XmlFunctions.GetXMLParameter(queryFrom, xmlFrom);
                if (value != null)
                {
                    xmlTo.SelectSingleNode(queryTo).InnerText = value;
                }
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in XmlFunctions::UpdateNodeIfPossible3:" + ex.Message);
            }
        }

        /// <summary>
        /// Same as the overload above, except the source is read from the named encrypted file,
        /// which is decrypted in full on every call.
        /// </summary>
        public static void UpdateNodeIfPossible(XmlDocument xmlTo, string queryTo, string fileNameFrom, string queryFrom)
        {
            string value = null;
            try
            {
                value = XmlFunctions.GetXMLParameter(queryFrom, fileNameFrom);
                if (value != null)
                {
                    xmlTo.SelectSingleNode(queryTo).InnerText = value;
                }
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in XmlFunctions::UpdateNodeIfPossible2:" + ex.Message);
            }
        }

        /// <summary>
        /// The one query is used both to read from settings.xml and to select the node in xml, so
        /// it should be an absolute XPath. A short name such as "LogDepth" is expanded for the read
        /// only; selecting "LogDepth" in xml then finds no node under the document, and the
        /// resulting error is logged.
        /// </summary>
        public static void UpdateNodeIfPossible(XmlDocument xml, string query)
        {
            string value = null;
            try
            {
                value = XmlFunctions.GetXMLParameter(query);
                if (value != null)
                {
                    xml.SelectSingleNode(query).InnerText = value;
                }
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in XmlFunctions::UpdateNodeIfPossible:" + ex.Message);
            }
        }

        public static void UpdateEntranceNodeIfPossible(XmlDocument xml, string query, int cameraIndex)
        {
            query = string.Format("/CounterParameters/Entrances/Entrance[@index='{0}']", cameraIndex) + query;

            UpdateNodeIfPossible(xml, query);
        }



        /// <summary>
        /// Converts comma-sepparated time list into array of Hour, Minute pairs
        /// </summary>
        /// <param name="formattedString">comma-sepparated time list</param>
        public static HourMinute[] ConvertStringToArrayOfTimes(string formattedString)
        {
            // Splits on commas, strips spaces and tabs in each piece, skips empty pieces and
            // parses "H:M" pairs, so " 8:30 ,, 23:0," gives 8:30 and 23:00. Null or empty input, a
            // piece without a colon, a non-number such as ":30" or "30:15" after the first colon,
            // or a value outside the ranges makes the whole call return null rather than a partial
            // list.
            string piece = null;

            int pieceStart = 0;
            int pieceEnd = 0;

            if (formattedString == null)
                return null;

            int length = formattedString.Length;

            if (length == 0)
                return null;

            pieceStart = 0;
            // pieceEnd marks the next comma or the end of the string, so input without commas is
            // handled as one piece.
            pieceEnd = formattedString.IndexOf(',', pieceStart);
            if (pieceEnd == -1)
                pieceEnd = length;

            ArrayList lst = new ArrayList();

            while (pieceStart < length)
            {
                piece = formattedString.Substring(pieceStart, pieceEnd - pieceStart);
                piece = piece.Replace(" ", "");
                piece = piece.Replace("\t", "");

                if (!String.IsNullOrEmpty(piece))
                {
                    int colon = piece.IndexOf(':');
                    if (colon == -1)
                        return null;

                    int hour;
                    int minute;
                    HourMinute hm = null;

                    try
                    {
                        hour = Convert.ToInt32(piece.Substring(0, colon));
                        minute = Convert.ToInt32(piece.Substring(colon + 1));
                    }
                    catch (Exception ex)
                    {
                        Log.UpdateDevLog("Error in XmlFunctions::ConvertStringToArrayOfTimes:" + ex.Message);
                        return null;
                    }

                    hm = new HourMinute();
                    hm.hour = hour;
                    hm.minute = minute;

                    // Hours must lie in 0-23 and minutes in 0-59; "24:00" or "8:60" makes the
                    // whole result null.
                    if (hour >= 0 && hour <= 23
                        && minute >= 0 && minute <= 59)
                    {
                        lst.Add(hm);
                    }
                    else
                    {
                        return null;
                    }
                }

                // A trailing comma ends the loop, because pieceStart then reaches length.
                pieceStart = pieceEnd + 1;
                if (pieceStart < length)
                {
                    pieceEnd = formattedString.IndexOf(',', pieceStart);
                    if (pieceEnd == -1)
                        pieceEnd = length;
                }
            }

            // ArrayList holds object references, so the items are copied one by one into a typed
            // array. Input of only commas or blanks gives an empty array here, not null.
            Array times = lst.ToArray();
            HourMinute[] res = new HourMinute[times.Length];
            for (int i = 0; i < times.Length; ++i)
                res[i] = (HourMinute)times.GetValue(i);

            return res;
        }


        /// <summary>
        /// Converts comma-terminated cell index list into array of cell indexes
        /// </summary>
        /// <param name="formattedString">comma-terminated cell index list</param>
        public static int[] ConvertStringToArrayOfSells(string formattedString)
        {
            // Only pieces followed by a comma are read, so "3,7,12," gives 3, 7, 12, while "3,7"
            // gives only 3 because the remainder "7" has no comma. Null input throws at Length,
            // and an empty or non-numeric piece, as in "3,,4," or "a,", makes Convert.ToInt32
            // throw a FormatException. Nothing is caught here.
            ArrayList lst = null;
            string strPiece = null;
            Array cells;
            int[] cellsRes;

            lst = new ArrayList(formattedString.Length);


            int iFirst, iLast;
            iFirst = 0;
            iLast = formattedString.IndexOf(',');
            while ((iFirst != -1) && (iFirst < formattedString.Length) 
                && (iLast != -1) && (iLast < formattedString.Length)
                && formattedString.Length > 0)
            {
                strPiece = formattedString.Substring(iFirst, (iLast - iFirst));
                int cell = Convert.ToInt32(strPiece);
                // Each step cuts the consumed piece and its comma off the front, so iFirst stays 0
                // and the loop ends once no comma remains.
                formattedString = formattedString.Substring(iLast + 1);
                iLast = formattedString.IndexOf(',');
                lst.Add(cell);
            }

            cells = lst.ToArray();
            cellsRes = new int[cells.Length];
            int i;
            for (i = 0; i < cells.Length; ++i)
                cellsRes[i] = (int)cells.GetValue(i);

            return cellsRes;
        }





        /// <summary>
        /// Does nothing when a file already exists at the SettingsFile path, so current settings
        /// are never overwritten. Otherwise it writes the embedded release text, as
        /// LoadSettingsXmlRelease returns it, with File.WriteAllText and without passing it through
        /// BlowfishSimple.
        /// </summary>
        public static void RecreateSettings()
        {
            string settingsXml = null;

            if (File.Exists(ResourcesDepository.GetString("SettingsFile")))
            {
                return;
            }


            settingsXml = LoadSettingsXmlRelease();

            File.WriteAllText(ResourcesDepository.GetString("SettingsFile"), settingsXml);
        }




        public static string LoadSettingsXmlRelease()
        {
            string settingsXml = null;
            ResourceManager resManager = null;


            // Reads the "settingsxmlrelease" entry from the "XmlLibrary.Resources" resource set of
            // the assembly containing this code. If that resource set cannot be found,
            // ResourceManager throws MissingManifestResourceException; if the entry is absent,
            // GetObject returns null and ToString throws.
            resManager = new ResourceManager("XmlLibrary.Resources", Assembly.GetExecutingAssembly());
            settingsXml = resManager.GetObject("settingsxmlrelease").ToString();

            return settingsXml;
        }





        public static string GetSettingsXmlContent()
        {
            // Returns the decrypted settings text without parsing it, first creating the file from
            // the embedded default when it is missing. Unlike GetXMLParameter, it catches nothing,
            // so read or decrypt failures reach the caller.
            string decryptedStr = null;
            string xmlStr = null;
            BlowfishSimple bf = null;

            if (!File.Exists(ResourcesDepository.GetString("SettingsFile")))
            {
                RecreateSettings();
            }

            lock (lockObject)
                xmlStr = File.ReadAllText(ResourcesDepository.GetString("SettingsFile"));
            bf = new BlowfishSimple(key);

            decryptedStr = bf.Decrypt(xmlStr);


            return decryptedStr;
        }


        /// <summary>
        /// Plain mutable holder for one report time. ConvertStringToArrayOfTimes creates one per
        /// parsed piece and keeps it only when both fields are in range; the constructor sets them
        /// to 0, which is also their default.
        /// </summary>
        public class HourMinute
        {
            public int hour;
            public int minute;

            public HourMinute()
            {
                hour = 0;
                minute = 0;
            }
        }
    };
}
