namespace client_patcher
{
    partial class CPatcher
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CPatcher));
            this.patchButton = new System.Windows.Forms.Button();
            this.bgPatcher = new System.ComponentModel.BackgroundWorker();
            this.localVersion = new System.Windows.Forms.Label();
            this.progressInfo = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel7 = new System.Windows.Forms.Panel();
            this.panel6 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.pInfoLabel = new System.Windows.Forms.Label();
            this.bgIndicator = new System.ComponentModel.BackgroundWorker();
            this.patchPercentLabel = new System.Windows.Forms.Label();
            this.owfProgressControl1 = new Owf.Controls.OwfProgressControl(this.components);
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // patchButton
            // 
            this.patchButton.BackColor = System.Drawing.Color.Orange;
            this.patchButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.patchButton.Enabled = false;
            this.patchButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.patchButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.patchButton.Location = new System.Drawing.Point(667, 512);
            this.patchButton.Name = "patchButton";
            this.patchButton.Size = new System.Drawing.Size(205, 42);
            this.patchButton.TabIndex = 4;
            this.patchButton.Text = "UPDATE";
            this.patchButton.UseVisualStyleBackColor = false;
            this.patchButton.Click += new System.EventHandler(this.patchButton_Click);
            // 
            // bgPatcher
            // 
            this.bgPatcher.WorkerReportsProgress = true;
            this.bgPatcher.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgPatcher_DoWork);
            this.bgPatcher.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgPatcher_ProgressChanged);
            this.bgPatcher.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgPatcher_RunWorkerCompleted);
            // 
            // localVersion
            // 
            this.localVersion.AutoSize = true;
            this.localVersion.BackColor = System.Drawing.Color.Transparent;
            this.localVersion.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.localVersion.ForeColor = System.Drawing.Color.Orange;
            this.localVersion.Location = new System.Drawing.Point(230, 467);
            this.localVersion.Name = "localVersion";
            this.localVersion.Size = new System.Drawing.Size(22, 14);
            this.localVersion.TabIndex = 6;
            this.localVersion.Text = "     ";
            // 
            // progressInfo
            // 
            this.progressInfo.AutoSize = true;
            this.progressInfo.BackColor = System.Drawing.Color.Transparent;
            this.progressInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.progressInfo.ForeColor = System.Drawing.Color.Orange;
            this.progressInfo.Location = new System.Drawing.Point(230, 521);
            this.progressInfo.MaximumSize = new System.Drawing.Size(415, 15);
            this.progressInfo.Name = "progressInfo";
            this.progressInfo.Size = new System.Drawing.Size(10, 15);
            this.progressInfo.TabIndex = 7;
            this.progressInfo.Text = ".";
            this.progressInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.ForeColor = System.Drawing.Color.DarkGray;
            this.label1.Location = new System.Drawing.Point(230, 446);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(66, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "VERSION";
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.Transparent;
            this.panel3.Controls.Add(this.panel7);
            this.panel3.Controls.Add(this.panel6);
            this.panel3.Controls.Add(this.panel5);
            this.panel3.Location = new System.Drawing.Point(729, 22);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(143, 48);
            this.panel3.TabIndex = 11;
            // 
            // panel7
            // 
            this.panel7.BackgroundImage = global::client_patcher.Properties.Resources.Website;
            this.panel7.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.panel7.Cursor = System.Windows.Forms.Cursors.Hand;
            this.panel7.Location = new System.Drawing.Point(98, 4);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(35, 35);
            this.panel7.TabIndex = 1;
            this.panel7.MouseClick += new System.Windows.Forms.MouseEventHandler(this.panel7_MouseClick);
            this.panel7.MouseLeave += new System.EventHandler(this.panel7_MouseLeave);
            this.panel7.MouseHover += new System.EventHandler(this.panel7_MouseHover);
            // 
            // panel6
            // 
            this.panel6.BackgroundImage = global::client_patcher.Properties.Resources.Facebook;
            this.panel6.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.panel6.Cursor = System.Windows.Forms.Cursors.Hand;
            this.panel6.Location = new System.Drawing.Point(52, 4);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(35, 35);
            this.panel6.TabIndex = 1;
            this.panel6.MouseClick += new System.Windows.Forms.MouseEventHandler(this.panel6_MouseClick);
            this.panel6.MouseLeave += new System.EventHandler(this.panel6_MouseLeave);
            this.panel6.MouseHover += new System.EventHandler(this.panel6_MouseHover);
            // 
            // panel5
            // 
            this.panel5.BackgroundImage = global::client_patcher.Properties.Resources.Twitter;
            this.panel5.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.panel5.Cursor = System.Windows.Forms.Cursors.Hand;
            this.panel5.Location = new System.Drawing.Point(8, 4);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(35, 35);
            this.panel5.TabIndex = 0;
            this.panel5.MouseClick += new System.Windows.Forms.MouseEventHandler(this.panel5_MouseClick);
            this.panel5.MouseLeave += new System.EventHandler(this.panel5_MouseLeave);
            this.panel5.MouseHover += new System.EventHandler(this.panel5_MouseHover);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.ForeColor = System.Drawing.Color.DimGray;
            this.label2.Location = new System.Drawing.Point(287, 550);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(199, 14);
            this.label2.TabIndex = 12;
            this.label2.Text = "(c) 2018 All rights Reserved Lansatro Inc.";
            // 
            // pInfoLabel
            // 
            this.pInfoLabel.AutoSize = true;
            this.pInfoLabel.BackColor = System.Drawing.Color.Transparent;
            this.pInfoLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.pInfoLabel.ForeColor = System.Drawing.Color.LawnGreen;
            this.pInfoLabel.Location = new System.Drawing.Point(230, 498);
            this.pInfoLabel.Name = "pInfoLabel";
            this.pInfoLabel.Size = new System.Drawing.Size(10, 14);
            this.pInfoLabel.TabIndex = 13;
            this.pInfoLabel.Text = ".";
            // 
            // bgIndicator
            // 
            this.bgIndicator.WorkerReportsProgress = true;
            this.bgIndicator.WorkerSupportsCancellation = true;
            this.bgIndicator.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgIndicator_DoWork);
            this.bgIndicator.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgIndicator_ProgressChanged);
            this.bgIndicator.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgIndicator_RunWorkerCompleted);
            // 
            // patchPercentLabel
            // 
            this.patchPercentLabel.AutoSize = true;
            this.patchPercentLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.patchPercentLabel.ForeColor = System.Drawing.Color.DarkTurquoise;
            this.patchPercentLabel.Location = new System.Drawing.Point(74, 464);
            this.patchPercentLabel.Name = "patchPercentLabel";
            this.patchPercentLabel.Size = new System.Drawing.Size(12, 16);
            this.patchPercentLabel.TabIndex = 16;
            this.patchPercentLabel.Text = ".";
            // 
            // owfProgressControl1
            // 
            this.owfProgressControl1.AnimationSpeed = 85;
            this.owfProgressControl1.BackColor = System.Drawing.Color.Transparent;
            this.owfProgressControl1.CirclesColor = System.Drawing.Color.DarkTurquoise;
            this.owfProgressControl1.CirclesTransparency = 130;
            this.owfProgressControl1.CircleThickness = 4F;
            this.owfProgressControl1.Location = new System.Drawing.Point(1, 314);
            this.owfProgressControl1.Name = "owfProgressControl1";
            this.owfProgressControl1.NoOfCircles = 9;
            this.owfProgressControl1.Size = new System.Drawing.Size(311, 255);
            this.owfProgressControl1.TabIndex = 15;
            this.owfProgressControl1.Text = "owfProgressControl1";
            this.owfProgressControl1.Visible = false;
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.BackColor = System.Drawing.Color.Transparent;
            this.linkLabel1.LinkColor = System.Drawing.Color.Orange;
            this.linkLabel1.Location = new System.Drawing.Point(667, 446);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(90, 13);
            this.linkLabel1.TabIndex = 17;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "Read patch notes";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.Color.Black;
            this.textBox1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.textBox1.ForeColor = System.Drawing.Color.DarkGray;
            this.textBox1.Location = new System.Drawing.Point(667, 470);
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(205, 20);
            this.textBox1.TabIndex = 18;
            this.textBox1.Text = "Testing agreement (click to read)";
            this.textBox1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.textBox1_MouseClick);
            // 
            // CPatcher
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.Black;
            this.BackgroundImage = global::client_patcher.Properties.Resources.Background;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(884, 574);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressInfo);
            this.Controls.Add(this.pInfoLabel);
            this.Controls.Add(this.patchPercentLabel);
            this.Controls.Add(this.localVersion);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.patchButton);
            this.Controls.Add(this.owfProgressControl1);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.textBox1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "CPatcher";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "The Universim Launcher (build 20181130)";
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Button patchButton;
        private System.ComponentModel.BackgroundWorker bgPatcher;
        private System.Windows.Forms.Label localVersion;
        private System.Windows.Forms.Label progressInfo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Label pInfoLabel;
        private System.ComponentModel.BackgroundWorker bgIndicator;
        private Owf.Controls.OwfProgressControl owfProgressControl1;
        private System.Windows.Forms.Label patchPercentLabel;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.TextBox textBox1;

    }
}
