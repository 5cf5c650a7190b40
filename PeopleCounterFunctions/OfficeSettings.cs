/*
 * Keeps one shared set of chart font and data-location settings, backed by an XML file whose path
 * is read from a resource string. Create, under a static lock, returns the shared instance after
 * reloading it from the file. If the first load fails, Create writes a default XML from embedded
 * resources and tries once more, otherwise it returns null. Reload and Save hold a named system
 * mutex, waiting up to five seconds, so other processes opening the same name are kept out of the
 * file meanwhile. Disposing saves the current values, then drops the mutex and the shared
 * instance, after which accessors, Save and Reload throw ObjectDisposedException.
 */
using System;
using System.Threading;
using System.Xml;
using System.IO;
using System.Resources;
using System.Reflection;

namespace PeopleCounterFunctions
{
    public partial class OfficeSettings : IDisposable
    {
        /// <summary>
        /// X and Y font settings of the graphic fonts.
        /// </summary>
        public struct Font
        {
            /// <summary>
            /// Reload builds each font through this constructor from the five child elements of a
            /// font node, in this parameter order.
            /// </summary>
            public Font(string family, int size, bool isBold, bool isItalic, bool isUnderline)
            {
                Family = family;
                Size = size;
                IsBold = isBold;
                IsItalic = isItalic;
                IsUnderline = isUnderline;
            }
            public string Family;			// The family of the font.
            public int Size;				// The size of the font.
            public bool IsBold;				// Whether it is bold or not.
            public bool IsItalic;			// Whether it is italic or not.
            public bool IsUnderline;		// Whether it is underlined or not.
        }
        /// <summary>
        /// Backing fields for the six fonts. Save and Reload map them to the XML element names by
        /// array index, in the order Title, Legend, XLabels, XTitle, YLabels, YTitle.
        /// </summary>
        Font title;
        public Font Title
        {
            get { CheckObjectNotDisposed(); return title; }
            set { CheckObjectNotDisposed(); title = value; }
        }
        Font legend;
        public Font Legend
        {
            get { CheckObjectNotDisposed(); return legend; }
            set { CheckObjectNotDisposed(); legend = value; }
        }
        Font xLabels;
        public Font XLabels
        {
            get { CheckObjectNotDisposed(); return xLabels; }
            set { CheckObjectNotDisposed(); xLabels = value; }
        }
        Font xTitle;
        public Font XTitle
        {
            get { CheckObjectNotDisposed(); return xTitle; }
            set { CheckObjectNotDisposed(); xTitle = value; }
        }
        Font yLabels;
        public Font YLabels
        {
            get { CheckObjectNotDisposed(); return yLabels; }
            set { CheckObjectNotDisposed(); yLabels = value; }
        }
        Font yTitle;
        public Font YTitle
        {
            get { CheckObjectNotDisposed(); return yTitle; }
            set { CheckObjectNotDisposed(); yTitle = value; }
        }
        /// <summary>
        /// Save stores the value by name ("Cache" or "DB"), and Reload turns that name back into
        /// the value with Enum.Parse.
        /// </summary>
        public enum DataAccessType { Cache = 0, DB };
        DataAccessType accessType;
        public DataAccessType DataAccess
        {
            get { CheckObjectNotDisposed(); return accessType; }
            set { CheckObjectNotDisposed(); accessType = value; }
        }

        string reportFolder;
        public string ReportFolder
        {
            get { CheckObjectNotDisposed(); return reportFolder; }
            set { CheckObjectNotDisposed(); reportFolder = value; }
        }

        /// <summary>
        /// Static initializer, evaluated once when the class is first used, so all instances read
        /// and write the same path.
        /// </summary>
        static string graphicsSettingsFilepath  = ResourcesDepository.GetString("GraphicsSettingsFullPath");
        /// <summary>
        /// Shared instance handed out by Create and set back to null by FreeResources.
        /// </summary>
        static OfficeSettings singleton = null;
        /// <summary>
        /// Named mutex that guards the settings file across processes; a null value is the disposed
        /// marker tested by CheckObjectNotDisposed.
        /// </summary>
        Mutex mutex;
        /// <summary>
        /// Guards the singleton reference within this process, while the mutex guards the file.
        /// </summary>
        static object lockObject  = new object();

        public static OfficeSettings Create()
        {
            try
            {
                Monitor.Enter(lockObject);

                // The result of this Reload is ignored, so if the file can't be read the instance
                // keeps its previous values and is still returned.
                if (OfficeSettings.singleton != null)
                {
                    OfficeSettings.singleton.Reload();
                    return OfficeSettings.singleton;
                }

                OfficeSettings.singleton = new OfficeSettings();
                if (OfficeSettings.singleton.Reload()) return OfficeSettings.singleton; // If the load file was gound OK the  return it.

                // RecreateGraphicsSettings writes only when no file exists, so a present but
                // malformed file stays as it is, the second Reload fails as well and Create
                // returns null.
                OfficeSettings.singleton.RecreateGraphicsSettings();                    // Otherwise recreate it and attempt loading again.
                if (OfficeSettings.singleton.Reload()) return OfficeSettings.singleton;

                OfficeSettings.singleton = null;
                return OfficeSettings.singleton;
            }
            catch (Exception ex)
            {
                // Catches failures such as the mutex or the static path failing to initialize, and
                // returns null as on a failed load.
                Log.UpdateDevLog("Excetion in OfficeSettings::Create when loading file " + graphicsSettingsFilepath + ": " + ex.Message);
                return null;
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
        }


        /// <summary>
        /// Loads the existing file and overwrites only the text of elements already there; it never
        /// adds elements, so the file must already have the full layout. Returns false on any
        /// failure.
        /// </summary>
        public bool Save()
        {
            CheckObjectNotDisposed();
            Font[] fonts = new Font[] { this.title, this.legend, this.xLabels, this.xTitle, this.yLabels, this.yTitle };
            string[] where = new string[] { "Title", "Legend", "XLabels", "XTitle", "YLabels", "YTitle" };
            XmlDocument document = new XmlDocument();
            // Waits up to 5000 ms for the named mutex; on timeout nothing is written and false is
            // returned.
            if (mutex.WaitOne(5000, true))
            {
                try
                {
                    try
                    {
                        // An early return from here still goes through the outer finally, so the
                        // mutex is released.
                        document.Load(OfficeSettings.graphicsSettingsFilepath);
                    }
                    catch (Exception ex)
                    {
                        Log.UpdateDevLog("Exception in OfficeSettings::Save() trying to load " + OfficeSettings.graphicsSettingsFilepath + ": " + ex.Message);
                        return false;
                    }

                    try
                    {
                        for (int i = 0; i < 6; ++i)
                        {
                            // The XmlNode indexer returns null for a missing child, so a file
                            // lacking, say, Fonts/XTitle makes this assignment throw, which the
                            // catch below turns into false.
                            document["GraphicsParameters"]["Fonts"][where[i]]["Family"].InnerText = fonts[i].Family;
                            document["GraphicsParameters"]["Fonts"][where[i]]["Size"].InnerText = fonts[i].Size.ToString();
                            // bool.ToString writes "True" or "False", which Convert.ToBoolean in
                            // Reload reads back.
                            document["GraphicsParameters"]["Fonts"][where[i]]["IsBold"].InnerText = fonts[i].IsBold.ToString();
                            document["GraphicsParameters"]["Fonts"][where[i]]["IsItalic"].InnerText = fonts[i].IsItalic.ToString();
                            document["GraphicsParameters"]["Fonts"][where[i]]["IsUnderline"].InnerText = fonts[i].IsUnderline.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.UpdateDevLog("Exception in OfficeSettings::Save() trying to save font settings from " + OfficeSettings.graphicsSettingsFilepath + ": " + ex.Message);
                        return false;
                    }
                    try
                    {
                        document["GraphicsParameters"]["DataLocation"]["DataSource"].InnerText = this.accessType.ToString();
                        document["GraphicsParameters"]["DataLocation"]["Folder"].InnerText = this.reportFolder;
                    }
                    catch (Exception ex)
                    {
                        Log.UpdateDevLog("Exception in OfficeSettings::Save() trying to save data location settings from " + OfficeSettings.graphicsSettingsFilepath + ": " + ex.Message);
                        return false;
                    }
                    // Writes the whole edited document back over the same path; any I/O error is
                    // caught by the outer catch.
                    document.Save(OfficeSettings.graphicsSettingsFilepath);
                }
                catch (Exception ex)
                {
                    Log.UpdateDevLog("Exception in OfficeSettings::Save() trying to save the xml document " + OfficeSettings.graphicsSettingsFilepath + ": " + ex.Message);
                    return false;
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
            else
            {
                Log.UpdateDevLog("Unable to wait for mutex in OfficeSettings::Save()");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the graphics settings file into the fields; false when it is missing or malformed.
        /// </summary>
        public bool Reload()
        {
            CheckObjectNotDisposed();
            // The six fonts are parsed into this local array and copied into the fields only after
            // the whole read succeeds, so a failed read leaves them unchanged. accessType,
            // however, is set before Folder is read.
            Font[] fonts = new Font[6];
            string[] where = new string[] { "Title", "Legend", "XLabels", "XTitle", "YLabels", "YTitle" };
            XmlDocument document = new XmlDocument();
            if (!mutex.WaitOne(5000, true))
            {
                Log.UpdateDevLog("Unable to wait for mutex in OfficeSettings::Reload()");
                return false;
            }
            try
            {
                document.Load(OfficeSettings.graphicsSettingsFilepath);
                for (int i = 0; i < 6; ++i)
                {
                    XmlElement font = document["GraphicsParameters"]["Fonts"][where[i]];
                    // Convert.ToInt32 turns "12" into 12 and throws FormatException on text such
                    // as "big"; Convert.ToBoolean accepts "True" or "true". Any such exception
                    // ends up in the catch below.
                    fonts[i] = new Font(font["Family"].InnerText, Convert.ToInt32(font["Size"].InnerText), Convert.ToBoolean(font["IsBold"].InnerText),
                        Convert.ToBoolean(font["IsItalic"].InnerText), Convert.ToBoolean(font["IsUnderline"].InnerText));
                }
                // Enum.Parse is case-sensitive here, so "db" throws ArgumentException and Reload
                // returns false. A numeric string such as "1" is also accepted and gives DB.
                this.accessType = (DataAccessType)Enum.Parse(typeof(DataAccessType), document["GraphicsParameters"]["DataLocation"]["DataSource"].InnerText);
                this.reportFolder = document["GraphicsParameters"]["DataLocation"]["Folder"].InnerText;
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Exception in OfficeSettings::Reload() trying to load " + OfficeSettings.graphicsSettingsFilepath + ": " + ex.Message);
                return false;
            }
            finally
            {
                mutex.ReleaseMutex();
            }
            // The index order matches the where array, so fonts[2] comes from the XLabels element.
            this.title = fonts[0]; this.legend = fonts[1]; this.xLabels = fonts[2];
            this.xTitle = fonts[3]; this.yLabels = fonts[4]; this.yTitle = fonts[5];
            return true;
        }

        /// <summary>
        /// Used as the first step of every property accessor and of Save and Reload, so they all
        /// throw after FreeResources has set the mutex to null.
        /// </summary>
        void CheckObjectNotDisposed()
        {
            if (mutex == null)
                throw new ObjectDisposedException("OfficeSettings");
        }

        /// <summary>
        /// Recracte the people graphics settings containing the last options for repors faying what and how to display it.
        /// </summary>
        public void RecreateGraphicsSettings()
        {
            // Only whether the file exists is checked, not whether its contents are valid.
            if (File.Exists(graphicsSettingsFilepath) == true)
                return; // The file does exist so no need to recreate a composition.

            if (mutex.WaitOne(5000, true))
            {
                try
                {
                    // The embedded default XML is read before anything on disk is touched, so a
                    // missing resource ends in the catch with no folder or file created.
                    String graphicsSettings = LoadGraphicsSettingsXmlRelease();

                    FileInfo fileInfo = new FileInfo(graphicsSettingsFilepath);
                    String directoryName = fileInfo.DirectoryName;
                    // CreateDirectory also creates any missing parent folders along the path.
                    if (Directory.Exists(directoryName) == false)
                        Directory.CreateDirectory(directoryName);

                    // The path is read again from the same resource key that initialized
                    // graphicsSettingsFilepath.
                    File.WriteAllText(ResourcesDepository.GetString("GraphicsSettingsFullPath"), graphicsSettings);
                }
                catch (Exception ex)
                {
                    Log.UpdateDevLog("Exception generated when trying to recreate graphicsSettings xml file at " + graphicsSettingsFilepath + ": " + ex.Message + ". No file was created.");
                    // Returning from the catch still runs the finally, so the mutex is released.
                    return;
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
            else
            {
                Log.UpdateDevLog("Unable to wait for mutex in OfficeSettings::Save()");
            }
            return;
        }

        /// <summary>
        /// Private, so instances come only from Create. initiallyOwned is false, so the mutex is
        /// not held until a later WaitOne, whether this call creates it or opens one another
        /// process already made.
        /// </summary>
        OfficeSettings() { mutex = new Mutex(false, "OfficeSettings"); }

        /// <summary>
        /// The finalizer runs the same cleanup as Dispose, including a Save of the current values.
        /// </summary>
        ~OfficeSettings() { Dispose(false); }

        /// <summary>
        /// SuppressFinalize stops the finalizer from running FreeResources a second time after an
        /// explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not used; explicit disposal and finalization do the same work.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            FreeResources();
        }

        /// <summary>
        /// Saves first because Save needs the mutex, which is disposed right after. Clearing the
        /// singleton makes the next Create build a fresh instance. The lock is released also when
        /// Save throws, as it does (ObjectDisposedException) on a second Dispose.
        /// </summary>
        private void FreeResources()
        {
            Monitor.Enter(lockObject);													// Synchronized, there could be another thread invoking Create().
            try
            {
                Save();
                if (mutex != null)
                    mutex.Dispose();
                mutex = null;
                // The shared reference is cleared whether or not this object is the one stored
                // there.
                singleton = null;
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Reads the default settings text from the "XmlLibrary.Resources" resource set in the
        /// executing assembly. A missing resource set or entry throws, which
        /// RecreateGraphicsSettings catches and logs.
        /// </summary>
        private String LoadGraphicsSettingsXmlRelease()
        {
            String commonSettings = null;
            ResourceManager commonResourceManager = null;
            commonResourceManager = new ResourceManager("XmlLibrary.Resources", Assembly.GetExecutingAssembly());
            commonSettings = commonResourceManager.GetObject("graphicsSettings.xml.release").ToString();
            return commonSettings;
        }
    } // OfficeSettings class

} // End of namespace.
