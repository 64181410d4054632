namespace RecordingServerLogCrawler
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button _connectButton;
        private IPAddressControlLib.IPAddressControl _videoServerIP;
        private System.Windows.Forms.Button _exitButton;
        private System.Windows.Forms.Button _refreshButton;
        private System.Windows.Forms.Label _serverVersion;
        private System.Windows.Forms.Button _clearButton;
        private System.Windows.Forms.Button _stopAllRecordingsButton;
        private System.Windows.Forms.Label _recorderCount;
        private System.Windows.Forms.Button _sendReportButton;
        private System.Windows.Forms.RichTextBox _logBox;
        private System.Windows.Forms.Button _saveLog;
        private System.Windows.Forms.TabControl _mainTab;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.GroupBox _logGroup;
        private System.Windows.Forms.GroupBox _recordingGroup;
        private System.Windows.Forms.ListView _statusList;
        private System.Windows.Forms.ColumnHeader SenderIP;
        private System.Windows.Forms.ColumnHeader Filename;
        private System.Windows.Forms.ColumnHeader Frame;
        private System.Windows.Forms.ColumnHeader FPS;
        private System.Windows.Forms.ColumnHeader VideoSize;
        private System.Windows.Forms.ColumnHeader Bitrate;
        private System.Windows.Forms.ColumnHeader StartDelay;
        private System.Windows.Forms.ColumnHeader RecorderID;
        private System.Windows.Forms.ColumnHeader Duration;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this._connectButton = new System.Windows.Forms.Button();
            this._videoServerIP = new IPAddressControlLib.IPAddressControl();
            this._exitButton = new System.Windows.Forms.Button();
            this._refreshButton = new System.Windows.Forms.Button();
            this._serverVersion = new System.Windows.Forms.Label();
            this._clearButton = new System.Windows.Forms.Button();
            this._stopAllRecordingsButton = new System.Windows.Forms.Button();
            this._recorderCount = new System.Windows.Forms.Label();
            this._sendReportButton = new System.Windows.Forms.Button();
            this._logBox = new System.Windows.Forms.RichTextBox();
            this._saveLog = new System.Windows.Forms.Button();
            this._mainTab = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this._statusList = new System.Windows.Forms.ListView();
            this.SenderIP = new System.Windows.Forms.ColumnHeader();
            this.Filename = new System.Windows.Forms.ColumnHeader();
            this.Frame = new System.Windows.Forms.ColumnHeader();
            this.FPS = new System.Windows.Forms.ColumnHeader();
            this.VideoSize = new System.Windows.Forms.ColumnHeader();
            this.Bitrate = new System.Windows.Forms.ColumnHeader();
            this.StartDelay = new System.Windows.Forms.ColumnHeader();
            this._logGroup = new System.Windows.Forms.GroupBox();
            this._recordingGroup = new System.Windows.Forms.GroupBox();
            this.RecorderID = new System.Windows.Forms.ColumnHeader();
            this.Duration = new System.Windows.Forms.ColumnHeader();
            this._mainTab.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this._logGroup.SuspendLayout();
            this._recordingGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // _connectButton
            // 
            this._connectButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._connectButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._connectButton.Location = new System.Drawing.Point(899, 38);
            this._connectButton.Name = "_connectButton";
            this._connectButton.Size = new System.Drawing.Size(87, 23);
            this._connectButton.TabIndex = 1;
            this._connectButton.Text = "Connect";
            this._connectButton.UseVisualStyleBackColor = true;
            this._connectButton.Click += new System.EventHandler(this.ConnectButtonClick);
            // 
            // _videoServerIP
            // 
            this._videoServerIP.AllowInternalTab = false;
            this._videoServerIP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._videoServerIP.AutoHeight = true;
            this._videoServerIP.BackColor = System.Drawing.SystemColors.Window;
            this._videoServerIP.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._videoServerIP.Cursor = System.Windows.Forms.Cursors.IBeam;
            this._videoServerIP.Location = new System.Drawing.Point(899, 12);
            this._videoServerIP.MinimumSize = new System.Drawing.Size(87, 20);
            this._videoServerIP.Name = "_videoServerIP";
            this._videoServerIP.ReadOnly = false;
            this._videoServerIP.Size = new System.Drawing.Size(87, 20);
            this._videoServerIP.TabIndex = 0;
            this._videoServerIP.Text = "0.0.0.0";
            this._videoServerIP.KeyDown += new System.Windows.Forms.KeyEventHandler(this.VideoServerIPKeyDown);
            // 
            // _exitButton
            // 
            this._exitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._exitButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._exitButton.Location = new System.Drawing.Point(899, 448);
            this._exitButton.Name = "_exitButton";
            this._exitButton.Size = new System.Drawing.Size(87, 23);
            this._exitButton.TabIndex = 4;
            this._exitButton.Text = "Exit";
            this._exitButton.UseVisualStyleBackColor = true;
            this._exitButton.Click += new System.EventHandler(this.ExitButtonClick);
            // 
            // _refreshButton
            // 
            this._refreshButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._refreshButton.Enabled = false;
            this._refreshButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._refreshButton.Location = new System.Drawing.Point(6, 19);
            this._refreshButton.Name = "_refreshButton";
            this._refreshButton.Size = new System.Drawing.Size(75, 23);
            this._refreshButton.TabIndex = 2;
            this._refreshButton.Text = "Refresh";
            this._refreshButton.UseVisualStyleBackColor = true;
            this._refreshButton.Click += new System.EventHandler(this.RefreshButtonClick);
            // 
            // _serverVersion
            // 
            this._serverVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._serverVersion.Location = new System.Drawing.Point(899, 411);
            this._serverVersion.Name = "_serverVersion";
            this._serverVersion.Size = new System.Drawing.Size(87, 33);
            this._serverVersion.TabIndex = 6;
            this._serverVersion.Text = "Server Version:";
            this._serverVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // _clearButton
            // 
            this._clearButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._clearButton.Enabled = false;
            this._clearButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._clearButton.Location = new System.Drawing.Point(6, 48);
            this._clearButton.Name = "_clearButton";
            this._clearButton.Size = new System.Drawing.Size(75, 23);
            this._clearButton.TabIndex = 3;
            this._clearButton.Text = "Clear";
            this._clearButton.UseVisualStyleBackColor = true;
            this._clearButton.Click += new System.EventHandler(this.ClearButtonClick);
            // 
            // _stopAllRecordingsButton
            // 
            this._stopAllRecordingsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._stopAllRecordingsButton.Enabled = false;
            this._stopAllRecordingsButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._stopAllRecordingsButton.Location = new System.Drawing.Point(6, 19);
            this._stopAllRecordingsButton.Name = "_stopAllRecordingsButton";
            this._stopAllRecordingsButton.Size = new System.Drawing.Size(75, 23);
            this._stopAllRecordingsButton.TabIndex = 7;
            this._stopAllRecordingsButton.Text = "Stop All";
            this._stopAllRecordingsButton.UseVisualStyleBackColor = true;
            this._stopAllRecordingsButton.Click += new System.EventHandler(this.StopAllRecordingsButtonClick);
            // 
            // _recorderCount
            // 
            this._recorderCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._recorderCount.Location = new System.Drawing.Point(6, 49);
            this._recorderCount.Name = "_recorderCount";
            this._recorderCount.Size = new System.Drawing.Size(75, 27);
            this._recorderCount.TabIndex = 8;
            this._recorderCount.Text = "Recorder: 0";
            this._recorderCount.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
             // 
            // _sendReportButton
            // 
            this._sendReportButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._sendReportButton.Enabled = false;
            this._sendReportButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._sendReportButton.Location = new System.Drawing.Point(6, 77);
            this._sendReportButton.Name = "_sendReportButton";
            this._sendReportButton.Size = new System.Drawing.Size(75, 23);
            this._sendReportButton.TabIndex = 9;
            this._sendReportButton.Text = "Send Report";
            this._sendReportButton.UseVisualStyleBackColor = true;
            this._sendReportButton.Click += new System.EventHandler(this.SendReportButtonClick);
             // 
            // _logBox
            // 
            this._logBox.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this._logBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._logBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._logBox.Location = new System.Drawing.Point(3, 3);
            this._logBox.Margin = new System.Windows.Forms.Padding(0);
            this._logBox.Name = "_logBox";
            this._logBox.ReadOnly = true;
            this._logBox.Size = new System.Drawing.Size(866, 447);
            this._logBox.TabIndex = 10;
            this._logBox.Text = "";
            this._logBox.WordWrap = false;
            // 
            // _saveLog
            // 
            this._saveLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._saveLog.Enabled = false;
            this._saveLog.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._saveLog.Location = new System.Drawing.Point(6, 106);
            this._saveLog.Name = "_saveLog";
            this._saveLog.Size = new System.Drawing.Size(75, 23);
            this._saveLog.TabIndex = 11;
            this._saveLog.Text = "Save Log";
            this._saveLog.UseVisualStyleBackColor = true;
            this._saveLog.Click += new System.EventHandler(this.SaveLogButtonClick);
            //
            // _mainTab
            // 
            this._mainTab.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._mainTab.Controls.Add(this.tabPage1);
            this._mainTab.Controls.Add(this.tabPage2);
            this._mainTab.Location = new System.Drawing.Point(0, 0);
            this._mainTab.Margin = new System.Windows.Forms.Padding(0);
            this._mainTab.Name = "_mainTab";
            this._mainTab.Padding = new System.Drawing.Point(0, 0);
            this._mainTab.SelectedIndex = 0;
            this._mainTab.Size = new System.Drawing.Size(880, 479);
            this._mainTab.TabIndex = 12;
            this._mainTab.SelectedIndexChanged += new System.EventHandler(this._mainTab_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this._logBox);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(872, 453);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Log";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this._statusList);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(872, 453);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Recordings";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // _statusList
            // 
            this._statusList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._statusList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.SenderIP,
            this.Filename,
            this.Frame,
            this.FPS,
            this.VideoSize,
            this.Bitrate,
            this.StartDelay,
            this.RecorderID,
            this.Duration});
            this._statusList.Dock = System.Windows.Forms.DockStyle.Fill;
            this._statusList.FullRowSelect = true;
            this._statusList.GridLines = true;
            this._statusList.Location = new System.Drawing.Point(3, 3);
            this._statusList.Margin = new System.Windows.Forms.Padding(0);
            this._statusList.Name = "_statusList";
            this._statusList.Size = new System.Drawing.Size(866, 447);
            this._statusList.TabIndex = 12;
            this._statusList.UseCompatibleStateImageBehavior = false;
            this._statusList.View = System.Windows.Forms.View.Details;

            // 
            // SenderIP
            // 
            this.SenderIP.DisplayIndex = 1;
            this.SenderIP.Text = "Sender IP";
            this.SenderIP.Width = 83;
            // 
            // Filename
            // 
            this.Filename.DisplayIndex = 2;
            this.Filename.Text = "Filename";
            this.Filename.Width = 242;
            // 
            // Frame
            // 
            this.Frame.DisplayIndex = 3;
            this.Frame.Text = "Frame";
            this.Frame.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // FPS
            // 
            this.FPS.DisplayIndex = 4;
            this.FPS.Text = "FPS";
            this.FPS.Width = 47;
            // 
            // VideoSize
            // 
            this.VideoSize.DisplayIndex = 5;
            this.VideoSize.Text = "Size";
            this.VideoSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.VideoSize.Width = 100;
            // 
            // Bitrate
            // 
            this.Bitrate.DisplayIndex = 6;
            this.Bitrate.Text = "Bitrate";
            this.Bitrate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // StartDelay
            // 
            this.StartDelay.DisplayIndex = 8;
            this.StartDelay.Text = "Start Delay";
            this.StartDelay.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.StartDelay.Width = 80;
            // 
            // _logGroup
            // 
            this._logGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._logGroup.Controls.Add(this._refreshButton);
            this._logGroup.Controls.Add(this._clearButton);
            this._logGroup.Controls.Add(this._saveLog);
            this._logGroup.Controls.Add(this._sendReportButton);
            this._logGroup.Location = new System.Drawing.Point(899, 92);
            this._logGroup.Name = "_logGroup";
            this._logGroup.Size = new System.Drawing.Size(87, 136);
            this._logGroup.TabIndex = 13;
            this._logGroup.TabStop = false;
            this._logGroup.Text = "Log";
            // 
            // _recordingGroup
            // 
            this._recordingGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._recordingGroup.Controls.Add(this._stopAllRecordingsButton);
            this._recordingGroup.Controls.Add(this._recorderCount);
            this._recordingGroup.Location = new System.Drawing.Point(899, 280);
            this._recordingGroup.Name = "_recordingGroup";
            this._recordingGroup.Size = new System.Drawing.Size(87, 79);
            this._recordingGroup.TabIndex = 14;
            this._recordingGroup.TabStop = false;
            this._recordingGroup.Text = "Recording";
            this._recordingGroup.Visible = false;
            // 
            // RecorderID
            // 
            this.RecorderID.DisplayIndex = 0;
            this.RecorderID.Text = "Recorder ID";
            this.RecorderID.Width = 80;
            // 
            // Duration
            // 
            this.Duration.DisplayIndex = 7;
            this.Duration.Text = "Duration";
            this.Duration.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.Duration.Width = 87;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(998, 483);
            this.Controls.Add(this._recordingGroup);
            this.Controls.Add(this._logGroup);
            this.Controls.Add(this._mainTab);
            this.Controls.Add(this._serverVersion);
            this.Controls.Add(this._exitButton);
            this.Controls.Add(this._videoServerIP);
            this.Controls.Add(this._connectButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(500, 400);
            this.Name = "MainForm";
            this.Text = "Log Crawler";
            this._mainTab.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this._logGroup.ResumeLayout(false);
            this._recordingGroup.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
