/*
 * Main MDI window of the statistics program: it hosts the query, graph, location, about and wait
 * forms as children and tracks whether a data source is ready. On show it reads the saved office
 * settings. For cache access it checks the report folder for dat files and runs LoadCache, which
 * checks the cache on one worker thread, rebuilds it on a second if needed, and then gives the
 * resulting file list to DataAccessFactory. Choosing a location opens StatisticLocation with
 * updateValues and SaveDataLocation as callbacks. New queries are refused until
 * m_isDataSourceReady is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using PeopleCounterFunctions;
using SharedForms;


namespace StatisticsGraphics
{
    /// <summary>
    /// Summary description for Form1.
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// Progress window created fresh by each LoadCache and passed to the CacheWorker calls that
        /// run on the worker threads.
        /// </summary>
        private IWaitForm m_WaitForm;
        /// <summary>
        /// Gate read by IsDataSourceReady before a QueryForm opens. It is set for DB access or
        /// after a cache load that produced files, and cleared by updateValues.
        /// </summary>
        private bool m_isDataSourceReady;
        /// <summary>
        /// Written on worker threads by IsCacheUpToDate and CreateCache, and read on the UI thread
        /// only after those threads have ended; null means no usable cache.
        /// </summary>
        public ArrayList m_cacheFiles;
        /// <summary>
        /// Report folder; every CacheWorker here is built from it, and SaveGraphicsSettingsXML
        /// persists it.
        /// </summary>
        public string m_folder;
        private ToolStripMenuItem createNewqueryToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem usersManualToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem createNewGraphToolStripMenuItem;
        private ToolStripMenuItem chooseLocationToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem windowToolStripMenuItem;
        private ToolStripMenuItem tileHorizontalToolStripMenuItem;
        private ToolStripMenuItem cascadeToolStripMenuItem;
        private ToolStripMenuItem horizontallyToolStripMenuItem;
        private ToolStripMenuItem verticallyToolStripMenuItem;
        private ToolStripMenuItem minimizeAllWindowsToolStripMenuItem;
        private ToolStripMenuItem closeAllToolStripMenuItem;
        private IContainer components;

        public Form1()
        {
            // If any step below throws, completed stays false and the finally block disposes the
            // half-built form before the exception propagates.
            bool completed = false;
            try
            {
                this.InitializeComponent();
                // Must be set before any child assigns MdiParent = this, as RunChooseDataLocation
                // and the menu handlers do.
                base.IsMdiContainer = true;
                this.m_cacheFiles = null;
                this.m_folder = "";
                this.Width = 850;
                this.Height = 600;
                this.m_isDataSourceReady = false;
                completed = true;
            }
            finally
            {
                if (!completed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        private void ReleaseComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        /// <summary>
        /// With disposing true, designer components are released first, and base disposal still
        /// runs if that throws; the finalizer path only calls the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.ReleaseComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Designer layout: texts and sizes come from the resources through ApplyResources.
        /// MdiWindowListItem makes the Window menu list open children, and Shown and FormClosed
        /// hook startup and exit.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(Form1));
            this.menuStrip1 = new MenuStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.createNewqueryToolStripMenuItem = new ToolStripMenuItem();
            this.createNewGraphToolStripMenuItem = new ToolStripMenuItem();
            this.chooseLocationToolStripMenuItem = new ToolStripMenuItem();
            this.exitToolStripMenuItem = new ToolStripMenuItem();
            this.windowToolStripMenuItem = new ToolStripMenuItem();
            this.cascadeToolStripMenuItem = new ToolStripMenuItem();
            this.tileHorizontalToolStripMenuItem = new ToolStripMenuItem();
            this.horizontallyToolStripMenuItem = new ToolStripMenuItem();
            this.verticallyToolStripMenuItem = new ToolStripMenuItem();
            this.minimizeAllWindowsToolStripMenuItem = new ToolStripMenuItem();
            this.closeAllToolStripMenuItem = new ToolStripMenuItem();
            this.helpToolStripMenuItem = new ToolStripMenuItem();
            this.usersManualToolStripMenuItem = new ToolStripMenuItem();
            this.aboutToolStripMenuItem = new ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            base.SuspendLayout();
            this.menuStrip1.AccessibleDescription = null;
            this.menuStrip1.AccessibleName = null;
            componentResourceManager.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.BackgroundImage = null;
            this.menuStrip1.Font = null;
            this.menuStrip1.Items.AddRange(new ToolStripItem[]
            {
            this.fileToolStripMenuItem,
            this.windowToolStripMenuItem,
            this.helpToolStripMenuItem
            });
            this.menuStrip1.MdiWindowListItem = this.windowToolStripMenuItem;
            this.menuStrip1.Name = "menuStrip1";
            this.fileToolStripMenuItem.AccessibleDescription = null;
            this.fileToolStripMenuItem.AccessibleName = null;
            componentResourceManager.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            this.fileToolStripMenuItem.BackgroundImage = null;
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
            this.createNewqueryToolStripMenuItem,
            this.createNewGraphToolStripMenuItem,
            this.chooseLocationToolStripMenuItem,
            this.exitToolStripMenuItem
            });
            this.fileToolStripMenuItem.MergeIndex = 1;
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.createNewqueryToolStripMenuItem.AccessibleDescription = null;
            this.createNewqueryToolStripMenuItem.AccessibleName = null;
            componentResourceManager.ApplyResources(this.createNewqueryToolStripMenuItem, "createNewqueryToolStripMenuItem");
            this.createNewqueryToolStripMenuItem.BackgroundImage = null;
            this.createNewqueryToolStripMenuItem.Name = "createNewqueryToolStripMenuItem";
            this.createNewqueryToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.createNewqueryToolStripMenuItem.Click += new EventHandler(this.createNewqueryToolStripMenuItem_Click);
            this.createNewGraphToolStripMenuItem.AccessibleDescription = null;
            this.createNewGraphToolStripMenuItem.AccessibleName = null;
            componentResourceManager.ApplyResources(this.createNewGraphToolStripMenuItem, "createNewGraphToolStripMenuItem");
            this.createNewGraphToolStripMenuItem.BackgroundImage = null;
            this.createNewGraphToolStripMenuItem.Name = "createNewGraphToolStripMenuItem";
            this.createNewGraphToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.createNewGraphToolStripMenuItem.Click += new EventHandler(this.createNewGraphToolStripMenuItem_Click);
            componentResourceManager.ApplyResources(this.chooseLocationToolStripMenuItem, "chooseLocationToolStripMenuItem");
            this.chooseLocationToolStripMenuItem.Name = "chooseLocationToolStripMenuItem";
            this.chooseLocationToolStripMenuItem.Click += new EventHandler(this.chooseLocationToolStripMenuItem_Click);
            this.exitToolStripMenuItem.AccessibleDescription = null;
            this.exitToolStripMenuItem.AccessibleName = null;
            componentResourceManager.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            this.exitToolStripMenuItem.BackgroundImage = null;
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.exitToolStripMenuItem.Click += new EventHandler(this.exitToolStripMenuItem_Click);
            this.windowToolStripMenuItem.AccessibleDescription = null;
            this.windowToolStripMenuItem.AccessibleName = null;
            componentResourceManager.ApplyResources(this.windowToolStripMenuItem, "windowToolStripMenuItem");
            this.windowToolStripMenuItem.BackgroundImage = null;
            this.windowToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
            this.cascadeToolStripMenuItem,
            this.tileHorizontalToolStripMenuItem,
            this.minimizeAllWindowsToolStripMenuItem,
            this.closeAllToolStripMenuItem
            });
            this.windowToolStripMenuItem.Name = "windowToolStripMenuItem";
            this.windowToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.cascadeToolStripMenuItem.AccessibleDescription = null;
            this.cascadeToolStripMenuItem.AccessibleName = null;
            componentResourceManager.ApplyResources(this.cascadeToolStripMenuItem, "cascadeToolStripMenuItem");
            this.cascadeToolStripMenuItem.BackgroundImage = null;
            this.cascadeToolStripMenuItem.Name = "cascadeToolStripMenuItem";
            this.cascadeToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.cascadeToolStripMenuItem.Click += new EventHandler(this.cascadeToolStripMenuItem_Click);
            this.tileHorizontalToolStripMenuItem.AccessibleDescription = null;
            this.tileHorizontalToolStripMenuItem.AccessibleName = null;
            componentResourceManager.ApplyResources(this.tileHorizontalToolStripMenuItem, "tileHorizontalToolStripMenuItem");
            this.tileHorizontalToolStripMenuItem.BackgroundImage = null;
            this.tileHorizontalToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
            this.horizontallyToolStripMenuItem,
            this.verticallyToolStripMenuItem
            });
            this.tileHorizontalToolStripMenuItem.Name = "tileHorizontalToolStripMenuItem";
            this.tileHorizontalToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.horizontallyToolStripMenuItem.AccessibleDescription = null;
            this.horizontallyToolStripMenuItem.AccessibleName = null;
            componentResourceManager.ApplyResources(this.horizontallyToolStripMenuItem, "horizontallyToolStripMenuItem");
            this.horizontallyToolStripMenuItem.BackgroundImage = null;
            this.horizontallyToolStripMenuItem.Name = "horizontallyToolStripMenuItem";
            this.horizontallyToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.horizontallyToolStripMenuItem.Click += new EventHandler(this.horizontallyToolStripMenuItem_Click);
            this.verticallyToolStripMenuItem.AccessibleDescription = null;
            this.verticallyToolStripMenuItem.AccessibleName = null;
            componentResourceManager.ApplyResources(this.verticallyToolStripMenuItem, "verticallyToolStripMenuItem");
            this.verticallyToolStripMenuItem.BackgroundImage = null;
            this.verticallyToolStripMenuItem.Name = "verticallyToolStripMenuItem";
            this.verticallyToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.verticallyToolStripMenuItem.Click += new EventHandler(this.verticallyToolStripMenuItem_Click);
            this.minimizeAllWindowsToolStripMenuItem.AccessibleDescription = null;
            this.minimizeAllWindowsToolStripMenuItem.AccessibleName = null;
            componentResourceManager.ApplyResources(this.minimizeAllWindowsToolStripMenuItem, "minimizeAllWindowsToolStripMenuItem");
            this.minimizeAllWindowsToolStripMenuItem.BackgroundImage = null;
            this.minimizeAllWindowsToolStripMenuItem.Name = "minimizeAllWindowsToolStripMenuItem";
            this.minimizeAllWindowsToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.minimizeAllWindowsToolStripMenuItem.Click += new EventHandler(this.minimizeAllWindowsToolStripMenuItem_Click);
            this.closeAllToolStripMenuItem.AccessibleDescription = null;
            this.closeAllToolStripMenuItem.AccessibleName = null;
            componentResourceManager.ApplyResources(this.closeAllToolStripMenuItem, "closeAllToolStripMenuItem");
            this.closeAllToolStripMenuItem.BackgroundImage = null;
            this.closeAllToolStripMenuItem.Name = "closeAllToolStripMenuItem";
            this.closeAllToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.closeAllToolStripMenuItem.Click += new EventHandler(this.closeAllToolStripMenuItem_Click);
            this.helpToolStripMenuItem.AccessibleDescription = null;
            this.helpToolStripMenuItem.AccessibleName = null;
            componentResourceManager.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            this.helpToolStripMenuItem.BackgroundImage = null;
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
            this.usersManualToolStripMenuItem,
            this.aboutToolStripMenuItem
            });
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.usersManualToolStripMenuItem.AccessibleDescription = null;
            this.usersManualToolStripMenuItem.AccessibleName = null;
            componentResourceManager.ApplyResources(this.usersManualToolStripMenuItem, "usersManualToolStripMenuItem");
            this.usersManualToolStripMenuItem.BackgroundImage = null;
            this.usersManualToolStripMenuItem.Name = "usersManualToolStripMenuItem";
            this.usersManualToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.usersManualToolStripMenuItem.Click += new EventHandler(this.usersManualToolStripMenuItem_Click);
            this.aboutToolStripMenuItem.AccessibleDescription = null;
            this.aboutToolStripMenuItem.AccessibleName = null;
            componentResourceManager.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
            this.aboutToolStripMenuItem.BackgroundImage = null;
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.aboutToolStripMenuItem.Click += new EventHandler(this.aboutToolStripMenuItem_Click);
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            componentResourceManager.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = null;
            base.Controls.Add(this.menuStrip1);
            base.MainMenuStrip = this.menuStrip1;
            base.Name = "Form1";
            base.WindowState = FormWindowState.Maximized;
            base.Shown += new EventHandler(this.Form1_Shown);
            base.FormClosed += new FormClosedEventHandler(this.Form1_FormClosed);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Resets state for a newly chosen folder, then closes every QueryForm and Graph child
        /// while leaving other children open.
        /// </summary>
        private void updateValues(string _folder)
        {
            this.m_folder = _folder;
            this.m_isDataSourceReady = false;
            // Drops the data access layer's old file list so nothing keeps reading the previous
            // folder's cache.
            DataAccessFactory.SetCacheFiles(null);
            bool searching = true;
            // Each pass rescans from index 0 because Close changes MdiChildren. For example, with
            // [About, Graph, QueryForm], pass 1 closes Graph at i=1, pass 2 closes QueryForm at
            // i=1, and pass 3 reaches i=1 == Length and stops. Types are compared exactly, so
            // subclasses are not matched.
            while (searching)
            {
                int i = 0;
                while (i < base.MdiChildren.Length
                    && base.MdiChildren[i].GetType() != typeof(QueryForm)
                    && base.MdiChildren[i].GetType() != typeof(Graph))
                {
                    i++;
                }
                if (i < base.MdiChildren.Length)
                {
                    base.MdiChildren[i].Close();
                }
                if (i == base.MdiChildren.Length)
                {
                    searching = false;
                }
            }
        }

        private void chooseLocationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.RunChooseDataLocation();
        }

        /// <summary>
        /// Persists folder and access type; a failure is only logged, and callers carry on as if it
        /// saved.
        /// </summary>
        private void SaveGraphicsSettingsXML(OfficeSettings.DataAccessType sourceType)
        {
            OfficeSettings officeSettings;

            try
            {
                officeSettings = OfficeSettings.Create();
                officeSettings.ReportFolder = this.m_folder;
                officeSettings.DataAccess = sourceType;
                officeSettings.Save();
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in StatisticsGraphics,Form1,SaveGraphicsSettingsXML " + ex.Message);
            }
        }

        /// <summary>
        /// Shows an error and returns false when the folder holds no dat files, so callers can skip
        /// loading the cache.
        /// </summary>
        private bool CheckLocationSettings()
        {
            bool hasDatFiles;
            CacheWorker cacheWorker = null;
            cacheWorker = new CacheWorker(this.m_folder);
            if (!cacheWorker.AreDatFilesExist())
            {
                Log.UpdateDevLog("Cache error, AreDatFilesExist returned false");
                MessageBox.Show(MyResources.GetString("FolderEmptyAddition"), MyResources.GetString("FolderEmpty"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                hasDatFiles = false;
            }
            else
            {
                hasDatFiles = true;
            }
            return hasDatFiles;
        }

        /// <summary>
        /// For DB access the choice is saved and marked ready with no folder check. For cache
        /// access, a folder without dat files leaves the source not ready and reopens the location
        /// form so the user chooses again. Otherwise the choice is saved and LoadCache decides
        /// readiness.
        /// </summary>
        private void SaveDataLocation(OfficeSettings.DataAccessType sourceType)
        {
            if (sourceType == OfficeSettings.DataAccessType.DB)
            {
                this.SaveGraphicsSettingsXML(sourceType);
                this.m_isDataSourceReady = true;
                return;
            }
            if (!this.CheckLocationSettings())
            {
                this.m_isDataSourceReady = false;
                this.RunChooseDataLocation();
                return;
            }
            this.SaveGraphicsSettingsXML(sourceType);
            this.LoadCache();
        }

        /// <summary>
        /// The location form is non-modal, so this returns at once; later work happens only through
        /// the two delegates it receives.
        /// </summary>
        private void RunChooseDataLocation()
        {
            StatisticLocation statisticLocation = null;
            statisticLocation = new StatisticLocation(this.m_folder, new UpdateValues(this.updateValues), new SaveDataLocationDelegate(this.SaveDataLocation));
            statisticLocation.MdiParent = this;
            statisticLocation.Show();
        }

        private void createNewGraphToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DefaultParameters defaultParameters = null;
            defaultParameters = new DefaultParameters();
            defaultParameters.MdiParent = this;
            defaultParameters.Show();
        }

        private void cascadeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.LayoutMdi(MdiLayout.Cascade);
        }

        private void horizontallyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.LayoutMdi(MdiLayout.TileHorizontal);
        }

        private void verticallyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.LayoutMdi(MdiLayout.TileVertical);
        }

        /// <summary>
        /// Always closes index 0 because each Close shifts the array. The count taken beforehand
        /// caps the passes, and the Length check avoids indexing an empty array.
        /// </summary>
        private void closeAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int childCount = base.MdiChildren.Length;
            for (int i = 0; i < childCount; i++)
            {
                if (base.MdiChildren.Length != 0)
                {
                    base.MdiChildren[0].Close();
                }
            }
        }

        /// <summary>
        /// The count is read once; minimizing does not remove children, so indexes stay valid.
        /// </summary>
        private void minimizeAllWindowsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int childCount = base.MdiChildren.Length;
            for (int i = 0; i < childCount; i++)
            {
                base.MdiChildren[i].WindowState = FormWindowState.Minimized;
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        /// <summary>
        /// Second worker thread of LoadCache; state is the list filled by the up-to-date check. On
        /// success m_cacheFiles receives the rebuilt files. On failure the listed entries are
        /// cleared and m_cacheFiles becomes null, which ValidateCacheFiles turns into "not ready".
        /// </summary>
        private void CreateCache(object state)
        {
            CacheWorker cacheWorker = null;

            try
            {
                var newReportItemList = (List<CacheWorker.NewReportItem>)state;
                cacheWorker = new CacheWorker(this.m_folder);
                bool cacheRecreated = cacheWorker.RecreateCache(ref newReportItemList, this.m_WaitForm);

                if (cacheRecreated)
                {
                    this.m_cacheFiles = cacheWorker.GetDatCacheFilesArray();
                }
                else
                {
                    cacheWorker.ClearCache(ref newReportItemList);
                    this.m_cacheFiles = null;
                }
            }
            catch (Exception ex)
            {
                // This message box is raised from the worker thread, not the UI thread.
                MessageBox.Show(PeopleCounterFunctions.ResourcesDepository.GetString("CacheError"), PeopleCounterFunctions.ResourcesDepository.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Log.UpdateDevLog("Error in StatisticsGrapghics,Form1,CreateCache " + ex.Message);
                this.m_cacheFiles = null;
            }
        }

        /// <summary>
        /// Pushes the current list to DataAccessFactory even when it is null; readiness follows
        /// whether a list exists.
        /// </summary>
        private void ValidateCacheFiles()
        {
            DataAccessFactory.SetCacheFiles(this.m_cacheFiles);
            if (this.m_cacheFiles == null)
            {
                this.m_isDataSourceReady = false;
                return;
            }
            this.m_isDataSourceReady = true;
        }

        /// <summary>
        /// Blocks its caller until the cache is checked and, if needed, rebuilt. The wait form
        /// stays responsive because each wait loop pumps messages with DoEvents every 10 ms rather
        /// than joining the thread.
        /// </summary>
        private void LoadCache()
        {
            Thread recreateThread;
            object[] checkState;
            Thread checkThread;
            // Boxed false is the default result, read back from checkState[1] if the check never
            // overwrites it.
            object isUpToDate = false;
            List<CacheWorker.NewReportItem> newReportItemList = new List<CacheWorker.NewReportItem>();
            this.m_WaitForm = new PleaseWait();
            this.m_WaitForm.SetMdiParent(this);
            this.m_WaitForm.SetLabelText(MyResources.GetString("CheckingNewFiles"));
            this.m_WaitForm.SetCancelButtonVisible(false);
            this.m_WaitForm.ShowWaitForm();
            checkThread = new Thread(new ParameterizedThreadStart(this.IsCacheUpToDate));
            // The worker writes its result into this shared array, which is why LoadCache reads
            // checkState[1] rather than the isUpToDate local after the thread ends.
            checkState = new object[] { newReportItemList, isUpToDate };
            PeopleCounterFunctions.CultureManager.SetCurrentThreadCulture(checkThread);
            checkThread.Start(checkState);
           
            while (checkThread.IsAlive)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // An out-of-date cache is rebuilt from the list the check filled in; the cancel button
            // is shown only during this rebuild.
            if (!(bool)checkState[1])
            {
                m_WaitForm.SetLabelText(MyResources.GetString("RecreateCacheText"));
                m_WaitForm.SetCancelButtonVisible(true);
                recreateThread = new Thread(CreateCache);
                PeopleCounterFunctions.CultureManager.SetCurrentThreadCulture(recreateThread);
                recreateThread.Start(newReportItemList);
                while (recreateThread.IsAlive)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }
            // Runs after both threads have ended, so m_cacheFiles holds its final value when
            // ValidateCacheFiles reads it.
            this.m_WaitForm.CloseWaitForm();
            this.ValidateCacheFiles();
        }

        /// <summary>
        /// Thread body of LoadCache: state is { the list of reports to recache, the result }. An up
        /// to date cache gives its files; otherwise the list says what to rebuild.
        /// </summary>
        private void IsCacheUpToDate(object state)
        {
            object[] checkState = (object[])state;
            List<CacheWorker.NewReportItem> newReportItemList = (List<CacheWorker.NewReportItem>)checkState[0];
            CacheWorker cacheWorker = new CacheWorker(this.m_folder);
            bool isUpToDate = cacheWorker.IsCacheUpToDate(ref newReportItemList, this.m_WaitForm);
            if (isUpToDate)
            {
                this.m_cacheFiles = cacheWorker.GetDatCacheFilesArray();
            }
            // When the cache is out of date m_cacheFiles is left as it was; CreateCache assigns it
            // next.
            checkState[1] = isUpToDate;
        }

        /// <summary>
        /// Shows an error when no source is ready; callers stop on false.
        /// </summary>
        private bool IsDataSourceReady()
        {
            bool isReady;
            if (!this.m_isDataSourceReady)
            {
                MessageBox.Show(ResourcesDepository.GetString("ChooseValidDataSource"), ResourcesDepository.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                isReady = false;
            }
            else
            {
                isReady = true;
            }
            return isReady;
        }

        private void createNewqueryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            QueryForm queryForm = null;
            if (!this.IsDataSourceReady())
            {
                return;
            }
            queryForm = new QueryForm();
            queryForm.MdiParent = this;
            queryForm.Show();
        }

        /// <summary>
        /// Sets Enabled on each direct child control and appends the "Disconnected" text to the
        /// title when disabling.
        /// </summary>
        private void EnableAllControls(bool enabled)
        {
            for (int i = 0; i < this.Controls.Count; i++)
            {
                this.Controls[i].Enabled = enabled;
            }
            if (!enabled)
            {
                base.Text = MyResources.GetString("StatisticsGraphicsTitle") + " (" + MyResources.GetString("Disconnected") + ")";
                return;
            }
            base.Text = MyResources.GetString("StatisticsGraphicsTitle");
        }

        /// <summary>
        /// Killing the current process ends any worker threads and other windows at once, with no
        /// normal shutdown.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            Process.GetCurrentProcess().Kill();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            About about = null;
            about = new About();
            about.MdiParent = this;
            about.Show();
        }

        /// <summary>
        /// Restores the saved source at startup: for Cache the folder is checked and loaded, DB is
        /// marked ready, and any other type leaves the source not ready. Errors are logged and
        /// shown, then the form closes, which through Form1_FormClosed ends the process.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            OfficeSettings officeSettings = null;

            try
            {
                officeSettings = OfficeSettings.Create();
                this.m_folder = officeSettings.ReportFolder;
                if (officeSettings.DataAccess == OfficeSettings.DataAccessType.Cache)
                {
                    if (!this.CheckLocationSettings())
                    {
                        this.m_isDataSourceReady = false;
                    }
                    else
                    {
                        this.LoadCache();
                    }
                }
                else if (officeSettings.DataAccess == OfficeSettings.DataAccessType.DB)
                {
                    this.m_isDataSourceReady = true;
                }
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog("Error in StatisticsGraphics,Form1_Load " + ex.Message);
                MessageBox.Show(MyResources.GetString("LoadSettingsError"), PeopleCounterFunctions.ResourcesDepository.GetString("Error"), MessageBoxButtons.OK);
                Close();
            }
        }

        /// <summary>
        /// Tries both manual paths, so both may open. Start failures are ignored, and the message
        /// appears only if neither path started a process.
        /// </summary>
        private void usersManualToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool isManualOpened = false;
            if (File.Exists(MyResources.GetString("PDFOfficePath")))
            {
                try
                {
                    if (Process.Start(MyResources.GetString("PDFOfficePath")) != null)
                    {
                        isManualOpened = true;
                    }
                }
                catch (Exception)
                {
                }
            }
            if (File.Exists(MyResources.GetString("PDFPath")))
            {
                try
                {
                    if (Process.Start(MyResources.GetString("PDFPath")) != null)
                    {
                        isManualOpened = true;
                    }
                }
                catch (Exception)
                {
                }
            }
            if (!isManualOpened)
            {
                MessageBox.Show(ResourcesDepository.GetString("NoPDFMessage"), ResourcesDepository.GetString("NoPDFTitle"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
    }
}
