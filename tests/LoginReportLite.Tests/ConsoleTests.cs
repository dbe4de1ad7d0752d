/*
 * Drives the console's real Form1 and its panel against the config.xml that the Service helper's
 * OnStart wrote. Each test rewrites part of that file through Service.Change, opens a form, pumps
 * messages and then reads or sets controls found by name. Message boxes are modal, so
 * CloseMessageBox closes them from a WinForms timer and reports their caption. The missing-config
 * test moves the shared file away and restores it in finally, because every other test depends on
 * it.
 */
extern alias console;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using console::LoginReportLiteConsole;
using Ingenious.LoggerLibrary;
using LoginReportLiteService;
using Xunit;

namespace LoginReportLite.Tests
{
    /// <summary>The real Form1 and UserCtrlNotification under Xvfb, on the config.xml that the service wrote.</summary>
    public class ConsoleTests
    {
        /// <summary>
        /// Searches all nested controls. Single throws if no control, or more than one, has the
        /// name, so a renamed control fails the test at once.
        /// </summary>
        static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Runs the action, closing from a timer the message box that it shows; returns the box's caption.</summary>
        static string CloseMessageBox(Action action)
        {
            // Stays null if no other form opened while the action ran.
            string caption = null;
            // This WinForms timer ticks on the UI thread, so it fires inside the message box's
            // modal loop while action() is still blocked.
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    // Any open form that is not a Form1 is taken to be the message box.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is Form1));
                    // Until the box appears, the timer keeps ticking every 200 ms.
                    if (box == null) return;
                    timer.Stop();
                    caption = box.Text;
                    box.Close();
                };
                timer.Start();
                action();
            }
            return caption;
        }

        /// <summary>
        /// The config is written before Form1 is constructed, because its Load handler reads the
        /// file. DoEvents then pumps pending messages so the window is fully shown before controls
        /// are read.
        /// </summary>
        static Form1 Open(int method, int events, LogLevel level)
        {
            Service.Change(c =>
            {
                c.config.intNotificationMethod = method;
                c.config.intNotificationEvent = events;
                c.config.enumSystemLogLevel = level;
                c.eventLogConfig.strEventLogFileName = "/tmp/events.log";
                c.eventLogConfig.strEventLogDemiliter = "\t";
            });
            var form = new Form1();
            form.Show();
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void OpenShowsTheConfig()
        {
            // Method 5 is 1|4 and events 3 is 1|2, so the event log and file boxes are checked and
            // mail is not. Lock and unlock are on, while screensaver and logon stay off.
            using (Form1 form = Open(5, 3, LogLevel.WARN))
            {
                Assert.True(Find<CheckBox>(form, "chkbNotificationEvent").Checked);
                Assert.False(Find<CheckBox>(form, "chkbNotificationMail").Checked);
                Assert.True(Find<CheckBox>(form, "chkbNotificationFile").Checked);
                Assert.True(Find<CheckBox>(form, "chkbEventDisplayLock").Checked);
                Assert.True(Find<CheckBox>(form, "chkbEventDisplayUnlock").Checked);
                Assert.False(Find<CheckBox>(form, "chkbEventStartScreenSaver").Checked);
                Assert.False(Find<CheckBox>(form, "chkbEventLogon").Checked);
                // LogLevel.WARN is shown as "WARNING" in the combo box.
                Assert.Equal("WARNING", Find<ComboBox>(form, "cmbSystemLogLevel").Text);
                Assert.Equal("/tmp/events.log", Find<TextBox>(form, "txtbEventFileName").Text);
                Assert.Equal("\t", Find<TextBox>(form, "txtbEventFileDemiliter").Text);
            }
        }

        [Fact]
        public void ApplySavesThePanelAndKeepsTheRest()
        {
            // The panel does not show the mail server, so this field proves that Apply keeps
            // settings outside the panel.
            var before = Service.Change(c => c.smtpMailConfig.strSmtpServer = "mail.example.jp");
            using (Form1 form = Open(1, 1, LogLevel.INFO))
            {
                Find<CheckBox>(form, "chkbNotificationEvent").Checked = false;
                Find<CheckBox>(form, "chkbNotificationMail").Checked = true;
                Find<CheckBox>(form, "chkbEventDisplayLock").Checked = false;
                Find<CheckBox>(form, "chkbEventLogon").Checked = true;
                Find<CheckBox>(form, "chkbEventSessionReconnect").Checked = true;
                Find<ComboBox>(form, "cmbSystemLogLevel").SelectedIndex = 3;
                Find<TextBox>(form, "txtbEventFileName").Text = "/tmp/other.log";
                Find<TextBox>(form, "txtbEventFileDemiliter").Text = ";";

                // Apply shows an "Information" box, which has to be closed before PerformClick
                // returns.
                Assert.Equal("Information", CloseMessageBox(() => Find<Button>(form, "btnNotificationApply").PerformClick()));
            }
            var after = new FunctionLibrary().ReadConfig<xmlLoginReportLiteConfig>(Service.ConfigFile);
            // With the event log unchecked and mail checked, only method bit 2 remains.
            Assert.Equal(2, after.config.intNotificationMethod);
            // Open set events to 1 (DisplayLock); lock was then cleared and Logon (16) and
            // SessionReconnect (128) were set.
            Assert.Equal(16 | 128, after.config.intNotificationEvent);
            // Combo index 3 is saved as LogLevel.ERROR.
            Assert.Equal(LogLevel.ERROR, after.config.enumSystemLogLevel);
            Assert.Equal("/tmp/other.log", after.eventLogConfig.strEventLogFileName);
            Assert.Equal(";", after.eventLogConfig.strEventLogDemiliter);
            Assert.Equal("mail.example.jp", after.smtpMailConfig.strSmtpServer);
            // Compared with the config as it stood before Apply, so Apply must not reset the body
            // or the install stamp.
            Assert.Equal(before.smtpMailConfig.strSmtpBody, after.smtpMailConfig.strSmtpBody);
            Assert.Equal(before.config.strInstallTimeStamp, after.config.strInstallTimeStamp);
        }

        [Fact]
        public void ExitClosesTheWindow()
        {
            // There is no using block here: the Exit button is expected to close, and so dispose,
            // the shown form.
            Form1 form = Open(0, 0, LogLevel.INFO);
            Find<Button>(form, "btnNotificationExit").PerformClick();
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void MissingConfigShowsTheErrorAndCloses()
        {
            string saved = Service.ConfigFile + ".saved";
            // Moves the service's config away so that Load finds no file.
            File.Move(Service.ConfigFile, saved);
            try
            {
                var form = new Form1();
                // Show runs Load, and Load shows the error box; the caption "Error" confirms which
                // box appeared.
                Assert.Equal("Error", CloseMessageBox(() => { form.Show(); Application.DoEvents(); }));
                Assert.True(form.IsDisposed);
            }
            finally
            {
                // Put back even when an assertion fails, because every other test reads this file.
                File.Move(saved, Service.ConfigFile);
            }
        }
    }
}
