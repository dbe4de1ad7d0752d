namespace LoginReportLiteConsole
{
    partial class UserCtrlNotification
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserCtrlNotification));
            this.btnNotificationExit = new System.Windows.Forms.Button();
            this.btnNotificationApply = new System.Windows.Forms.Button();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.chkbNotificationEvent = new System.Windows.Forms.CheckBox();
            this.chkbNotificationMail = new System.Windows.Forms.CheckBox();
            this.chkbNotificationFile = new System.Windows.Forms.CheckBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.chkbEventStartScreenSaver = new System.Windows.Forms.CheckBox();
            this.chkbEventSessionReconnect = new System.Windows.Forms.CheckBox();
            this.chkbEventSessionDisconnect = new System.Windows.Forms.CheckBox();
            this.chkbEventDisplayLock = new System.Windows.Forms.CheckBox();
            this.chkbEventLogoff = new System.Windows.Forms.CheckBox();
            this.chkbEventStopScreenSaver = new System.Windows.Forms.CheckBox();
            this.chkbEventDisplayUnlock = new System.Windows.Forms.CheckBox();
            this.chkbEventLogon = new System.Windows.Forms.CheckBox();
            this.cmbSystemLogLevel = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtbEventFileDemiliter = new System.Windows.Forms.TextBox();
            this.label23 = new System.Windows.Forms.Label();
            this.btnEventFileRef = new System.Windows.Forms.Button();
            this.txtbEventFileName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox6.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnNotificationExit
            // 
            resources.ApplyResources(this.btnNotificationExit, "btnNotificationExit");
            this.btnNotificationExit.Name = "btnNotificationExit";
            this.btnNotificationExit.UseVisualStyleBackColor = true;
            this.btnNotificationExit.Click += new System.EventHandler(this.btnNotificationExit_Click);
            // 
            // btnNotificationApply
            // 
            resources.ApplyResources(this.btnNotificationApply, "btnNotificationApply");
            this.btnNotificationApply.Name = "btnNotificationApply";
            this.btnNotificationApply.UseVisualStyleBackColor = true;
            this.btnNotificationApply.Click += new System.EventHandler(this.btnNotificationApply_Click);
            // 
            // groupBox6
            // 
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Controls.Add(this.groupBox3);
            this.groupBox6.Controls.Add(this.groupBox4);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.chkbNotificationEvent);
            this.groupBox3.Controls.Add(this.chkbNotificationMail);
            this.groupBox3.Controls.Add(this.chkbNotificationFile);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // chkbNotificationEvent
            // 
            resources.ApplyResources(this.chkbNotificationEvent, "chkbNotificationEvent");
            this.chkbNotificationEvent.Name = "chkbNotificationEvent";
            this.chkbNotificationEvent.UseVisualStyleBackColor = true;
            // 
            // chkbNotificationMail
            // 
            resources.ApplyResources(this.chkbNotificationMail, "chkbNotificationMail");
            this.chkbNotificationMail.Name = "chkbNotificationMail";
            this.chkbNotificationMail.UseVisualStyleBackColor = true;
            // 
            // chkbNotificationFile
            // 
            resources.ApplyResources(this.chkbNotificationFile, "chkbNotificationFile");
            this.chkbNotificationFile.Name = "chkbNotificationFile";
            this.chkbNotificationFile.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.chkbEventStartScreenSaver);
            this.groupBox4.Controls.Add(this.chkbEventSessionReconnect);
            this.groupBox4.Controls.Add(this.chkbEventSessionDisconnect);
            this.groupBox4.Controls.Add(this.chkbEventDisplayLock);
            this.groupBox4.Controls.Add(this.chkbEventLogoff);
            this.groupBox4.Controls.Add(this.chkbEventStopScreenSaver);
            this.groupBox4.Controls.Add(this.chkbEventDisplayUnlock);
            this.groupBox4.Controls.Add(this.chkbEventLogon);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // chkbEventStartScreenSaver
            // 
            resources.ApplyResources(this.chkbEventStartScreenSaver, "chkbEventStartScreenSaver");
            this.chkbEventStartScreenSaver.Name = "chkbEventStartScreenSaver";
            this.chkbEventStartScreenSaver.UseVisualStyleBackColor = true;
            // 
            // chkbEventSessionReconnect
            // 
            resources.ApplyResources(this.chkbEventSessionReconnect, "chkbEventSessionReconnect");
            this.chkbEventSessionReconnect.Name = "chkbEventSessionReconnect";
            this.chkbEventSessionReconnect.UseVisualStyleBackColor = true;
            // 
            // chkbEventSessionDisconnect
            // 
            resources.ApplyResources(this.chkbEventSessionDisconnect, "chkbEventSessionDisconnect");
            this.chkbEventSessionDisconnect.Name = "chkbEventSessionDisconnect";
            this.chkbEventSessionDisconnect.UseVisualStyleBackColor = true;
            // 
            // chkbEventDisplayLock
            // 
            resources.ApplyResources(this.chkbEventDisplayLock, "chkbEventDisplayLock");
            this.chkbEventDisplayLock.Name = "chkbEventDisplayLock";
            this.chkbEventDisplayLock.UseVisualStyleBackColor = true;
            // 
            // chkbEventLogoff
            // 
            resources.ApplyResources(this.chkbEventLogoff, "chkbEventLogoff");
            this.chkbEventLogoff.Name = "chkbEventLogoff";
            this.chkbEventLogoff.UseVisualStyleBackColor = true;
            // 
            // chkbEventStopScreenSaver
            // 
            resources.ApplyResources(this.chkbEventStopScreenSaver, "chkbEventStopScreenSaver");
            this.chkbEventStopScreenSaver.Name = "chkbEventStopScreenSaver";
            this.chkbEventStopScreenSaver.UseVisualStyleBackColor = true;
            // 
            // chkbEventDisplayUnlock
            // 
            resources.ApplyResources(this.chkbEventDisplayUnlock, "chkbEventDisplayUnlock");
            this.chkbEventDisplayUnlock.Name = "chkbEventDisplayUnlock";
            this.chkbEventDisplayUnlock.UseVisualStyleBackColor = true;
            // 
            // chkbEventLogon
            // 
            resources.ApplyResources(this.chkbEventLogon, "chkbEventLogon");
            this.chkbEventLogon.Name = "chkbEventLogon";
            this.chkbEventLogon.UseVisualStyleBackColor = true;
            // 
            // cmbSystemLogLevel
            // 
            resources.ApplyResources(this.cmbSystemLogLevel, "cmbSystemLogLevel");
            this.cmbSystemLogLevel.FormattingEnabled = true;
            this.cmbSystemLogLevel.Name = "cmbSystemLogLevel";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.cmbSystemLogLevel);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.txtbEventFileDemiliter);
            this.groupBox2.Controls.Add(this.label23);
            this.groupBox2.Controls.Add(this.btnEventFileRef);
            this.groupBox2.Controls.Add(this.txtbEventFileName);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // txtbEventFileDemiliter
            // 
            resources.ApplyResources(this.txtbEventFileDemiliter, "txtbEventFileDemiliter");
            this.txtbEventFileDemiliter.Name = "txtbEventFileDemiliter";
            // 
            // label23
            // 
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            // 
            // btnEventFileRef
            // 
            resources.ApplyResources(this.btnEventFileRef, "btnEventFileRef");
            this.btnEventFileRef.Name = "btnEventFileRef";
            this.btnEventFileRef.UseVisualStyleBackColor = true;
            this.btnEventFileRef.Click += new System.EventHandler(this.btnEventFileRef_Click);
            // 
            // txtbEventFileName
            // 
            resources.ApplyResources(this.txtbEventFileName, "txtbEventFileName");
            this.txtbEventFileName.Name = "txtbEventFileName";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // UserCtrlNotification
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnNotificationExit);
            this.Controls.Add(this.btnNotificationApply);
            this.Controls.Add(this.groupBox6);
            this.Name = "UserCtrlNotification";
            this.Load += new System.EventHandler(this.UserCtrlNotification_Load);
            this.groupBox6.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnNotificationExit;
        private System.Windows.Forms.Button btnNotificationApply;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.ComboBox cmbSystemLogLevel;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox chkbNotificationMail;
        private System.Windows.Forms.CheckBox chkbNotificationFile;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.CheckBox chkbEventStartScreenSaver;
        private System.Windows.Forms.CheckBox chkbEventSessionReconnect;
        private System.Windows.Forms.CheckBox chkbEventSessionDisconnect;
        private System.Windows.Forms.CheckBox chkbEventDisplayLock;
        private System.Windows.Forms.CheckBox chkbEventLogoff;
        private System.Windows.Forms.CheckBox chkbEventStopScreenSaver;
        private System.Windows.Forms.CheckBox chkbEventDisplayUnlock;
        private System.Windows.Forms.CheckBox chkbEventLogon;
        private System.Windows.Forms.CheckBox chkbNotificationEvent;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox txtbEventFileDemiliter;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Button btnEventFileRef;
        private System.Windows.Forms.TextBox txtbEventFileName;
        private System.Windows.Forms.Label label2;
    }
}
