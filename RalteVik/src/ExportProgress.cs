/*
 * Reads items reported by a mailbox reader and exports them one at a time to a PST file or to
 * Office 365 over EWS, counting successes and failures per item kind for a report grid and
 * progress bar. Each reader event handler passes its item to ExportItem and then blocks on
 * pauseevent, so the reader's callback does not return until that handle is signalled. ExportItem
 * takes lock_object and picks a per-kind exporter from the item's IPM class type. ExportMail and
 * ExportCalender look up the item's target folder in m_poolFolders by folder ID, build a
 * CreateParams and write the item. They then update the shared counters, report columns and
 * progress, and demo builds cap how many items are written per folder.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Runtime.CompilerServices;
using TORTEZA.Writer;
using TORTEZA.Reader;
using TORTEZA.SysMessagingItems;
using Logger;
using TORTEZA.MessagingHelper;
using CreateParams = TORTEZA.Writer.CreateParams;

namespace RalteVik
{
    public partial class ExportProgress : Form
    {
        #region ReaderEvents

        /// <summary>
        /// Handles a mail item found by the reader: export it, then wait on pauseevent. Exceptions
        /// are caught and logged so none reaches the reader. WaitOne is skipped only if ExportItem
        /// throws, and ExportItem catches its own errors. Blocking here after each item holds the
        /// reader between one item's write and the next until pauseevent is signalled.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void p_IReaderObj_eGetMail(object p_obj)
        {
            try
            {
                ExportItem(p_obj);
                pauseevent.WaitOne();

            }
            catch (Exception ex)
            {
                m_LogObj.LogError("Export_Progress", "p_IReaderObj_eGetMail", ex);
                
            }
        }

        /// <summary>
        /// Handles a distribution list with the same export-then-wait sequence. The item arrives as
        /// object, and ExportItem does the cast.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void p_IReaderObj_eventDistListFound(object p_obj)
        {
            try
            {
                ExportItem(p_obj);
                pauseevent.WaitOne();
            }
            catch (Exception ex)
            {
                m_LogObj.LogError("Export_Progress", "p_IReaderObj_eventDistListFound", ex);
            }
        }

        /// <summary>
        /// Handles a journal item with the same sequence. ExportItem routes by the item's class
        /// type field, not by which event fired.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void p_IReaderObj_eventJournalFound(JournalItem p_obj)
        {
            try
            {
                ExportItem(p_obj);
                pauseevent.WaitOne();
            }
            catch (Exception ex)
            {
                m_LogObj.LogError("Export_Progress", "p_IReaderObj_eventJournalFound", ex);
            }
        }

        /// <summary>
        /// Handles a note item with the same export-then-wait sequence. Errors are logged under
        /// this handler's name.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void p_IReaderObj_eventNoteFound(NoteItem p_obj)
        {
            try
            {
                ExportItem(p_obj);
                pauseevent.WaitOne();
            }
            catch (Exception ex)
            {
                m_LogObj.LogError("Export_Progress", "p_IReaderObj_eventNoteFound", ex);
            }
        }

        /// <summary>
        /// Handles a task item with the same export-then-wait sequence. Errors are logged under
        /// this handler's name.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void p_IReaderObj_eventTaskFound(TaskItem p_obj)
        {
            try
            {
                ExportItem(p_obj);
                pauseevent.WaitOne();
            }
            catch (Exception ex)
            {
                m_LogObj.LogError("Export_Progress", "p_IReaderObj_eventTaskFound", ex);
            }
        }

        /// <summary>
        /// Handles a contact item with the same export-then-wait sequence. Errors are logged under
        /// this handler's name.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void p_IReaderObj_eventContactFound(ContactItem p_obj)
        {
            try
            {
                ExportItem(p_obj);
                pauseevent.WaitOne();
            }
            catch (Exception ex)
            {
                m_LogObj.LogError("Export_Progress", "p_IReaderObj_eventContactFound", ex);
            }
        }

        /// <summary>
        /// Handles an appointment, which ExportItem sends on to ExportCalender, then waits on
        /// pauseevent like the other handlers.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void p_IReaderObj_eventCalendarFound(AppointmentItem p_obj)
        {
            try
            {
                ExportItem(p_obj); 
                pauseevent.WaitOne();
            }
            catch (Exception ex)
            {
                m_LogObj.LogError("Export_Progress", "p_IReaderObj_eventCalendarFound", ex);
            }
        }
        #endregion

        /// <summary>
        /// This Function is used to Export an Item
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private  bool ExportItem(Object p_ObjectItem)
        {
            // Returns false only for null input. Every other path returns true, including an
            // exception that was caught and logged below, and the handlers shown ignore the
            // result.
            try
            {
                if (p_ObjectItem == null)
                {
                    return false;
                }

                // An object that is not a GenericMessageItem throws InvalidCastException here, and
                // the catch below logs it.
                GenericMessageItem objGenericMsgItem = (GenericMessageItem)p_ObjectItem;

                // lock_object serializes exports, so concurrent reader events cannot interleave
                // writer calls or the counter updates done inside the exporters.
                lock (lock_object)
                {
                    // Routing uses m_objIPMClassType. An item whose type field disagrees with its
                    // runtime class fails the cast in its case and is logged.
                    switch (objGenericMsgItem.m_objIPMClassType)
                    {
                        case IPMClassType.IPM_Mail:
                            ExportMail((Mail)objGenericMsgItem);
                            break;

                        case IPMClassType.IPM_Appointment:
                            ExportCalender((AppointmentItem)p_ObjectItem);
                            break;

                        case IPMClassType.IPM_Contacts:
                            ExportContact((ContactItem)p_ObjectItem);
                            break;

                        case IPMClassType.IPM_Task:
                            ExportTask((TaskItem)objGenericMsgItem);
                            break;

                        case IPMClassType.IPM_Journal:
                            ExportJournal((JournalItem)objGenericMsgItem);
                            break;

                        case IPMClassType.IPM_Notes:
                            ExportNote((NoteItem)objGenericMsgItem);
                            break;

                        case IPMClassType.IPM_DistributionList:
                            ExportDistList((DistListItem)objGenericMsgItem);
                            break;

                        // Sticky notes, activities and posts are accepted, but nothing is written
                        // and no counter changes. Any unlisted type passes through the switch the
                        // same way.
                        case IPMClassType.IPM_StickyNote:
                            break;

                        case IPMClassType.IPM_Activity:
                            break;

                        case IPMClassType.IPM_Post:
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                m_LogObj.LogError("Export_Progress", "ExportItem", ex);
            }

            return true;
        }

        /// <summary>
        /// Writes one mail item. The outer try/finally deletes the temporary EML file named by
        /// m_strEMLFilePath on every path, including the early demo return, while the inner try
        /// logs any failure. The item counts as a failure in several cases: the folder cannot be
        /// resolved, the writer is neither PST nor Office 365 EWS, the attachments are too large,
        /// the mail falls outside the date filter, or there is no connection.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void ExportMail(Mail mailObject)
        {
            try
            { 
            CreateParams ObjCreateParams = null;
            Folder f_objFolder = null;
            bool f_isSuccessInAddingItem=false;
            long totalAttachmentSize = 0;
            try
            {
                ObjCreateParams = new CreateParams();
                
                ObjCreateParams.objGenericMsgItem = mailObject;
                // Folder lookup and path building happen only for the PST and Office 365 EWS
                // writers. For any other writer, f_objFolder stays null and the item is counted as
                // failed further down.
                if (ExportProgress.Writer == RalteVik.Models.Writers.PST || ExportProgress.Writer == RalteVik.Models.Writers.Office365EWSWriter)
                {
                    ObjCreateParams.DestinationFileNameWithoutExtension = Path.GetFileNameWithoutExtension(ExportProgress.DestinationFileName);
                    ObjCreateParams.ShortFolderPath = this.DestinationFolderPath;
                    ObjCreateParams.TempStorageFolderPath = this.TempPath;
                    if (m_poolFolders != null)
                    {
                        string f_targetFolderPath = string.Empty;
                        // The lookup key is the folder ID on the mail's ID. A null ID, null folder
                        // ID or empty string skips the lookup and leaves f_objFolder null instead
                        // of throwing.
                        if (mailObject.m_objMailID!=null && mailObject.m_objMailID.m_objFolderID!=null && !string.IsNullOrEmpty(mailObject.m_objMailID.m_objFolderID.m_strFolderID))
                        { m_poolFolders.TryGetValue(mailObject.m_objMailID.m_objFolderID.m_strFolderID, out f_objFolder); }
                        if (f_objFolder != null)
                        {
                            try
                            {
                                // AddFolder is called for every mail before its item is added. A
                                // failure is logged and the export continues with the same folder.
                                m_MailBoxWriterObj.AddFolder(f_objFolder);
                            }
                            catch (Exception ex)
                            {
                                m_LogObj.LogError("Export_Progress", "ExportMail", ex);
                            }
                            if (this.DestinationFolderPath != null)
                            {
                                // These assignments change m_folderPath on the Folder object held
                                // in m_poolFolders, so every later item from that folder sees the
                                // new value. Non-PFC readers use the bare folder name. PFC keeps
                                // its path unless isSingleTon is set, in which case the mailbox
                                // file name without extension replaces it.
                                if (ExportProgress.Reader != RalteVik.Models.Readers.PFC)
                                {
                                    f_objFolder.m_folderPath = f_objFolder.m_strFolderName;
                                }
                                else
                                {
                                    if (isSingleTon)
                                    {
                                        f_objFolder.m_folderPath = Path.GetFileNameWithoutExtension(m_MailboxName);
                                    }
                                }

                                // Example: DestinationFolderPath "C:\Out\", DestinationFileName
                                // "Box.pst" and m_folderPath "\Inbox" give "C:\Out\Box.pst\Inbox".
                                // The full file name, extension included, is used here, unlike
                                // DestinationFileNameWithoutExtension above.
                                ObjCreateParams.DestinationFolderPath = this.DestinationFolderPath.TrimEnd('\\')
                                + @"\"
                                + ExportProgress.DestinationFileName
                                + @"\"
                                + f_objFolder.m_folderPath.TrimStart('\\');
                            } 

                            if(Reader==RalteVik.Models.Readers.OLM)
                            {
                                // For demo exceeding checking
                                if (RalteVik.Models.Common.IsDemoVersion)
                                {
                                    // m_DemoCounter counts successes per folder. It resets to 0
                                    // whenever the folder ID changes, and once it reaches 10 the
                                    // mail is skipped with no counter or report update. Example:
                                    // after ten mails are written from folder A, the eleventh from
                                    // A returns here, and the next mail from folder B starts again
                                    // at 0.
                                    if (m_strTempFolderId == null)
                                    {
                                        m_strTempFolderId = mailObject.m_objMailID.m_objFolderID.m_strFolderID;
                                    }
                                    if (m_strTempFolderId != mailObject.m_objMailID.m_objFolderID.m_strFolderID)
                                    {
                                        m_strTempFolderId = mailObject.m_objMailID.m_objFolderID.m_strFolderID;
                                        m_DemoCounter = 0;
                                    }
                                    if (m_DemoCounter >= 10)
                                    {
                                        return;
                                    }
                                }                                  
                            }

                            // For readers other than EML, MSG, DBX and NSF, the mail is first
                            // converted into an EML file under TempPath. mailObject is passed by
                            // ref, so the rest of the method, including the finally cleanup, uses
                            // whatever object the call leaves in it. A conversion error is logged
                            // and the write is still attempted.
                            if (Reader != RalteVik.Models.Readers.EML && Reader != RalteVik.Models.Readers.MSG && Reader != RalteVik.Models.Readers.DBX && Reader != RalteVik.Models.Readers.NSF)
                            {
                                try
                                {
                                   
                                    MailManipulator objmailManipulator = new MailManipulator();
                                    objmailManipulator.convertEmailItemToEml(ref mailObject, mailObject.m_strEMLFilePath, this.TempPath);
                                    objmailManipulator.release_attachment_Data();
                                    objmailManipulator = null;
                                }
                                catch (Exception ex)
                                {
                                    m_LogObj.LogError("Export_Progress", "ExportMail", ex);
                                }
                            }
                            // AbsoluteFilePath is filled in only when empty, and it is what
                            // failure reports show. Example: CurrentFile "D:\data\a.olm", folder
                            // path "\Inbox\" and subject "Hi" give "D:\data\Inbox\Hi". With no
                            // CurrentFile the value starts empty, leaving only the folder and
                            // subject.
                            if (string.IsNullOrEmpty(mailObject.AbsoluteFilePath))
                            {
                                if (!string.IsNullOrEmpty(CurrentFile))
                                {
                                    string dirPath = Path.GetDirectoryName(CurrentFile);
                                    mailObject.AbsoluteFilePath = dirPath.TrimEnd('\\') + "\\";
                                }
                                // PFC uses the pooled folder's m_folderPath as changed above.
                                // Other readers use the mail's own FolderPath.
                                if (Reader == RalteVik.Models.Readers.PFC)
                                {
                                    mailObject.AbsoluteFilePath = mailObject.AbsoluteFilePath + f_objFolder.m_folderPath.TrimStart('\\').TrimEnd('\\') + "\\" + mailObject.Subject ;
                                }
                                else
                                {
                                    mailObject.AbsoluteFilePath = mailObject.AbsoluteFilePath + mailObject.FolderPath.TrimStart('\\').TrimEnd('\\') + "\\" + mailObject.Subject ;
                                }
                            }
                        }
                    }
                }
                // When StopExportIfDemo returns true, nothing is written and no counter moves. The
                // later call after the counters runs again, but its result is ignored.
                if (!StopExportIfDemo())
                {
                    if (f_objFolder != null)
                    {
                        if (ExportProgress.Writer == RalteVik.Models.Writers.PST)
                        {
                            if (AddPstItem(f_objFolder, ObjCreateParams))
                                f_isSuccessInAddingItem = true;
                        }
                        else if (ExportProgress.Writer == RalteVik.Models.Writers.Office365EWSWriter)
                        {
                            // Attachment bytes are summed only on the Office 365 path. A null or
                            // empty list leaves the total at 0.
                            if (mailObject.Attachments != null)
                            {
                                if (mailObject.Attachments.Count > 0)
                                {
                                    totalAttachmentSize = CalculateSizeOfMail(mailObject.Attachments);
                                }
                            }

                            // Mails whose attachments total 50,000,000 bytes or more are not
                            // uploaded and are counted as failures.
                            if (totalAttachmentSize < 50000000)
                            {
                                if (m_objDestinationForm.objDestinationForm_Office365WSWriter.CB_DateFilter.Checked)
                                {

                                    // The filter compares calendar dates only and includes both
                                    // ends. Example: a range of the 1st to the 3rd accepts a mail
                                    // received at 23:59 on the 3rd. A mail outside the range
                                    // counts as a failure.
                                    if (m_FromDate.Date <= mailObject.ReceivedDateTime.Date && mailObject.ReceivedDateTime.Date <= m_ToDate.Date)
                                    {
                                        if (m_objDestinationForm.InternetConnectionCheck())
                                        {
                                            // For OLM, the pooled folder path is normalized to one
                                            // leading backslash and no trailing one. Example:
                                            // "Inbox\" becomes "\Inbox\" and then "\Inbox". This
                                            // also changes the shared Folder, so the next item
                                            // starts from the normalized value.
                                            if(RalteVik.Models.Readers.OLM == Reader)
                                            {
                                                f_objFolder.m_folderPath = f_objFolder.m_folderPath.TrimStart('\\');
                                                f_objFolder.m_folderPath = "\\" + f_objFolder.m_folderPath;
                                                f_objFolder.m_folderPath = f_objFolder.m_folderPath.TrimEnd('\\');
                                            }

                                            if (m_MailBoxWriterObj.AddItem(f_objFolder, ObjCreateParams))
                                                f_isSuccessInAddingItem = true;
                                        }
                                        else
                                        {
                                            // With no connection, the item is not written and
                                            // counts as a failure. PlayPauseExport is marshalled
                                            // to the UI thread, and when already on the UI thread
                                            // it is not called at all.
                                            if (this.InvokeRequired)
                                            {
                                                this.Invoke(new MethodInvoker(delegate { PlayPauseExport(); }));
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Without the date filter, the same connection check, OLM path
                                    // normalization and pause handling apply to every mail under
                                    // the size limit.
                                    if (m_objDestinationForm.InternetConnectionCheck())
                                    {
                                        if(Reader==RalteVik.Models.Readers.OLM)
                                        {
                                            f_objFolder.m_folderPath = f_objFolder.m_folderPath.TrimStart('\\');
                                            f_objFolder.m_folderPath = "\\" + f_objFolder.m_folderPath;
                                            f_objFolder.m_folderPath = f_objFolder.m_folderPath.TrimEnd('\\');
                                        }
                                        if (m_MailBoxWriterObj.AddItem(f_objFolder, ObjCreateParams))
                                            f_isSuccessInAddingItem = true;
                                    }
                                    else
                                    {
                                        if (this.InvokeRequired)
                                        {
                                            this.Invoke(new MethodInvoker(delegate { PlayPauseExport(); }));
                                        }
                                    }
                                }
                            }
                        }
                              // Each success raises the mail counter, the demo mail counter and
                              // the per-folder demo counter that the OLM cap above reads.
                              if (f_isSuccessInAddingItem)
                             {
                                 sm_counter++;
                                 DEMO_sm_counter++;
                                 m_DemoCounter++;
                                 // The third argument to UpdateColumnStatus is a status code that
                                 // depends on the report type. SingleTier passes 1 with the
                                 // six-kind success total. DualTierInfo and Complete both pass 2
                                 // with the mail count alone.
                                 if(ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                                 {
                                     // In the single-tier report, one running total of successes
                                     // across every item kind is shown.
                                     int totalExportedItems = sm_counter + scal_counter + scontc_counter + stsk_counter + sjournl_counter + snotes_counter;
                                     UpdateColumnStatus(totalExportedItems, m_UniqueId, 1, null);
                                 }
                                 else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                                     UpdateColumnStatus(sm_counter, m_UniqueId, 2, null);
                                 else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                                     UpdateColumnStatus(sm_counter, m_UniqueId, 2, null);
                             }
                             else
                             {
                                 // Failure reports pass the item's AbsoluteFilePath so the report
                                 // can name it. The codes are 2 for SingleTier with the six-kind
                                 // failure total, 3 for DualTierInfo and 0 for Complete, each with
                                 // the mail failure count.
                                 fm_counter++;
                                 DEMO_fm_counter++;
                                 if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                                 {
                                     // Failures are totalled across the same item kinds as the
                                     // successes.
                                     int totalExportedItems = fm_counter + fcal_counter + fcontc_counter + ftsk_counter + fjournl_counter + fnotes_counter;
                                     UpdateColumnStatus(totalExportedItems, m_UniqueId, 2, mailObject.AbsoluteFilePath);
                                 }
                                 else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                                     UpdateColumnStatus(fm_counter, m_UniqueId, 3, mailObject.AbsoluteFilePath);
                                 else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                                     UpdateColumnStatus(fm_counter, m_UniqueId, 0,mailObject.AbsoluteFilePath
                                         );
                             }
                    }
                    else
                    {
                        // Reached when no folder was resolved, which includes every writer other
                        // than PST and Office 365 EWS. It is reported exactly like a failed write.
                        fm_counter++;
                        DEMO_fm_counter++;
                        if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                        {
                            int totalExportedItems = fm_counter + fcal_counter + fcontc_counter + ftsk_counter + fjournl_counter + fnotes_counter;
                            UpdateColumnStatus(totalExportedItems, m_UniqueId, 2, mailObject.AbsoluteFilePath);
                        }
                        else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                            UpdateColumnStatus(fm_counter, m_UniqueId, 3, mailObject.AbsoluteFilePath);
                        else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                            UpdateColumnStatus(fm_counter, m_UniqueId, 0, mailObject.AbsoluteFilePath);
                        
                    }

                    // The progress bar moves only for the SingleTier report, from the success
                    // total across the six kinds.
                    if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                    {
                        int totalExportedItems = sm_counter + scal_counter + scontc_counter + stsk_counter + sjournl_counter + snotes_counter;
                        float percentage = CalculatePercentage_Filewise(totalExportedItems);
                        UpdateProgressbar(percentage);
                    }

                    StopExportIfDemo();
                }
            }
            catch (Exception ex)
            {
                m_LogObj.LogError("Export_Progress", "ExportMail", ex);
            }
            }
            finally
            {
                // Runs after every path, including the early demo return. Any error while deleting
                // is swallowed, so cleanup never adds an exception of its own.
                try
                {
                     //Deleting files after writing in PST and CSV (Final Writers)
                    if (mailObject != null) 
                    {
                        if (!string.IsNullOrEmpty(mailObject.m_strEMLFilePath))
                        {
                            if (File.Exists(mailObject.m_strEMLFilePath))
                                File.Delete(mailObject.m_strEMLFilePath);
                        }
                    }
                }
                catch(Exception ex)
                { }
            }

        }

        /// <summary>
        /// Sums the byte length of each attachment's AsArray. Every element must be an Attachment;
        /// a failed cast or any other exception stops the loop, and the partial sum reached so far
        /// is returned. Example: attachments of 20,000,000 and 35,000,000 bytes give 55,000,000,
        /// which is over the upload limit.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private long CalculateSizeOfMail(ArrayList arrayList)
        {
            long totalMailSize = 0;
            try
            {
                foreach (Attachment attachment in arrayList)
                {
                    totalMailSize += attachment.AsArray.Length;
                }
            }
            catch (Exception ex)
            {

            }
            return totalMailSize;
        }

        /// <summary>
        /// Writes one appointment along the same path as ExportMail, but with no AddFolder call, no
        /// EML conversion, no temp-file cleanup and no size or date filter. The Complete report
        /// uses status code 4 for a calendar success instead of 2.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private  void ExportCalender(AppointmentItem calendarObject)
        {
            CreateParams ObjCreateParams = null;
            Folder f_objFolder = null;
            bool f_isSuccessInAddingItem = false;
            try
            {
                ObjCreateParams = new CreateParams();
                ObjCreateParams.objGenericMsgItem = calendarObject;
                if (ExportProgress.Writer == RalteVik.Models.Writers.PST || ExportProgress.Writer == RalteVik.Models.Writers.Office365EWSWriter)
                {
                    ObjCreateParams.DestinationFileNameWithoutExtension = Path.GetFileNameWithoutExtension(ExportProgress.DestinationFileName);
                    ObjCreateParams.ShortFolderPath = this.DestinationFolderPath;
                    ObjCreateParams.TempStorageFolderPath = this.TempPath;
                    if (m_poolFolders != null)
                    {
                        // The folder lookup mirrors the mail path, keyed by the folder ID on
                        // Appointment_ID. A missing ID chain leaves f_objFolder null.
                        if (calendarObject.Appointment_ID != null && calendarObject.Appointment_ID.m_objFolderID != null && !string.IsNullOrEmpty(calendarObject.Appointment_ID.m_objFolderID.m_strFolderID))
                        { m_poolFolders.TryGetValue(calendarObject.Appointment_ID.m_objFolderID.m_strFolderID, out f_objFolder); }
                        // The destination path uses m_folderPath as stored in the pool, with no
                        // renaming for PFC or single-mailbox exports.
                        if (this.DestinationFolderPath != null && f_objFolder != null)
                        {
                            ObjCreateParams.DestinationFolderPath = this.DestinationFolderPath.TrimEnd('\\')
                            + @"\"
                            + ExportProgress.DestinationFileName
                            + @"\"
                            + f_objFolder.m_folderPath.TrimStart('\\');
                        }
                        if (Reader == RalteVik.Models.Readers.OLM)
                        {
                            // For demo exceeding checking
                            if (RalteVik.Models.Common.IsDemoVersion)
                            {
                                // Applies the same per-folder cap as for mail through the shared
                                // m_strTempFolderId and m_DemoCounter, so alternating between mail
                                // and calendar folders also resets the count. This check does not
                                // depend on a resolved folder.
                                if (m_strTempFolderId == null)
                                {
                                    m_strTempFolderId = calendarObject.Appointment_ID.m_objFolderID.m_strFolderID;
                                }
                                if (m_strTempFolderId != calendarObject.Appointment_ID.m_objFolderID.m_strFolderID)
                                {
                                    m_strTempFolderId = calendarObject.Appointment_ID.m_objFolderID.m_strFolderID;
                                    m_DemoCounter = 0;
                                }
                                if (m_DemoCounter >= 10)
                                {
                                    return;
                                }
                            }
                        }
                        // Unlike mail, this fallback path runs even when no folder was found, and
                        // it always uses the appointment's own FolderPath.
                        if (string.IsNullOrEmpty(calendarObject.AbsoluteFilePath))
                        {
                            if (!string.IsNullOrEmpty(CurrentFile))
                            {
                                string dirPath = Path.GetDirectoryName(CurrentFile);
                                calendarObject.AbsoluteFilePath = dirPath.TrimEnd('\\') + "\\";
                            }
                            calendarObject.AbsoluteFilePath = calendarObject.AbsoluteFilePath + calendarObject.FolderPath.TrimStart('\\').TrimEnd('\\') + "\\" + calendarObject.Subject;
                        }
                    }
                }
                // As with mail, a true result from StopExportIfDemo means nothing is written and
                // no counter moves.
                if (!StopExportIfDemo())
                {
                    if (f_objFolder != null)
                    {
                        if (ExportProgress.Writer == RalteVik.Models.Writers.PST)
                        {
                            if (AddPstItem(f_objFolder, ObjCreateParams))
                                f_isSuccessInAddingItem = true;
                        }
                        else if (ExportProgress.Writer == RalteVik.Models.Writers.Office365EWSWriter)
                        {
                            // The connection check, OLM path normalization and UI-thread pause
                            // behave as on the Office 365 mail path.
                            if (m_objDestinationForm.InternetConnectionCheck())
                            {
                                if(Reader==RalteVik.Models.Readers.OLM)
                                {
                                    f_objFolder.m_folderPath = f_objFolder.m_folderPath.TrimStart('\\');
                                    f_objFolder.m_folderPath = "\\" + f_objFolder.m_folderPath;
                                    f_objFolder.m_folderPath = f_objFolder.m_folderPath.TrimEnd('\\');
                                }
                                if (m_MailBoxWriterObj.AddItem(f_objFolder, ObjCreateParams))
                                    f_isSuccessInAddingItem = true;
                            }
                            else
                            {
                                if (this.InvokeRequired)
                                {
                                    this.Invoke(new MethodInvoker(delegate { PlayPauseExport(); }));
                                }
                            }
                        }
                        
                        // A success raises the calendar counters and the per-folder demo counter
                        // read by the cap above.
                        if (f_isSuccessInAddingItem)
                        {
                                scal_counter++;
                                DEMO_scal_counter++;
                                m_DemoCounter++;
                                if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                                {
                                    int totalExportedItems = sm_counter + scal_counter + scontc_counter + stsk_counter + sjournl_counter + snotes_counter;
                                    UpdateColumnStatus(totalExportedItems, m_UniqueId, 1, null);
                                }
                                else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                                    UpdateColumnStatus(scal_counter, m_UniqueId, 2, null);
                                 else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                                  UpdateColumnStatus(scal_counter, m_UniqueId, 4, null);
                        }
                        else
                        {
                            // Failure codes match mail: 2 with the six-kind failure total for
                            // SingleTier, 3 for DualTierInfo and 0 for Complete, each with the
                            // appointment's path.
                            fcal_counter++;
                            DEMO_fcal_counter++;
                            if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                            {
                                int totalExportedItems = fm_counter + fcal_counter + fcontc_counter + ftsk_counter + fjournl_counter + fnotes_counter;
                                UpdateColumnStatus(totalExportedItems, m_UniqueId, 2, calendarObject.AbsoluteFilePath);
                            }
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                                UpdateColumnStatus(fcal_counter, m_UniqueId, 3, calendarObject.AbsoluteFilePath);
                            else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                                UpdateColumnStatus(fcal_counter, m_UniqueId, 0, calendarObject.AbsoluteFilePath);
                        }
                    }
                    else
                    {
                        // Reached when no folder was resolved, including every writer other than
                        // PST and Office 365 EWS. It is reported like a failed write.
                        fcal_counter++;
                        DEMO_fcal_counter++;
                        if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                        {
                            int totalExportedItems = fm_counter + fcal_counter + fcontc_counter + ftsk_counter + fjournl_counter + fnotes_counter;
                            UpdateColumnStatus(totalExportedItems, m_UniqueId, 2, calendarObject.AbsoluteFilePath);
                        }
                        else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.DualTierInfo)
                            UpdateColumnStatus(fcal_counter, m_UniqueId, 3, calendarObject.AbsoluteFilePath);
                        else if (ApplicationSettingInfo.ReportTypeInfo == ReportType.Complete)
                            UpdateColumnStatus(fcal_counter, m_UniqueId, 0, calendarObject.AbsoluteFilePath);
                    }
                }

                // Unlike ExportMail, this progress update sits outside the StopExportIfDemo check,
                // so it runs even when the demo stop skipped the write. The early OLM demo return
                // still skips it.
                if (ApplicationSettingInfo.ReportTypeInfo == ReportType.SingleTier)
                {
                    int totalExportedItems = sm_counter + scal_counter + scontc_counter + stsk_counter + sjournl_counter + snotes_counter;
                    float percentage = CalculatePercentage_Filewise(totalExportedItems);
                    UpdateProgressbar(percentage);
                }
                StopExportIfDemo();
            }
            catch (Exception ex)
            {
                m_LogObj.LogError("Export_Progress", "ExportCalender", ex);
            }
        }
    }
}
