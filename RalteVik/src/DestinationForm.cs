/*
 * Collects where an export goes, either a PST file path or an Exchange logon, and turns the user's
 * choice into a ready ExportProgress window. Controls are stacked top to bottom by
 * Office365WSWriterPanel.AddRow, which returns the next free row top, so each call chains from the
 * one before. On Export, CreateExport checks the PST fields or logs on to the mailbox, sets the
 * static ExportProgress.Writer (and, for PST, DestinationFileName), then builds the progress
 * window with exactly one of its two writers non-null. This form is hidden rather than closed
 * while the export runs, because the progress window keeps a reference to it and calls its network
 * check, and it closes when the progress window closes.
 */
using System;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using TORTEZA.ExchangeEwsWriter;
using TORTEZA.Writer.SysWriterCommon;

namespace RalteVik
{
    /// <summary>
    /// The destination screen: a PST file, or an Exchange / Office 365 mailbox.
    /// </summary>
    public class DestinationForm : Form
    {
        /// <summary>
        /// Source file path; ExportProgress copies it at construction as the file to read and as
        /// the name in its status grid.
        /// </summary>
        public string CurrentFile;
        /// <summary>
        /// Both radio buttons are added straight to the form, so WinForms keeps exactly one of them
        /// checked; the panel's controls sit in another container and do not join that group.
        /// </summary>
        internal RadioButton RB_PST = new RadioButton();
        internal RadioButton RB_Exchange = new RadioButton();
        internal TextBox TB_DestinationFolder = new TextBox();
        internal TextBox TB_FileName = new TextBox();
        /// <summary>
        /// Holds the Exchange fields and the date pickers; ExportProgress reads DTP_FromDate and
        /// DTP_ToDate from this panel whichever destination is chosen.
        /// </summary>
        internal Office365WSWriterPanel objDestinationForm_Office365WSWriter = new Office365WSWriterPanel();
        internal Label LBL_Message = new Label();
        private Button BTN_Export = new Button();

        public DestinationForm(string p_strCurrentFile)
        {
            CurrentFile = p_strCurrentFile;
            Text = "RalteVik - " + System.IO.Path.GetFileName(p_strCurrentFile);
            ClientSize = new Size(470, 560);
            RB_PST.Text = "PST file";
            RB_PST.Checked = true;
            RB_Exchange.Text = "Exchange / Office 365";
            // Rows are 30 px apart starting at 10: PST radio at 10, folder at 40, file name at 70,
            // Exchange radio at 100, so the panel is placed at 130.
            int y = Office365WSWriterPanel.AddRow(this, 10, RB_PST, null);
            y = Office365WSWriterPanel.AddRow(this, y, TB_DestinationFolder, "Destination folder");
            y = Office365WSWriterPanel.AddRow(this, y, TB_FileName, "File name");
            y = Office365WSWriterPanel.AddRow(this, y, RB_Exchange, null);
            objDestinationForm_Office365WSWriter.Location = new Point(0, y);
            Controls.Add(objDestinationForm_Office365WSWriter);
            // The panel's height is 11 rows of 30 = 330, so the message sits at 460 and the Export
            // button at 485, inside the 560 client height.
            LBL_Message.SetBounds(10, y + objDestinationForm_Office365WSWriter.Height, 450, 20);
            LBL_Message.ForeColor = Color.DarkRed;
            BTN_Export.SetBounds(370, LBL_Message.Bottom + 5, 90, 27);
            BTN_Export.Text = "Export";
            BTN_Export.Click += BTN_Export_Click;
            Controls.Add(LBL_Message);
            Controls.Add(BTN_Export);
        }

        /// <summary>
        /// Whether a network is available.
        /// </summary>
        public bool InternetConnectionCheck()
        {
            // True when any network interface is up; no server is contacted, so this does not
            // prove the mailbox can be reached.
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// Makes the writer the user chose and logs on; null, with the reason shown, when that fails.
        /// </summary>
        internal ExportProgress CreateExport()
        {
            // Cleared first so a message from an earlier failed attempt does not stay after a
            // later one.
            LBL_Message.Text = "";
            if (RB_PST.Checked)
            {
                // A value made only of spaces counts as missing.
                if (TB_DestinationFolder.Text.Trim() == "" || TB_FileName.Text.Trim() == "")
                {
                    LBL_Message.Text = "Give the destination folder and the file name.";
                    return null;
                }
                // The statics must be set before the window is built, because every item export
                // branches on Writer and builds paths from DestinationFileName.
                ExportProgress.Writer = Models.Writers.PST;
                ExportProgress.DestinationFileName = TB_FileName.Text.Trim();
                // A PST export gets only the file writer; the mailbox writer argument stays null.
                ExportProgress objPstProgress = new ExportProgress(this, new Stubs.PstWriter(), null);
                // Set after construction; it is read only when items are exported, after the
                // window has loaded.
                objPstProgress.DestinationFolderPath = TB_DestinationFolder.Text.Trim();
                return objPstProgress;
            }

            Office365WSWriterPanel objPanel = objDestinationForm_Office365WSWriter;
            ExchangeUserCredentials objCredentials = new ExchangeUserCredentials();
            objCredentials.ExchangeServerIP = objPanel.TB_Server.Text.Trim();
            objCredentials.ExchangeActDirIP = objPanel.TB_DirectoryServer.Text.Trim();
            // The DropDownList style and the preselected value keep SelectedItem an
            // ExchangeVersion, so this cast never meets typed text.
            objCredentials.ExchangeVersion = (ExchangeVersion)objPanel.CMB_Version.SelectedItem;
            objCredentials.UserAdmin.UserName = objPanel.TB_AdminUser.Text.Trim();
            // The password is not trimmed, so leading or trailing spaces stay part of it.
            objCredentials.UserAdmin.Password = objPanel.TB_AdminPassword.Text;
            objCredentials.SamAccountName = objPanel.TB_AccountName.Text.Trim();
            // A blank SMTP address leaves UserSMTPAdd as ExchangeUserCredentials set it.
            if (objPanel.TB_SmtpAddress.Text.Trim() != "")
                objCredentials.UserSMTPAdd = objPanel.TB_SmtpAddress.Text.Trim();
            objCredentials.UseImpersonation = objPanel.CB_Impersonation.Checked;

            // Logon runs here on the UI thread, before any progress window exists, so a failed
            // logon keeps the user on this screen with the reason shown.
            Office365EWSWriter objWriter = new Office365EWSWriter(Program.TempPath, objCredentials.ExchangeServerIP, Program.LogObj);
            if (!objWriter.LogOn(objCredentials))
            {
                LBL_Message.Text = "Log on failed: check the server, the user and the password.";
                return null;
            }
            ExportProgress.Writer = Models.Writers.Office365EWSWriter;
            return new ExportProgress(this, null, objWriter);
        }

        private void BTN_Export_Click(object sender, EventArgs e)
        {
            ExportProgress objProgress = CreateExport();
            // A null result means the reason is already in LBL_Message, so nothing else happens.
            if (objProgress == null)
                return;
            Hide();
            // Closing the progress window closes this hidden form too; it stays alive until then
            // because the export calls InternetConnectionCheck on it.
            objProgress.FormClosed += delegate { Close(); };
            objProgress.Show();
        }
    }

    /// <summary>
    /// The Exchange / Office 365 part of the destination screen.
    /// </summary>
    public class Office365WSWriterPanel : Panel
    {
        internal TextBox TB_Server = new TextBox();
        internal TextBox TB_DirectoryServer = new TextBox();
        internal ComboBox CMB_Version = new ComboBox();
        internal TextBox TB_AdminUser = new TextBox();
        internal TextBox TB_AdminPassword = new TextBox();
        internal TextBox TB_AccountName = new TextBox();
        internal TextBox TB_SmtpAddress = new TextBox();
        internal CheckBox CB_Impersonation = new CheckBox();
        public CheckBox CB_DateFilter = new CheckBox();
        public DateTimePicker DTP_FromDate = new DateTimePicker();
        public DateTimePicker DTP_ToDate = new DateTimePicker();

        public Office365WSWriterPanel()
        {
            // Every ExchangeVersion value is offered; the DropDownList style set below stops the
            // user from typing anything else.
            foreach (object version in Enum.GetValues(typeof(ExchangeVersion)))
                CMB_Version.Items.Add(version);
            CMB_Version.SelectedItem = ExchangeVersion.Exchange_Server_2013;
            CMB_Version.DropDownStyle = ComboBoxStyle.DropDownList;
            TB_AdminPassword.UseSystemPasswordChar = true;
            CB_Impersonation.Text = "Impersonation";
            CB_DateFilter.Text = "Only items received between";
            // The filter defaults to the past year, up to the picker's default of the current time
            // for DTP_ToDate.
            DTP_FromDate.Value = DateTime.Today.AddYears(-1);
            int y = AddRow(this, 0, TB_Server, "Server (blank: Office 365)");
            y = AddRow(this, y, TB_DirectoryServer, "Directory server");
            y = AddRow(this, y, CMB_Version, "Version");
            y = AddRow(this, y, TB_AdminUser, "Admin user");
            y = AddRow(this, y, TB_AdminPassword, "Password");
            y = AddRow(this, y, TB_AccountName, "Mailbox account name");
            y = AddRow(this, y, TB_SmtpAddress, "Mailbox SMTP address");
            y = AddRow(this, y, CB_Impersonation, null);
            y = AddRow(this, y, CB_DateFilter, null);
            y = AddRow(this, y, DTP_FromDate, "From");
            y = AddRow(this, y, DTP_ToDate, "To");
            // Panel height is the top of the row after the last one: 11 rows × 30 = 330.
            Size = new Size(470, y);
        }

        /// <summary>
        /// Puts p_objControl at p_intTop, after its label when there is one; gives the next row's top.
        /// </summary>
        internal static int AddRow(Control p_objParent, int p_intTop, Control p_objControl, string p_strLabel)
        {
            // With a label, the label sits at x 10, 170 wide, 3 px lower to line up with the
            // control's text, and the control at x 185, 275 wide; without one, the control spans
            // 450 from x 10.
            if (p_strLabel != null)
            {
                Label objLabel = new Label();
                objLabel.Text = p_strLabel;
                objLabel.SetBounds(10, p_intTop + 3, 170, 20);
                p_objParent.Controls.Add(objLabel);
                p_objControl.SetBounds(185, p_intTop, 275, 23);
            }
            else
                p_objControl.SetBounds(10, p_intTop, 450, 23);
            p_objParent.Controls.Add(p_objControl);
            // Each row takes 30 px, 23 for the control and 7 of gap; a row at 130 returns 160.
            return p_intTop + 30;
        }
    }
}
