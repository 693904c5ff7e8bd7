/*
 * Exports one contact, note or task item through the selected writer, which is either the PST
 * writer or the Office 365 EWS mailbox writer. The three handlers follow the same path. Each puts
 * the item into a CreateParams and looks up its destination Folder in m_poolFolders by folder ID.
 * It registers that folder with m_MailBoxWriterObj and fills in the destination and source paths.
 * Then, unless StopExportIfDemo returns true, it writes the item and records the result. The
 * handlers share the per-kind success and failure counters, m_DemoCounter and m_strTempFolderId,
 * so the single-tier totals, the demo limit and the progress bar reflect every kind exported so
 * far. When the reader is OLM in the demo version, a per-folder limit can make a handler return
 * before anything is written or counted.
 */
#region
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using TORTEZA.Reader;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using TORTEZA.Writer.MailboxWriter;
#endregion


using Thread = System.Threading.Thread;
using CreateParams = TORTEZA.Writer.CreateParams;
using System.Windows.Forms.VisualStyles;

namespace RalteVik
{
    public partial class ExportProgress : Form
    {
        /// <summary>
        /// Exports a single contact and records its outcome in the contact counters, the report
        /// columns and, in single-tier mode, the progress bar. Errors never reach the caller; they
        /// show up only as failure counts and log entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportContact(ContactItem contactObject)
        {
            CreateParams writerParams = null;
            Folder folderObj = null;
            var successStatus = false;
            MethodInvoker cancelInvoker = null;
            int updateMessageCount = 0;
            float updateProgressBarPercentage = 0;
            try
            {
                // The item reaches the writer only through CreateParams. For writers other than
                // PST and EWS nothing else is filled in and folderObj stays null, so the item ends
                // in the failure branch further down.
                writerParams = new CreateParams();
                writerParams.objGenericMsgItem = contactObject;
                if (Writer == Models.Writers.PST || Writer == Models.Writers.Office365EWSWriter)
                {
                    // Path.GetFileNameWithoutExtension drops only the last extension, e.g.
                    // 'Backup.pst' gives 'Backup'.
                    writerParams.DestinationFileNameWithoutExtension = Path.GetFileNameWithoutExtension(DestinationFileName);
                    writerParams.ShortFolderPath = DestinationFolderPath;
                    writerParams.TempStorageFolderPath = TempPath;
                    // With no folder pool, no folder can be resolved, so folderObj stays null and
                    // the contact is counted as failed.
                    if (m_poolFolders != null)
                    {
                        // Each link of the ID chain is tested, so a missing ID, a missing folder
                        // ID or an empty folder string leaves folderObj null instead of throwing.
                        // TryGetValue also sets folderObj to null when the ID is not in the pool.
                        if (contactObject.Contact_ID != null && contactObject.Contact_ID.m_objFolderID != null && !String.IsNullOrEmpty(contactObject.Contact_ID.m_objFolderID.m_strFolderID))
                        {
                            m_poolFolders.TryGetValue(contactObject.Contact_ID.m_objFolderID.m_strFolderID, out folderObj);
                        }
                        // AddFolder has its own try block, so a failure to register the folder is
                        // only logged and the contact is still written into the same folderObj.
                        try
                        {
                            m_MailBoxWriterObj.AddFolder(folderObj);
                        }
                        catch (Exception ex)
                        {
                            m_LogObj.LogError("Export_Progress", "ExportContact", ex);

                        }

                        // Joins the root path, the file name and the pool folder's path without
                        // its leading backslash. E.g. 'C:\Out\', 'Backup' and '\Inbox\Sub' give
                        // 'C:\Out\Backup\Inbox\Sub'. If either value is null, the CreateParams
                        // default is kept.
                        if (DestinationFolderPath != null && folderObj != null)
                            writerParams.DestinationFolderPath = (DestinationFolderPath.TrimEnd('\\') + "\\" + DestinationFileName + "\\" + folderObj.m_folderPath.TrimStart('\\'));

                        // Demo limit for OLM input. m_strTempFolderId remembers the folder ID of
                        // the last contact, and a change of folder resets m_DemoCounter to 0. Once
                        // the counter reaches 10 the method returns at once: the contact is not
                        // written, not counted as failed, and gets no progress update.
                        if (Reader == Models.Readers.OLM)
                        {
                            if (Models.Common.IsDemoVersion)
                            {
                                if (m_strTempFolderId == null)
                                {
                                    m_strTempFolderId = contactObject.Contact_ID.m_objFolderID.m_strFolderID;
                                }

                                if (m_strTempFolderId != contactObject.Contact_ID.m_objFolderID.m_strFolderID)
                                {
                                    m_strTempFolderId = contactObject.Contact_ID.m_objFolderID.m_strFolderID;
                                    m_DemoCounter = 0;
                                }
                                // m_DemoCounter grows only on successful writes, and every handler
                                // raises it. Successes of any kind therefore count toward the same
                                // limit of 10 until the next folder change.
                                if (m_DemoCounter >= 10)
                                    return;

                            }

                        }

                        // A source path is built only when the contact has none. It is the
                        // directory of CurrentFile with one trailing backslash, then the folder
                        // path without outer backslashes, then the subject. E.g.
                        // 'D:\Data\arch.olm', '\Contacts\' and 'Ann' give 'D:\Data\Contacts\Ann'.
                        // Without CurrentFile, the null or empty prefix concatenates as empty,
                        // giving 'Contacts\Ann'.
                        if (String.IsNullOrEmpty(contactObject.AbsoluteFilePath))
                        {
                            if (!String.IsNullOrEmpty(CurrentFile))
                            {
                                string directoryName = Path.GetDirectoryName(CurrentFile);
                                contactObject.AbsoluteFilePath = directoryName.TrimEnd('\\') + '\\';
                            }
                            contactObject.AbsoluteFilePath = contactObject.AbsoluteFilePath + contactObject.FoldePath.TrimStart('\\').TrimEnd('\\') + "\\" + contactObject.Subject;
                        }
                    }
                }
                // Writing and counting happen only while StopExportIfDemo returns false. When it
                // returns true, the contact touches no counters, but the single-tier progress
                // update below still runs.
                if (!StopExportIfDemo())
                {
                    if (folderObj != null)
                    {
                        if (Writer == Models.Writers.PST)
                        {
                            // The PST writer's result decides success; a throw counts as a failure.
                            successStatus = AddPstItem(folderObj, writerParams);
                        }
                        else if (Writer == Models.Writers.Office365EWSWriter)
                        {

                            // Connectivity is checked before every EWS write. If the check fails,
                            // nothing is sent and successStatus stays false, so the contact is
                            // counted as failed as well as triggering the cancel below.
                            if (m_objDestinationForm.InternetConnectionCheck())
                            {
                                // For OLM input, the folder path is reduced to exactly one leading
                                // backslash and no trailing one before AddItem, e.g. 'Inbox\Sub\'
                                // becomes '\Inbox\Sub'. DestinationFolderPath was built above,
                                // before this step.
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
                                // Invoke runs Progress_Cancel on the UI thread and blocks until it
                                // returns. When the call is already on the UI thread,
                                // InvokeRequired is false and no cancel is requested here.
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
                        // Only a writer call that returned true reaches this branch. It raises the
                        // contact success counters and m_DemoCounter, which feeds the demo limit
                        // above.
                        if (successStatus)
                        {
                            scontc_counter = scontc_counter + 1;
                            DEMO_scontc_counter = DEMO_scontc_counter + 1;
                            m_DemoCounter++;
                            // The report type picks what UpdateColumnStatus receives. Single-tier
                            // gets the combined total with code 1, dual-tier gets the contact
                            // success count with code 2, and complete gets it with code 3.
                            // Successes pass null where failures pass the source path.
                            if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                            {
                                // The single-tier total sums every item kind.
                                updateMessageCount = sm_counter + scal_counter + scontc_counter + stsk_counter + sjournl_counter + snotes_counter;
                                UpdateColumnStatus(updateMessageCount, m_UniqueId, 1, null);
                            }
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                            {
                                UpdateColumnStatus(scontc_counter, m_UniqueId, 2, null);
                            }
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                            {
                                UpdateColumnStatus(scontc_counter, m_UniqueId, 3, null);
                            }
                        }
                        else
                        {
                            // In single-tier mode the failure total adds all six kinds, e.g. fm 4,
                            // fcal 0, fcontc 1, ftsk 2, fjournl 0 and fnotes 0 give 7, sent with
                            // code 2. Dual-tier sends the contact failure count with code 3 and
                            // complete sends it with code 0. Each passes the source path built
                            // above.
                            fcontc_counter = fcontc_counter + 1;
                            DEMO_fcontc_counter = DEMO_fcontc_counter + 1;
                            if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                            {
                                updateMessageCount = fm_counter + fcal_counter + fcontc_counter + ftsk_counter + fjournl_counter + fnotes_counter;
                                UpdateColumnStatus(updateMessageCount, m_UniqueId, 2, contactObject.AbsoluteFilePath);
                            }
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                                UpdateColumnStatus(fcontc_counter, m_UniqueId, 3, contactObject.AbsoluteFilePath);
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                                UpdateColumnStatus(fcontc_counter, m_UniqueId, 0, contactObject.AbsoluteFilePath);
                        }
                    }
                    else
                    {
                        // Reached when no folder was resolved: no pool, an unknown or missing
                        // folder ID, or a writer other than PST and EWS. The contact is reported
                        // as failed with the same codes as the branch above.
                        fcontc_counter = fcontc_counter + 1;
                        if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                        {
                            updateMessageCount = fm_counter + fcal_counter + fcontc_counter + ftsk_counter + fjournl_counter + fnotes_counter;
                            UpdateColumnStatus(updateMessageCount, m_UniqueId, 2, contactObject.AbsoluteFilePath);
                        }
                        else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                            UpdateColumnStatus(fcontc_counter, m_UniqueId, 3, contactObject.AbsoluteFilePath);
                        else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                            UpdateColumnStatus(fcontc_counter, m_UniqueId, 0, contactObject.AbsoluteFilePath);
                    }
                }
                // Progress comes from successes alone. E.g. sm 40, scal 5, scontc 3, stsk 0,
                // sjournl 0 and snotes 2 pass 50 to CalculatePercentage_Filewise. This runs for
                // written, failed and demo-stopped contacts, but not after the early demo return.
                if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                {
                    updateMessageCount = sm_counter + scal_counter + scontc_counter + stsk_counter + sjournl_counter + snotes_counter;
                    updateProgressBarPercentage = CalculatePercentage_Filewise(updateMessageCount);
                    UpdateProgressbar(updateProgressBarPercentage);
                }
                // StopExportIfDemo runs again once this contact's counters and progress are
                // updated; its return value is not read here.
                StopExportIfDemo();
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed so the export loop goes on with the next
                // item.
                m_LogObj.LogError("Export_Progress", "ExportContact", ex);
            }
        }
        /// <summary>
        /// Exports a single note by the same steps as ExportContact. Its outcome goes to
        /// snotes_counter or fnotes_counter and the matching DEMO_ counters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportNote(NoteItem noteObject)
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
                writerParams.objGenericMsgItem = noteObject;
                if (Writer == Models.Writers.PST || Writer == Models.Writers.Office365EWSWriter)
                {
                    writerParams.DestinationFileNameWithoutExtension = Path.GetFileNameWithoutExtension(DestinationFileName);
                    writerParams.ShortFolderPath = DestinationFolderPath;
                    writerParams.TempStorageFolderPath = TempPath;
                    if (m_poolFolders != null)
                    {
                        // A null ID, a null folder ID or an empty folder string skips the lookup,
                        // so folderObj stays null and the note later counts as failed.
                        if (noteObject.Note_ID != null && noteObject.Note_ID.m_objFolderID != null && !String.IsNullOrEmpty(noteObject.Note_ID.m_objFolderID.m_strFolderID))
                        {
                            m_poolFolders.TryGetValue(noteObject.Note_ID.m_objFolderID.m_strFolderID, out folderObj);
                        }
                        try
                        {
                            // The folder registration failure is only logged, and the note is
                            // still sent to the writer with the same folderObj.
                            m_MailBoxWriterObj.AddFolder(folderObj);
                        }
                        catch (Exception ex)
                        {
                            m_LogObj.LogError("Export_Progress", "ExportNote", ex);
                        }

                        // Same destination layout as for contacts: root, then file name, then
                        // folder path without its leading backslash. Without both values, the
                        // CreateParams default stays.
                        if (DestinationFolderPath != null && folderObj != null)
                            writerParams.DestinationFolderPath = (DestinationFolderPath.TrimEnd('\\') + "\\" + DestinationFileName + "\\" + folderObj.m_folderPath.TrimStart('\\'));

                        // Demo limit for OLM input. Here the current folder is tracked by
                        // folderObj's folder name, not by the note's folder ID. The value is
                        // stored in m_strTempFolderId, which the contact and task handlers also
                        // use. Reaching 10 returns before the write, the counters and the progress
                        // update.
                        if (Reader == Models.Readers.OLM)
                        {
                            if (Models.Common.IsDemoVersion)
                            {
                                if (m_strTempFolderId == null)
                                {
                                    m_strTempFolderId = folderObj.m_strFolderName;
                                }

                                if (m_strTempFolderId != folderObj.m_strFolderName)
                                {
                                    m_strTempFolderId = folderObj.m_strFolderName;
                                    m_DemoCounter++;
                                }
                                if (m_DemoCounter >= 10)
                                    return;
                            }

                        }

                        // Only an empty AbsoluteFilePath is rebuilt, from CurrentFile's directory,
                        // FolderPath and Subject. E.g. 'D:\Data\arch.olm', '\Notes' and 'Memo'
                        // give 'D:\Data\Notes\Memo'. The path is reported for failures.
                        if (String.IsNullOrEmpty(noteObject.AbsoluteFilePath))
                        {
                            if (!String.IsNullOrEmpty(CurrentFile))
                            {
                                string directoryName = Path.GetDirectoryName(CurrentFile);
                                noteObject.AbsoluteFilePath = directoryName.TrimEnd('\\') + '\\';
                            }
                            noteObject.AbsoluteFilePath = noteObject.AbsoluteFilePath + noteObject.FolderPath.TrimStart('\\').TrimEnd('\\') + "\\" + noteObject.Subject;

                        }

                    }
                }

                // When StopExportIfDemo returns true, the note is neither written nor counted;
                // only the single-tier progress update below still runs.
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
                            // An EWS note is sent only after a connectivity check passes;
                            // otherwise successStatus stays false and the note falls to the
                            // failure counters.
                            if (m_objDestinationForm.InternetConnectionCheck())
                            {
                                // OLM folder paths get one leading backslash and no trailing one
                                // before AddItem, e.g. '\\Notes\' becomes '\Notes'.
                                if (Reader == Models.Readers.OLM)
                                {
                                    folderObj.m_folderPath = folderObj.m_folderPath.TrimStart('\\');
                                    folderObj.m_folderPath = "\\" + folderObj.m_folderPath;
                                    folderObj.m_folderPath = folderObj.m_folderPath.TrimEnd('\\');
                                }
                                if (m_MailBoxWriterObj.AddItem(folderObj, writerParams)) successStatus = true;
                            }
                            else
                            {
                                // Cancelling goes through Invoke so Progress_Cancel runs on the UI
                                // thread; a call already on that thread skips it.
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
                        // A successful note raises snotes_counter, DEMO_snotes_counter and the
                        // shared m_DemoCounter. In complete mode the note count goes to
                        // UpdateColumnStatus with code 7, where contacts use 3.
                        if (successStatus)
                        {
                            snotes_counter = snotes_counter + 1;
                            DEMO_snotes_counter = DEMO_snotes_counter + 1;
                            m_DemoCounter++;
                            if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                            {
                                updateMessageCount = sm_counter + scal_counter + scontc_counter + stsk_counter + sjournl_counter + snotes_counter;
                                UpdateColumnStatus(updateMessageCount, m_UniqueId, 1, null);
                            }
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                            {
                                UpdateColumnStatus(snotes_counter, m_UniqueId, 2, null);
                            }
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                            {
                                UpdateColumnStatus(snotes_counter, m_UniqueId, 7, null);
                            }
                        }
                        else
                        {
                            // Failures report through the same codes as contacts: code 2 with the
                            // six-kind failure total in single-tier mode, code 3 or 0 with the
                            // note failure count otherwise. The note's source path is passed in
                            // every case.
                            fnotes_counter = fnotes_counter + 1;
                            DEMO_fnotes_counter = DEMO_fnotes_counter + 1;
                            if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                            {
                                updateMessageCount = fm_counter + fcal_counter + fcontc_counter + ftsk_counter + fjournl_counter + fnotes_counter;
                                UpdateColumnStatus(updateMessageCount, m_UniqueId, 2, noteObject.AbsoluteFilePath);
                            }
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                                UpdateColumnStatus(fnotes_counter, m_UniqueId, 3, noteObject.AbsoluteFilePath);
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                                UpdateColumnStatus(fnotes_counter, m_UniqueId, 0, noteObject.AbsoluteFilePath);
                        }
                    }
                    else
                    {
                        // Reached when no folder was resolved for the note. Both note failure
                        // counters are raised and reported as in the branch above.
                        fnotes_counter = fnotes_counter + 1;
                        DEMO_fnotes_counter = DEMO_fnotes_counter + 1;
                        if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                        {
                            updateMessageCount = fm_counter + fcal_counter + fcontc_counter + ftsk_counter + fjournl_counter + fnotes_counter;
                            UpdateColumnStatus(updateMessageCount, m_UniqueId, 2, noteObject.AbsoluteFilePath);
                        }
                        else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                            UpdateColumnStatus(fnotes_counter, m_UniqueId, 3, noteObject.AbsoluteFilePath);
                        else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                            UpdateColumnStatus(fnotes_counter, m_UniqueId, 0, noteObject.AbsoluteFilePath);
                    }

                }
                // The single-tier bar uses the six success counters, so a failed or skipped note
                // leaves the percentage unchanged.
                if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                {
                    updateMessageCount = sm_counter + scal_counter + scontc_counter + stsk_counter + sjournl_counter + snotes_counter;
                    updateProgressBarPercentage = CalculatePercentage_Filewise(updateMessageCount);
                    UpdateProgressbar(updateProgressBarPercentage);
                }
                // StopExportIfDemo is called again after the note's counters are updated; the
                // result is discarded.
                StopExportIfDemo();
            }
            catch (Exception ex)
            {
                m_LogObj.LogError("Export_Progress", "ExportNote", ex);
            }

        }
        /// <summary>
        /// Exports a single task by the same steps as the other handlers, counting into
        /// stsk_counter or ftsk_counter and their DEMO_ counterparts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportTask(TaskItem taskObject)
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
                writerParams.objGenericMsgItem = taskObject;
                if (Writer == Models.Writers.PST || Writer == Models.Writers.Office365EWSWriter)
                {
                    writerParams.DestinationFileNameWithoutExtension = Path.GetFileNameWithoutExtension(DestinationFileName);
                    writerParams.ShortFolderPath = DestinationFolderPath;
                    writerParams.TempStorageFolderPath = TempPath;
                    if (m_poolFolders != null)
                    {
                        // Only a full chain of task ID, folder ID and non-empty folder string is
                        // looked up; anything else leaves folderObj null and the task is reported
                        // as failed.
                        if (taskObject.Task_ID != null && taskObject.Task_ID.m_objFolderID != null && !String.IsNullOrEmpty(taskObject.Task_ID.m_objFolderID.m_strFolderID))
                        {
                            m_poolFolders.TryGetValue(taskObject.Task_ID.m_objFolderID.m_strFolderID, out folderObj);
                        }
                        try
                        {
                            // A failed AddFolder is logged and ignored, so the task write is still
                            // attempted.
                            m_MailBoxWriterObj.AddFolder(folderObj);
                        }
                        catch (Exception ex)
                        {
                            m_LogObj.LogError("Export_Progress", "ExportTask", ex);
                        }

                        // Destination is root, file name and folder path joined by single
                        // backslashes, e.g. 'C:\Out', 'Backup' and '\Tasks' give
                        // 'C:\Out\Backup\Tasks'.
                        if (DestinationFolderPath != null && folderObj != null)
                            writerParams.DestinationFolderPath = (DestinationFolderPath.TrimEnd('\\') + "\\" + DestinationFileName + "\\" + folderObj.m_folderPath.TrimStart('\\'));

                        // Demo limit for OLM input, keyed on folderObj's folder name. A new name
                        // resets m_DemoCounter to 0, and at 10 the method returns with nothing
                        // written or counted. Successful contacts, notes and tasks all raise the
                        // same counter.
                        if (Reader == Models.Readers.OLM)
                        {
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

                        // A task without a source path gets one from CurrentFile's directory,
                        // FolderPath and Subject, e.g. 'D:\Data\arch.olm', '\Tasks\' and 'Call'
                        // give 'D:\Data\Tasks\Call'.
                        if (String.IsNullOrEmpty(taskObject.AbsoluteFilePath))
                        {
                            if (!String.IsNullOrEmpty(CurrentFile))
                            {
                                string directoryName = Path.GetDirectoryName(CurrentFile);
                                taskObject.AbsoluteFilePath = directoryName.TrimEnd('\\') + '\\';
                            }

                            taskObject.AbsoluteFilePath = taskObject.AbsoluteFilePath + taskObject.FolderPath.TrimStart('\\').TrimEnd('\\') + "\\" + taskObject.Subject;
                        }
                    }
                }
                // A true result from StopExportIfDemo skips the write and the counters for this
                // task; the progress update below still runs in single-tier mode.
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
                            // Without connectivity the task is not sent, successStatus stays
                            // false, and the failure branch counts it after the cancel request.
                            if (m_objDestinationForm.InternetConnectionCheck())
                            {
                                if (Reader == Models.Readers.OLM)
                                {
                                    // Normalises the OLM folder path in three steps: strip leading
                                    // backslashes, add one back, strip trailing ones. E.g.
                                    // 'Tasks\' becomes '\Tasks'.
                                    folderObj.m_folderPath = folderObj.m_folderPath.TrimStart('\\');
                                    folderObj.m_folderPath = "\\" + folderObj.m_folderPath;
                                    folderObj.m_folderPath = folderObj.m_folderPath.TrimEnd('\\');
                                }
                                if (m_MailBoxWriterObj.AddItem(folderObj, writerParams))
                                    successStatus = true;
                            }
                            else
                            {
                                // Progress_Cancel is run on the UI thread through Invoke; on the
                                // UI thread itself this branch does nothing.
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

                        // A successful task raises stsk_counter, DEMO_stsk_counter and
                        // m_DemoCounter. In complete mode the task count is reported with code 5.
                        if (successStatus)
                        {
                            stsk_counter = stsk_counter + 1;
                            DEMO_stsk_counter = DEMO_stsk_counter + 1;
                            m_DemoCounter++;
                            if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                            {
                                // Tasks use the same single-tier total as contacts.
                                updateMessageCount = sm_counter + scal_counter + scontc_counter + stsk_counter + sjournl_counter + snotes_counter;
                                // Code 1 marks the single-tier success total; failures use code 2
                                // with the failure total instead.
                                UpdateColumnStatus(updateMessageCount, m_UniqueId, 1, null);
                            }
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                            {
                                UpdateColumnStatus(stsk_counter, m_UniqueId, 2, null);
                            }
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                            {
                                UpdateColumnStatus(stsk_counter, m_UniqueId, 5, null);
                            }
                        }
                        else
                        {
                            // Failed tasks report the failure total with code 2 in single-tier
                            // mode, or the task failure count with code 3 in dual-tier mode and 0
                            // in complete mode. The task's source path is included each time.
                            ftsk_counter = ftsk_counter + 1;
                            DEMO_ftsk_counter = DEMO_ftsk_counter + 1;
                            if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                            {
                                updateMessageCount = fm_counter + fcal_counter + fcontc_counter + ftsk_counter + fjournl_counter + fnotes_counter;
                                UpdateColumnStatus(updateMessageCount, m_UniqueId, 2, taskObject.AbsoluteFilePath);
                            }
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                                UpdateColumnStatus(ftsk_counter, m_UniqueId, 3, taskObject.AbsoluteFilePath);
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                                UpdateColumnStatus(ftsk_counter, m_UniqueId, 0, taskObject.AbsoluteFilePath);
                        }
                    }
                    else
                    {
                        // Reached when the task has no resolved folder; it is recorded exactly
                        // like a failed write.
                        ftsk_counter = ftsk_counter + 1;
                        DEMO_ftsk_counter = DEMO_ftsk_counter + 1;
                        if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                        {
                            updateMessageCount = fm_counter + fcal_counter + fcontc_counter + ftsk_counter + fjournl_counter + fnotes_counter;
                            UpdateColumnStatus(updateMessageCount, m_UniqueId, 2, taskObject.AbsoluteFilePath);
                        }
                        else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                            UpdateColumnStatus(ftsk_counter, m_UniqueId, 3, taskObject.AbsoluteFilePath);
                        else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                            UpdateColumnStatus(ftsk_counter, m_UniqueId, 0, taskObject.AbsoluteFilePath);
                    }
                }
                // Only the success counters feed the single-tier percentage, so a failed task
                // leaves the bar where it was.
                if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                {
                    updateMessageCount = sm_counter + scal_counter + scontc_counter + stsk_counter + sjournl_counter + snotes_counter;
                    updateProgressBarPercentage = CalculatePercentage_Filewise(updateMessageCount);
                    UpdateProgressbar(updateProgressBarPercentage);
                }
                // After counters and progress are updated for the task, StopExportIfDemo is called
                // once more and its result is not used.
                StopExportIfDemo();
            }
            catch (Exception ex)
            {
                m_LogObj.LogError("Export_Progress", "ExportTask", ex);
            }

        }
    }
}
