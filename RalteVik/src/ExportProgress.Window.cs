/*
 * Runs one export on a background thread and shows its counts in a status grid, a progress bar and
 * labels. RunExport creates the reader, hooks its events and blocks in ReadFile while the reader
 * raises folders and items; folder events fill m_poolFolders so that ExportJournal and
 * ExportDistList can find each item's Folder by id and write it through the PST writer or the
 * mailbox writer picked by the static Writer. Success and failure counters per item type feed the
 * grid columns chosen by ApplicationSettingInfo.ReportTypeInfo, and a parallel DEMO_ set feeds the
 * demo limit. Control changes made from the reader thread go through RunOnUi, pause and cancel
 * come from the UI buttons, and ExportFinished runs once ReadFile returns or throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Logger;
using TORTEZA.Reader;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using TORTEZA.Writer.MailboxWriter;
using CreateParams = TORTEZA.Writer.CreateParams;

namespace RalteVik
{
    public partial class ExportProgress : Form
    {
        /// <summary>
        /// Items the demo version exports, successes and failures together.
        /// </summary>
        private const int DEMO_ITEM_LIMIT = 25;

        /// <summary>
        /// Static, so shared by every ExportProgress; DestinationForm sets it before construction,
        /// and each item export picks the PST or mailbox path from it.
        /// </summary>
        public static Models.Writers Writer;
        /// <summary>
        /// Static source kind: OLM turns on the per-folder demo cap and the folder path
        /// normalization before a mailbox write, and DualTierInfo shows its name in the grid.
        /// </summary>
        public static Models.Readers Reader;
        /// <summary>
        /// Name of the PST file.
        /// </summary>
        public static string DestinationFileName;
        /// <summary>
        /// Folder of the PST file; null for a mailbox.
        /// </summary>
        public string DestinationFolderPath;
        /// <summary>
        /// Folder for the writers' temporary storage, copied from Program.TempPath.
        /// </summary>
        public string TempPath;
        /// <summary>
        /// The source file.
        /// </summary>
        public string CurrentFile;

        /// <summary>
        /// Kept so item exports can ask it whether a network is up before a mailbox write.
        /// </summary>
        private DestinationForm m_objDestinationForm;
        /// <summary>
        /// In a window built by DestinationForm only one of the two writers is set: m_IWriterObj
        /// for a PST, m_MailBoxWriterObj for a mailbox.
        /// </summary>
        private IWriter m_IWriterObj;
        private IMailboxWriter m_MailBoxWriterObj;
        private IReader m_IReaderObj;
        private ExceptionLogger m_LogObj;
        /// <summary>
        /// Taken while the folder event writes into m_poolFolders.
        /// </summary>
        private readonly object lock_object = new object();
        /// <summary>
        /// Starts signalled, meaning not paused; PlayPauseExport resets and sets it, and
        /// Progress_Cancel sets it so nothing stays blocked on it after a cancel.
        /// </summary>
        private ManualResetEvent pauseevent = new ManualResetEvent(true);
        /// <summary>
        /// The folders the reader found, by folder id.
        /// </summary>
        private Dictionary<string, Folder> m_poolFolders = new Dictionary<string, Folder>();
        /// <summary>
        /// Copied from the panel's pickers once, so changing the pickers later does not affect this
        /// export.
        /// </summary>
        private DateTime m_FromDate;
        private DateTime m_ToDate;
        private bool isSingleTon;
        private string m_MailboxName;
        /// <summary>
        /// Name of the folder the OLM demo cap is counting in; a different name restarts
        /// m_DemoCounter.
        /// </summary>
        private string m_strTempFolderId;
        /// <summary>
        /// Successes in the current folder under the OLM demo cap; at 10 further items of that
        /// folder are skipped.
        /// </summary>
        private int m_DemoCounter;
        /// <summary>
        /// Index of the single grid row for the source file; every column update targets it.
        /// </summary>
        private int m_UniqueId;
        private bool m_blnPaused;
        /// <summary>
        /// Set by ExportFinished; it turns the Cancel button into a Close button.
        /// </summary>
        private bool m_blnFinished;
        /// <summary>
        /// Makes the demo message appear once, though StopExportIfDemo keeps returning true after
        /// the limit.
        /// </summary>
        private bool m_blnDemoLimitShown;

        /// <summary>
        /// The s and f prefixes count successes and failures for mails, calendar items, contacts,
        /// tasks, journal items and notes; distribution lists are counted as contacts.
        /// </summary>
        private int sm_counter, fm_counter, scal_counter, fcal_counter, scontc_counter, fcontc_counter;
        private int stsk_counter, ftsk_counter, sjournl_counter, fjournl_counter, snotes_counter, fnotes_counter;
        /// <summary>
        /// The same counts kept apart for the demo limit; StopExportIfDemo sums all twelve,
        /// failures included.
        /// </summary>
        private int DEMO_sm_counter, DEMO_fm_counter, DEMO_scal_counter, DEMO_fcal_counter, DEMO_scontc_counter, DEMO_fcontc_counter;
        private int DEMO_stsk_counter, DEMO_ftsk_counter, DEMO_sjournl_counter, DEMO_fjournl_counter, DEMO_snotes_counter, DEMO_fnotes_counter;

        /// <summary>
        /// Exports CurrentFile (Reader kind) into p_objWriter (PST) or p_objMailboxWriter (mailbox, logged on).
        /// </summary>
        public ExportProgress(DestinationForm p_objDestinationForm, IWriter p_objWriter, IMailboxWriter p_objMailboxWriter)
        {
            // Must come first: InitStatusGrid adds columns to dgvStatus, which InitializeComponent
            // creates.
            InitializeComponent();
            m_objDestinationForm = p_objDestinationForm;
            m_IWriterObj = p_objWriter;
            m_MailBoxWriterObj = p_objMailboxWriter;
            m_LogObj = Program.LogObj;
            TempPath = Program.TempPath;
            CurrentFile = p_objDestinationForm.CurrentFile;
            m_MailboxName = CurrentFile;
            m_FromDate = p_objDestinationForm.objDestinationForm_Office365WSWriter.DTP_FromDate.Value;
            m_ToDate = p_objDestinationForm.objDestinationForm_Office365WSWriter.DTP_ToDate.Value;
            InitStatusGrid();
        }

        /// <summary>
        /// Columns of the status grid for each report type, and one row for the source file.
        /// </summary>
        private void InitStatusGrid()
        {
            string[] columns;
            // Complete gives Failed, File and one column per item type; DualTierInfo gives File,
            // Reader, Exported, Failed; SingleTier and any other value give File, Exported,
            // Failed. The item exports write to fixed column indexes, so this order must match
            // them.
            if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                columns = new string[] { "Failed", "File", "Mails", "Contacts", "Calendar", "Tasks", "Journal", "Notes" };
            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                columns = new string[] { "File", "Reader", "Exported", "Failed" };
            else
                columns = new string[] { "File", "Exported", "Failed" };
            foreach (string column in columns)
                dgvStatus.Columns.Add(column, column);
            // Rows.Add returns the new row's index, which is kept for every later update.
            m_UniqueId = dgvStatus.Rows.Add();
            // Complete puts Failed at index 0, so the file name goes to index 1; the other layouts
            // start with File.
            dgvStatus.Rows[m_UniqueId].Cells[columns[0] == "File" ? 0 : 1].Value = Path.GetFileName(CurrentFile);
            if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                dgvStatus.Rows[m_UniqueId].Cells[1].Value = Reader.ToString();
        }

        private void ExportProgress_Load(object sender, EventArgs e)
        {
            // Reading runs off the UI thread so the window stays responsive; IsBackground lets the
            // process exit without waiting for it.
            Thread objThread = new Thread(RunExport);
            objThread.IsBackground = true;
            objThread.Start();
        }

        /// <summary>
        /// Reads the source and exports each item as the reader raises it; returns when the reader is done.
        /// </summary>
        internal void RunExport()
        {
            try
            {
                // The handlers are hooked before ReadFile because ReadFile raises the folders and
                // items while it runs.
                m_IReaderObj = new Stubs.SourceReader();
                m_IReaderObj.eGetFolder += p_IReaderObj_eGetFolder;
                m_IReaderObj.eGetMail += p_IReaderObj_eGetMail;
                m_IReaderObj.eventCalendarFound += p_IReaderObj_eventCalendarFound;
                m_IReaderObj.eventContactFound += p_IReaderObj_eventContactFound;
                m_IReaderObj.eventTaskFound += p_IReaderObj_eventTaskFound;
                m_IReaderObj.eventNoteFound += p_IReaderObj_eventNoteFound;
                m_IReaderObj.eventJournalFound += p_IReaderObj_eventJournalFound;
                m_IReaderObj.eventDistListFound += p_IReaderObj_eventDistListFound;
                m_IReaderObj.ReadFile(CurrentFile);
            }
            catch (Exception ex)
            {
                // A reader failure is logged, and the finish step below still runs so the window
                // shows a final status.
                m_LogObj.LogError("Export_Progress", "RunExport", ex);
            }
            try
            {
                // ExportFinished changes controls, so it must run on the UI thread.
                RunOnUi(ExportFinished);
            }
            catch (Exception ex)
            {
                m_LogObj.LogError("Export_Progress", "RunExport", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void p_IReaderObj_eGetFolder(Folder p_objFolder)
        {
            lock (lock_object)
            {
                // A folder id seen twice keeps the later Folder.
                m_poolFolders[p_objFolder.m_strFolderID] = p_objFolder;
            }
        }

        private void RunOnUi(MethodInvoker p_objAction)
        {
            // Invoke is synchronous, so the reader thread waits until the UI thread has run the
            // action and grid updates appear in item order; on the UI thread the action runs
            // directly.
            if (InvokeRequired)
                Invoke(p_objAction);
            else
                p_objAction();
        }

        private void ExportFinished()
        {
            m_blnFinished = true;
            // For example, 40 mails and 3 notes exported with 2 failed tasks shows "43 exported, 2
            // failed."
            int exported = sm_counter + scal_counter + scontc_counter + stsk_counter + sjournl_counter + snotes_counter;
            int failed = fm_counter + fcal_counter + fcontc_counter + ftsk_counter + fjournl_counter + fnotes_counter;
            lblStatus.Text = "Export finished: " + exported + " exported, " + failed + " failed.";
            btnPauseResume.Enabled = false;
            // From here btnCancel_Click closes the window instead of cancelling.
            btnCancel.Text = "Close";
        }

        /// <summary>
        /// Shows p_intCount in column p_intColumn of row p_intRowId; a failed item's path is logged.
        /// </summary>
        private void UpdateColumnStatus(int p_intCount, int p_intRowId, int p_intColumn, string p_strFailedItemPath)
        {
            // Only failures pass a path; it goes to the error log, while the grid gets only the
            // number.
            if (p_strFailedItemPath != null)
                m_LogObj.LogError("Export_Progress", "Failed item", p_strFailedItemPath);
            // The count is passed by value, so a later counter change does not alter what this
            // call shows.
            RunOnUi(delegate { dgvStatus.Rows[p_intRowId].Cells[p_intColumn].Value = p_intCount; });
        }

        /// <summary>
        /// Adds the item to the PST writer; false when the writer refuses it or throws.
        /// </summary>
        private bool AddPstItem(Folder p_objFolder, CreateParams p_objCreateParams)
        {
            try
            {
                return m_IWriterObj.AddItem(p_objFolder, p_objCreateParams);
            }
            catch (Exception ex)
            {
                // An exception from the PST writer turns into a failed item instead of ending the
                // export.
                m_LogObj.LogError("Export_Progress", "AddPstItem", ex);
                return false;
            }
        }

        /// <summary>
        /// Share of the source's items that p_intExportedItems are, in percent.
        /// </summary>
        private float CalculatePercentage_Filewise(int p_intExportedItems)
        {
            // No reader yet, or an item count of 0 or less, gives 0 instead of an infinite or NaN
            // percentage.
            if (m_IReaderObj == null || m_IReaderObj.ItemCount <= 0)
                return 0;
            // For example, 30 of 120 items gives 25; float math keeps fractions, so 1 of 3 gives
            // 33.33.
            return p_intExportedItems * 100f / m_IReaderObj.ItemCount;
        }

        private void UpdateProgressbar(float p_fltPercentage)
        {
            // The cast drops the fraction (33.33 becomes 33), and the cap keeps the value within
            // the ProgressBar's default 0–100 range, where a larger value throws.
            RunOnUi(delegate { progressBar.Value = Math.Min(100, (int)p_fltPercentage); });
        }

        /// <summary>
        /// Pauses the export after the current item, or resumes it.
        /// </summary>
        private void PlayPauseExport()
        {
            // Each click flips between paused and running; while pauseevent is reset, a WaitOne on
            // it blocks until the next Set.
            m_blnPaused = !m_blnPaused;
            if (m_blnPaused)
                pauseevent.Reset();
            else
                pauseevent.Set();
            btnPauseResume.Text = m_blnPaused ? "Resume" : "Pause";
            lblStatus.Text = m_blnPaused ? "Paused" : "Exporting...";
        }

        /// <summary>
        /// Stops the reader before its next item.
        /// </summary>
        private void Progress_Cancel()
        {
            // The reader may not exist yet if cancel comes before RunExport has created it.
            if (m_IReaderObj != null)
                m_IReaderObj.StopReading();
            // Setting the event releases a paused export so that it can see the stop.
            pauseevent.Set();
            btnPauseResume.Enabled = false;
            lblStatus.Text = "Cancelling...";
        }

        /// <summary>
        /// True once the demo limit is reached: the reader is stopped and the user told, once.
        /// </summary>
        private bool StopExportIfDemo()
        {
            // The full version never stops here.
            if (!Models.Common.IsDemoVersion)
                return false;
            // Failures count too: 20 exported mails and 5 failed contacts make 25, which meets the
            // limit.
            int total = DEMO_sm_counter + DEMO_fm_counter + DEMO_scal_counter + DEMO_fcal_counter + DEMO_scontc_counter + DEMO_fcontc_counter
                + DEMO_stsk_counter + DEMO_ftsk_counter + DEMO_sjournl_counter + DEMO_fjournl_counter + DEMO_snotes_counter + DEMO_fnotes_counter;
            if (total < DEMO_ITEM_LIMIT)
                return false;
            // At or past the limit the reader is asked to stop on every call, while the message is
            // shown only on the first.
            if (m_IReaderObj != null)
                m_IReaderObj.StopReading();
            if (!m_blnDemoLimitShown)
            {
                m_blnDemoLimitShown = true;
                RunOnUi(delegate { lblDemo.Text = "The demo version exports " + DEMO_ITEM_LIMIT + " items. The export stops here."; });
            }
            return true;
        }

        private void btnPauseResume_Click(object sender, EventArgs e)
        {
            PlayPauseExport();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // After ExportFinished the button reads Close; before that it cancels and the window
            // stays open.
            if (m_blnFinished)
                Close();
            else
                Progress_Cancel();
        }

        private void ExportProgress_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing the window by any means also asks the reader to stop.
            Progress_Cancel();
        }

        /// <summary>
        /// Exports one journal item. It looks up the item's Folder in m_poolFolders by folder id,
        /// fills the writer parameters, writes through the PST or mailbox writer, then counts a
        /// success or failure and updates the grid column for the report type. A missing folder
        /// counts as a failure without a write, and an exception is logged with the item left
        /// uncounted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportJournal(JournalItem journalObject)
        {
            CreateParams writerParams = null;
            Folder folderObj = null;
            var successStatus = false;
            MethodInvoker cancelInvoker = null;
            int updateMessageCount = 0;
            float updateProgressBarPercentage = 0;
            try
            {
                writerParams = new CreateParams();
                writerParams.objGenericMsgItem = journalObject;
                // Only the two known writer kinds fill paths and look up the folder; with any
                // other Writer, folderObj stays null and the item counts as failed.
                if (Writer == Models.Writers.PST || Writer == Models.Writers.Office365EWSWriter)
                {
                    writerParams.DestinationFileNameWithoutExtension = Path.GetFileNameWithoutExtension(DestinationFileName);
                    writerParams.ShortFolderPath = DestinationFolderPath;
                    writerParams.TempStorageFolderPath = TempPath;
                    if (m_poolFolders != null)
                    {
                        // Each link of the id chain is checked, so an item without a folder id
                        // keeps folderObj null.
                        if (journalObject.Journal_ID != null && journalObject.Journal_ID.m_objFolderID != null && !String.IsNullOrEmpty(journalObject.Journal_ID.m_objFolderID.m_strFolderID))
                        {
                            m_poolFolders.TryGetValue(journalObject.Journal_ID.m_objFolderID.m_strFolderID, out folderObj);
                        }
                        try
                        {
                            // Any exception from this call is logged and does not stop the item.
                            m_MailBoxWriterObj.AddFolder(folderObj);
                        }
                        catch (Exception ex)
                        {
                            m_LogObj.LogError("Export_Progress", "ExportJournal", ex);
                        }

                        // The PST target is destination folder, PST file name, then source folder
                        // path: "D:\Out\", "backup.pst" and "\Inbox\Work" give
                        // "D:\Out\backup.pst\Inbox\Work". It is left unset when there is no
                        // destination folder, as for a mailbox.
                        if (DestinationFolderPath != null && folderObj != null)
                            writerParams.DestinationFolderPath = (DestinationFolderPath.TrimEnd('\\') + "\\" + DestinationFileName + "\\" + folderObj.m_folderPath.TrimStart('\\'));

                        if (Reader == Models.Readers.OLM)
                        {
                            // OLM demo cap of 10 successes per source folder, tracked by folder
                            // name. When the name changes the count restarts, and at 10 the method
                            // returns at once, so the item is neither written nor counted and the
                            // bar is not moved. For example, after 10 Inbox items the 11th is
                            // skipped, and the first item from Sent starts again at 0.
                            if (Models.Common.IsDemoVersion)
                            {
                                if (m_strTempFolderId == null)
                                {
                                    m_strTempFolderId = folderObj.m_strFolderName;
                                }

                                if (m_strTempFolderId != folderObj.m_strFolderName)
                                {
                                    m_strTempFolderId = folderObj.m_strFolderName;
                                    m_DemoCounter = 0;
                                }
                                if (m_DemoCounter >= 10)
                                    return;

                            }

                        }

                        // When the reader gave no path, one is built for the failure log: source
                        // "C:\Data\box.olm", folder "\Inbox\Work\" and subject "Call" give
                        // "C:\Data\Inbox\Work\Call". Without a source file, the path starts at the
                        // folder part.
                        if (String.IsNullOrEmpty(journalObject.AbsoluteFilePath))
                        {
                            if (!String.IsNullOrEmpty(CurrentFile))
                            {
                                string directoryName = Path.GetDirectoryName(CurrentFile);
                                journalObject.AbsoluteFilePath = directoryName.TrimEnd('\\') + '\\';
                            }

                            journalObject.AbsoluteFilePath = journalObject.AbsoluteFilePath + journalObject.FolderPath.TrimStart('\\').TrimEnd('\\') + "\\" + journalObject.Subject;
                        }
                    }
                }
                // Checked before writing, so no item is written once the demo limit is met, and
                // such an item is neither counted nor logged.
                if (!StopExportIfDemo())
                {
                    if (folderObj != null)
                    {
                        if (Writer == Models.Writers.PST)
                        {
                            successStatus = AddPstItem(folderObj, writerParams);
                        }
                        else if (Writer == Models.Writers.Office365EWSWriter)
                        {
                            // A mailbox write needs a network; without one the export is cancelled
                            // and this item counts as failed.
                            if (m_objDestinationForm.InternetConnectionCheck())
                            {
                                if (Reader == Models.Readers.OLM)
                                {
                                    // OLM folder paths get one leading backslash and no trailing
                                    // one: "Inbox\Work\" becomes "\Inbox\Work". This changes the
                                    // pooled Folder, so later items of that folder already see the
                                    // normalized path, and repeating the step changes nothing.
                                    folderObj.m_folderPath = folderObj.m_folderPath.TrimStart('\\');
                                    folderObj.m_folderPath = "\\" + folderObj.m_folderPath;
                                    folderObj.m_folderPath = folderObj.m_folderPath.TrimEnd('\\');
                                }
                                if (m_MailBoxWriterObj.AddItem(folderObj, writerParams))
                                    successStatus = true;
                            }
                            else
                            {
                                if (InvokeRequired)
                                {
                                    // Progress_Cancel changes controls, so from the reader thread
                                    // it is run through Invoke.
                                    cancelInvoker = () =>
                                    {
                                        Progress_Cancel();
                                    };
                                    Invoke(cancelInvoker);
                                }
                            }
                        }

                        if (successStatus)
                        {
                            // A success raises the real count, the demo count and m_DemoCounter
                            // for the OLM per-folder cap.
                            sjournl_counter = sjournl_counter + 1;
                            DEMO_sjournl_counter = DEMO_sjournl_counter + 1;
                            m_DemoCounter++;
                            // SingleTier shows the total of all successes in column 1 (Exported),
                            // DualTierInfo shows this type's count in column 2 (Exported), and
                            // Complete shows it in column 6 (Journal).
                            if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                            {
                                updateMessageCount = sm_counter + scal_counter + scontc_counter + stsk_counter + sjournl_counter + snotes_counter;
                                UpdateColumnStatus(updateMessageCount, m_UniqueId, 1, null);
                            }
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                            {
                                UpdateColumnStatus(sjournl_counter, m_UniqueId, 2, null);
                            }
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                            {
                                UpdateColumnStatus(sjournl_counter, m_UniqueId, 6, null);
                            }
                        }
                        else
                        {
                            fjournl_counter = fjournl_counter + 1;
                            DEMO_fjournl_counter = DEMO_fjournl_counter + 1;
                            // SingleTier shows all failures in column 2, DualTierInfo this type's
                            // failures in column 3, and Complete in column 0 (Failed); the item's
                            // path goes to the error log.
                            if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                            {
                                updateMessageCount = fm_counter + fcal_counter + fcontc_counter + ftsk_counter + fjournl_counter + fnotes_counter;
                                UpdateColumnStatus(updateMessageCount, m_UniqueId, 2, journalObject.AbsoluteFilePath);
                            }
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                                UpdateColumnStatus(fjournl_counter, m_UniqueId, 3, journalObject.AbsoluteFilePath);
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                                UpdateColumnStatus(fjournl_counter, m_UniqueId, 0, journalObject.AbsoluteFilePath);
                        }
                    }
                    else
                    {
                        // No folder was found: counted and shown as failed, the same as a refused
                        // write.
                        fjournl_counter = fjournl_counter + 1;
                        DEMO_fjournl_counter = DEMO_fjournl_counter + 1;
                        if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                        {
                            updateMessageCount = fm_counter + fcal_counter + fcontc_counter + ftsk_counter + fjournl_counter + fnotes_counter;
                            UpdateColumnStatus(updateMessageCount, m_UniqueId, 2, journalObject.AbsoluteFilePath);
                        }
                        else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                            UpdateColumnStatus(fjournl_counter, m_UniqueId, 3, journalObject.AbsoluteFilePath);
                        else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                            UpdateColumnStatus(fjournl_counter, m_UniqueId, 0, journalObject.AbsoluteFilePath);
                    }
                }
                // Only SingleTier moves the progress bar, by total successes over the reader's
                // item count.
                if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                {
                    updateMessageCount = sm_counter + scal_counter + scontc_counter + stsk_counter + sjournl_counter + snotes_counter;
                    updateProgressBarPercentage = CalculatePercentage_Filewise(updateMessageCount);
                    UpdateProgressbar(updateProgressBarPercentage);
                }
                // Checked again after counting, so the reader is asked to stop as soon as this
                // item reaches the limit.
                StopExportIfDemo();
            }
            catch (Exception ex)
            {
                m_LogObj.LogError("Export_Progress", "ExportJournal", ex);
            }

        }

        /// <summary>
        /// Same steps as ExportJournal for a distribution list, but it is counted as a contact:
        /// successes and failures go to scontc_counter and fcontc_counter, and in the Complete
        /// layout a success shows in column 3, Contacts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportDistList(DistListItem distListObject)
        {
            CreateParams writerParams = null;
            Folder folderObj = null;
            var successStatus = false;
            MethodInvoker cancelInvoker = null;
            int updateMessageCount = 0;
            float updateProgressBarPercentage = 0;
            try
            {
                writerParams = new CreateParams();
                writerParams.objGenericMsgItem = distListObject;
                if (Writer == Models.Writers.PST || Writer == Models.Writers.Office365EWSWriter)
                {
                    writerParams.DestinationFileNameWithoutExtension = Path.GetFileNameWithoutExtension(DestinationFileName);
                    writerParams.ShortFolderPath = DestinationFolderPath;
                    writerParams.TempStorageFolderPath = TempPath;
                    if (m_poolFolders != null)
                    {
                        if (distListObject.DistList_ID != null && distListObject.DistList_ID.m_objFolderID != null && !String.IsNullOrEmpty(distListObject.DistList_ID.m_objFolderID.m_strFolderID))
                        {
                            m_poolFolders.TryGetValue(distListObject.DistList_ID.m_objFolderID.m_strFolderID, out folderObj);
                        }
                        try
                        {
                            m_MailBoxWriterObj.AddFolder(folderObj);
                        }
                        catch (Exception ex)
                        {
                            m_LogObj.LogError("Export_Progress", "ExportDistList", ex);
                        }

                        if (DestinationFolderPath != null && folderObj != null)
                            writerParams.DestinationFolderPath = (DestinationFolderPath.TrimEnd('\\') + "\\" + DestinationFileName + "\\" + folderObj.m_folderPath.TrimStart('\\'));

                        if (Reader == Models.Readers.OLM)
                        {
                            // Uses the same m_strTempFolderId and m_DemoCounter as ExportJournal,
                            // so journal items and distribution lists from one folder share the
                            // 10-item cap.
                            if (Models.Common.IsDemoVersion)
                            {
                                if (m_strTempFolderId == null)
                                {
                                    m_strTempFolderId = folderObj.m_strFolderName;
                                }

                                if (m_strTempFolderId != folderObj.m_strFolderName)
                                {
                                    m_strTempFolderId = folderObj.m_strFolderName;
                                    m_DemoCounter = 0;
                                }
                                if (m_DemoCounter >= 10)
                                    return;

                            }

                        }

                        if (String.IsNullOrEmpty(distListObject.AbsoluteFilePath))
                        {
                            if (!String.IsNullOrEmpty(CurrentFile))
                            {
                                string directoryName = Path.GetDirectoryName(CurrentFile);
                                distListObject.AbsoluteFilePath = directoryName.TrimEnd('\\') + '\\';
                            }

                            distListObject.AbsoluteFilePath = distListObject.AbsoluteFilePath + distListObject.FolderPath.TrimStart('\\').TrimEnd('\\') + "\\" + distListObject.Subject;
                        }
                    }
                }
                if (!StopExportIfDemo())
                {
                    if (folderObj != null)
                    {
                        if (Writer == Models.Writers.PST)
                        {
                            successStatus = AddPstItem(folderObj, writerParams);
                        }
                        else if (Writer == Models.Writers.Office365EWSWriter)
                        {
                            // Without a network the export is cancelled and the list counts as a
                            // failed contact.
                            if (m_objDestinationForm.InternetConnectionCheck())
                            {
                                if (Reader == Models.Readers.OLM)
                                {
                                    folderObj.m_folderPath = folderObj.m_folderPath.TrimStart('\\');
                                    folderObj.m_folderPath = "\\" + folderObj.m_folderPath;
                                    folderObj.m_folderPath = folderObj.m_folderPath.TrimEnd('\\');
                                }
                                if (m_MailBoxWriterObj.AddItem(folderObj, writerParams))
                                    successStatus = true;
                            }
                            else
                            {
                                if (InvokeRequired)
                                {
                                    cancelInvoker = () =>
                                    {
                                        Progress_Cancel();
                                    };
                                    Invoke(cancelInvoker);
                                }
                            }
                        }

                        if (successStatus)
                        {
                            // These are the contact counters, so exported lists add to the
                            // Exported total and to the Contacts column.
                            scontc_counter = scontc_counter + 1;
                            DEMO_scontc_counter = DEMO_scontc_counter + 1;
                            m_DemoCounter++;
                            if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                            {
                                updateMessageCount = sm_counter + scal_counter + scontc_counter + stsk_counter + sjournl_counter + snotes_counter;
                                UpdateColumnStatus(updateMessageCount, m_UniqueId, 1, null);
                            }
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                            {
                                // DualTierInfo shows the contact count here, lists included.
                                UpdateColumnStatus(scontc_counter, m_UniqueId, 2, null);
                            }
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                            {
                                UpdateColumnStatus(scontc_counter, m_UniqueId, 3, null);
                            }
                        }
                        else
                        {
                            fcontc_counter = fcontc_counter + 1;
                            DEMO_fcontc_counter = DEMO_fcontc_counter + 1;
                            if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                            {
                                updateMessageCount = fm_counter + fcal_counter + fcontc_counter + ftsk_counter + fjournl_counter + fnotes_counter;
                                UpdateColumnStatus(updateMessageCount, m_UniqueId, 2, distListObject.AbsoluteFilePath);
                            }
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                                UpdateColumnStatus(fcontc_counter, m_UniqueId, 3, distListObject.AbsoluteFilePath);
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                                UpdateColumnStatus(fcontc_counter, m_UniqueId, 0, distListObject.AbsoluteFilePath);
                        }
                    }
                    else
                    {
                        // A list whose folder was not found is a failed contact.
                        fcontc_counter = fcontc_counter + 1;
                        DEMO_fcontc_counter = DEMO_fcontc_counter + 1;
                        if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                        {
                            updateMessageCount = fm_counter + fcal_counter + fcontc_counter + ftsk_counter + fjournl_counter + fnotes_counter;
                            UpdateColumnStatus(updateMessageCount, m_UniqueId, 2, distListObject.AbsoluteFilePath);
                        }
                        else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                            UpdateColumnStatus(fcontc_counter, m_UniqueId, 3, distListObject.AbsoluteFilePath);
                        else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                            UpdateColumnStatus(fcontc_counter, m_UniqueId, 0, distListObject.AbsoluteFilePath);
                    }
                }
                // As for journal items, only SingleTier updates the progress bar.
                if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                {
                    updateMessageCount = sm_counter + scal_counter + scontc_counter + stsk_counter + sjournl_counter + snotes_counter;
                    updateProgressBarPercentage = CalculatePercentage_Filewise(updateMessageCount);
                    UpdateProgressbar(updateProgressBarPercentage);
                }
                // The second check stops the reader once this list brings the demo total to the
                // limit.
                StopExportIfDemo();
            }
            catch (Exception ex)
            {
                m_LogObj.LogError("Export_Progress", "ExportDistList", ex);
            }

        }
    }
}
