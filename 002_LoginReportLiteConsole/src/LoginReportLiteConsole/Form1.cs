/*
 * Opens the console window. On load it looks for config.xml in the application folder. If the file
 * is missing it shows an error and closes the window; otherwise it hosts a UserCtrlNotification
 * panel sized to fit the window.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace LoginReportLiteConsole
{
    /// <summary>
    /// The console's main window. It holds the notification panel, which closes it through
    /// Form1Instance.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// Every constructor call overwrites this, so it refers to the most recently created Form1,
        /// even after that form has closed.
        /// </summary>
        public static Form1 Form1Instance;

        public Form1()
        {
            Form1Instance = this;
            Text = "Login Report Lite";
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Load += new EventHandler(Form1_Load);
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // 設定ファイルはサービスが作成する
            string strConfigFileName = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "config.xml");
            // The console never creates the file itself, so it cannot be used until the service
            // has started at least once.
            if (!File.Exists(strConfigFileName))
            {
                MessageBox.Show(Properties.Resources.ERROR_CONFIG_NOT_EXIST, Properties.Resources.TITLE_ERROR,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
                return;
            }

            UserCtrlNotification userCtrlNotification = new UserCtrlNotification();
            // The window takes the panel's own size before the panel is docked, so Fill stretches
            // it to exactly that size.
            ClientSize = userCtrlNotification.Size;
            userCtrlNotification.Dock = DockStyle.Fill;
            Controls.Add(userCtrlNotification);
        }
    }
}
