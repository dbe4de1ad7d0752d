/*
 * A WinForms user control that shows the notification settings kept in config.xml, in the
 * application's base folder, and saves edits back to that file. The Load handler builds the config
 * path, creates the logger, reads the file, and fills the method and event check boxes, the
 * log-level combo box and the event file text boxes. The Apply handler reads the file again,
 * overwrites only these fields from the controls, writes it back, and reports the result in a
 * message box. Apply uses the path and logger set in Load, so Load must have run first. The Exit
 * handler closes the main form, and the browse handler only fills the file-name text box.
 */
using System;
using System.Windows.Forms;
using Ingenious.LoggerLibrary;
using System.Reflection;

namespace LoginReportLiteConsole
{
    public partial class UserCtrlNotification : UserControl
    {
        /// <summary>
        /// Created in the Load handler and used only when saving the config fails.
        /// </summary>
        Logger logger = null;
        /// <summary>
        /// Set once in the Load handler; the Apply handler reads and writes the same file through
        /// this path.
        /// </summary>
        string strConfigFileName = string.Empty;

        public UserCtrlNotification()
        {
            InitializeComponent();
        }
        /// <summary>
        /// ローダー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserCtrlNotification_Load(object sender, EventArgs e)
        {
            // The helper object reads the config file here; its log level is set to ERROR before
            // it is used.
            LoginReportLiteService.FunctionLibrary fl = new LoginReportLiteService.FunctionLibrary();

            // ログレベルを設定
            fl.SetLogLevel(LogLevel.ERROR);

            // ApplicationBase may end without a directory separator, so the paths are built with
            // Path.Combine.
            string strCurrentPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            strConfigFileName = System.IO.Path.Combine(strCurrentPath, "config.xml");

            // ログファイルフルパス
            string strLogFileFullName = System.IO.Path.Combine(strCurrentPath, @"Logs\LoginReportLiteConsole.log");

            // ログ生成初期化
            logger = new Logger();
            if (logger != null)
            {
                // Errors are written to Logs\LoginReportLiteConsole.log under the application base
                // folder, and only at ERROR level.
                logger.strLogFileName = strLogFileFullName;
                logger.logLevel = LogLevel.ERROR;
            }

            //　ユーザごと設定ファイルを読み込み、各設定値を取得
            LoginReportLiteService.xmlLoginReportLiteConfig xmlConfig = 
                fl.ReadConfig<LoginReportLiteService.xmlLoginReportLiteConfig>(strConfigFileName);

            // Both values are bit sets, and each check box below tests one constant with a bitwise
            // AND. For example, a method value equal to REPORT_METHOD_EVENTLOG +
            // REPORT_METHOD_FILE checks the event and file boxes and leaves the mail box clear.
            int intNotificationMethod = xmlConfig.config.intNotificationMethod;
            int intNotificationEvent = xmlConfig.config.intNotificationEvent;

            // The stored level picks the combo box entry once the entries have been added further
            // down.
            LogLevel systemLogLevel = xmlConfig.config.enumSystemLogLevel;
            if ((intNotificationMethod & LoginReportLiteService.Constants.REPORT_METHOD_EVENTLOG) != 0)
            {
                chkbNotificationEvent.Checked = true;
            }
            else
            {
                chkbNotificationEvent.Checked = false;
            }
            if ((intNotificationMethod & LoginReportLiteService.Constants.REPORT_METHOD_MAIL) != 0)
            {
                chkbNotificationMail.Checked = true;
            }
            else
            {
                chkbNotificationMail.Checked = false;
            }
            if ((intNotificationMethod & LoginReportLiteService.Constants.REPORT_METHOD_FILE) != 0)
            {
                chkbNotificationFile.Checked = true;
            }
            else
            {
                chkbNotificationFile.Checked = false;
            }
            if ((intNotificationEvent & LoginReportLiteService.Constants.REPORT_EVENT_LOGON) != 0)
            {
                chkbEventLogon.Checked = true;
            }
            else
            {
                chkbEventLogon.Checked = false;
            }
            if ((intNotificationEvent & LoginReportLiteService.Constants.REPORT_EVENT_LOGOFF) != 0)
            {
                chkbEventLogoff.Checked = true;
            }
            else
            {
                chkbEventLogoff.Checked = false;
            }
            if ((intNotificationEvent & LoginReportLiteService.Constants.REPORT_EVENT_SESSIONDISCONNECT) != 0)
            {
                chkbEventSessionDisconnect.Checked = true;
            }
            else
            {
                chkbEventSessionDisconnect.Checked = false;
            }
            if ((intNotificationEvent & LoginReportLiteService.Constants.REPORT_EVENT_SESSIONRECONNECT) != 0)
            {
                chkbEventSessionReconnect.Checked = true;
            }
            else
            {
                chkbEventSessionReconnect.Checked = false;
            }
            if ((intNotificationEvent & LoginReportLiteService.Constants.REPORT_EVENT_DISPLAYLOCK) != 0)
            {
                chkbEventDisplayLock.Checked = true;
            }
            else
            {
                chkbEventDisplayLock.Checked = false;
            }
            if ((intNotificationEvent & LoginReportLiteService.Constants.REPORT_EVENT_DISPLAYUNLOCK) != 0)
            {
                chkbEventDisplayUnlock.Checked = true;
            }
            else
            {
                chkbEventDisplayUnlock.Checked = false;
            }
            if ((intNotificationEvent & LoginReportLiteService.Constants.REPORT_EVENT_STARTSCREENSAVER) != 0)
            {
                chkbEventStartScreenSaver.Checked = true;
            }
            else
            {
                chkbEventStartScreenSaver.Checked = false;
            }
            if ((intNotificationEvent & LoginReportLiteService.Constants.REPORT_EVENT_STOPSCREENSAVER) != 0)
            {
                chkbEventStopScreenSaver.Checked = true;
            }
            else
            {
                chkbEventStopScreenSaver.Checked = false;
            }

            // The list is cleared before the four entries are inserted, so a second load does not
            // add duplicate entries. The entry order sets the index that the Apply handler saves.
            cmbSystemLogLevel.Items.Clear();
            cmbSystemLogLevel.Items.Insert(0, "DEBUG");
            cmbSystemLogLevel.Items.Insert(1, "INFORMATION");
            cmbSystemLogLevel.Items.Insert(2, "WARNING");
            cmbSystemLogLevel.Items.Insert(3, "ERROR");
            // DEBUG maps to index 0, INFO to 1, WARN to 2 and ERROR to 3. A level that matches
            // none of these leaves the combo box with no selection.
            if (systemLogLevel == LogLevel.DEBUG)
            {
                cmbSystemLogLevel.SelectedIndex = 0;
            }
            else if (systemLogLevel == LogLevel.INFO)
            {
                cmbSystemLogLevel.SelectedIndex = 1;
            }
            else if (systemLogLevel == LogLevel.WARN)
            {
                cmbSystemLogLevel.SelectedIndex = 2;
            }
            else if (systemLogLevel == LogLevel.ERROR)
            {
                cmbSystemLogLevel.SelectedIndex = 3;
            }

            // Copies the event file path and its delimiter text into the two text boxes.
            txtbEventFileName.Text = xmlConfig.eventLogConfig.strEventLogFileName;
            txtbEventFileDemiliter.Text = xmlConfig.eventLogConfig.strEventLogDemiliter;
        }

      

        /// <summary>
        /// ログイベント登録ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNotificationApply_Click(object sender, EventArgs e)
        {
            // 共通メソッド
            LoginReportLiteService.FunctionLibrary fl = new LoginReportLiteService.FunctionLibrary();

            // The file is read again instead of reusing the object from Load, so fields this
            // control does not edit keep their current stored values when the file is written
            // back.
            LoginReportLiteService.xmlLoginReportLiteConfig xmlConfig = fl.ReadConfig<LoginReportLiteService.xmlLoginReportLiteConfig>(strConfigFileName);

            // Starts from 0, and each checked box adds its constant once. The result is the bit
            // set that the Load handler tests with AND, as long as the constants are separate
            // bits.
            int intNotificationMethod = 0;
            if (chkbNotificationEvent.Checked == true)
            {
                intNotificationMethod += LoginReportLiteService.Constants.REPORT_METHOD_EVENTLOG;
            }
            if (chkbNotificationMail.Checked == true)
            {
                intNotificationMethod += LoginReportLiteService.Constants.REPORT_METHOD_MAIL;
            }
            if (chkbNotificationFile.Checked == true)
            {
                intNotificationMethod += LoginReportLiteService.Constants.REPORT_METHOD_FILE;
            }
            xmlConfig.config.intNotificationMethod = intNotificationMethod;

            // Builds the event bit set the same way. For example, only Logon and Logoff checked
            // gives REPORT_EVENT_LOGON + REPORT_EVENT_LOGOFF, and no boxes checked gives 0.
            int intNotificationEvent = 0;
            if (chkbEventLogon.Checked == true)
            {
                intNotificationEvent += LoginReportLiteService.Constants.REPORT_EVENT_LOGON;
            }
            if (chkbEventLogoff.Checked == true)
            {
                intNotificationEvent += LoginReportLiteService.Constants.REPORT_EVENT_LOGOFF;
            }
            if (chkbEventSessionDisconnect.Checked == true)
            {
                intNotificationEvent += LoginReportLiteService.Constants.REPORT_EVENT_SESSIONDISCONNECT;
            }
            if (chkbEventSessionReconnect.Checked == true)
            {
                intNotificationEvent += LoginReportLiteService.Constants.REPORT_EVENT_SESSIONRECONNECT;
            }
            if (chkbEventDisplayLock.Checked == true)
            {
                intNotificationEvent += LoginReportLiteService.Constants.REPORT_EVENT_DISPLAYLOCK;
            }
            if (chkbEventDisplayUnlock.Checked == true)
            {
                intNotificationEvent += LoginReportLiteService.Constants.REPORT_EVENT_DISPLAYUNLOCK;
            }
            if (chkbEventStartScreenSaver.Checked == true)
            {
                intNotificationEvent += LoginReportLiteService.Constants.REPORT_EVENT_STARTSCREENSAVER;
            }
            if (chkbEventStopScreenSaver.Checked == true)
            {
                intNotificationEvent += LoginReportLiteService.Constants.REPORT_EVENT_STOPSCREENSAVER;
            }
            xmlConfig.config.intNotificationEvent = intNotificationEvent;


            // Both text box values are stored exactly as typed, including empty text.
            xmlConfig.eventLogConfig.strEventLogFileName = txtbEventFileName.Text;
            xmlConfig.eventLogConfig.strEventLogDemiliter = txtbEventFileDemiliter.Text;

            // The selected index is cast straight to LogLevel, so entries 0 to 3 rely on the
            // enum's numeric values being in the same order. With no selection, SelectedIndex is
            // -1 and that value is cast as it is.
            xmlConfig.config.enumSystemLogLevel = (LogLevel)cmbSystemLogLevel.SelectedIndex;


            // WriteConfig reports success as a bool, and that flag decides which message box the
            // user sees.
            bool bRetFlag = fl.WriteConfig<LoginReportLiteService.xmlLoginReportLiteConfig>(xmlConfig, strConfigFileName);

            if (bRetFlag == false)
            {
                // On failure the error is logged with the current method's info, shown in an error
                // box, and the method returns before the success message.
                logger.write(LogLevel.ERROR, fl.GetCurrentFunctionInfo(MethodBase.GetCurrentMethod()), Properties.Resources.ERROR_UPDATE_CONFIG_NOTIFICATION);
                MessageBox.Show(Properties.Resources.ERROR_UPDATE_CONFIG_NOTIFICATION, Properties.Resources.TITLE_ERROR,
                      MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }

            // This message is shown only after WriteConfig has returned true.
            MessageBox.Show(Properties.Resources.SUCCESS_UPDATE_CONFIG_NOTIFICATION, Properties.Resources.TITLE_INFO,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);

        }

        private void btnNotificationExit_Click(object sender, EventArgs e)
        {
            // Closes the main window through its static instance rather than through this
            // control's parent.
            Form1.Form1Instance.Close();
        }

        /// <summary>
        /// 参照ボタンのハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEventFileRef_Click(object sender, EventArgs e)
        {
            // The dialog is used only to pick a path for the event file text box; nothing is
            // opened or created here.
            OpenFileDialog ofd;
            ofd = new OpenFileDialog();

            //上部のパスを表示するテキストボックスにおける表示
            //指定しない（空白）の場合は、現在のディレクトリが表示される
            ofd.InitialDirectory = @"c:\";

            // FilterIndex is 1-based, so index 1 selects the *.log filter first.
            ofd.Filter = "log files (*.log)|*.log|All files (*.*)|*.*";
            ofd.FilterIndex = 1;

            //ダイアログを閉じる前に現在のディレクトリを復元するようにする
            ofd.RestoreDirectory = true;

            //存在しないファイルの名前が指定されても警告を表示しない
            ofd.CheckFileExists = false;

            //存在しないパスが指定されたとき警告を表示する
            ofd.CheckPathExists = true;

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // The chosen path goes only into the text box; it reaches config.xml when Apply is
                // clicked.
                txtbEventFileName.Text = ofd.FileName;
            }


            // Releases the dialog after the result has been read.
            ofd.Dispose();
        }


    }
}
