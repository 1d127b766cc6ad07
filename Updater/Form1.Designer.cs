namespace Updater
{
    partial class Form1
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.adcBtn = new System.Windows.Forms.RadioButton();
            this.mcaBtn = new System.Windows.Forms.RadioButton();
            this.statBtn = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.label1 = new System.Windows.Forms.Label();
            this.binBtn = new System.Windows.Forms.Button();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.adcBtn);
            this.groupBox1.Controls.Add(this.mcaBtn);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.groupBox1.Location = new System.Drawing.Point(256, 65);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(128, 41);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Camera Type";
            // 
            // adcBtn
            // 
            this.adcBtn.AutoSize = true;
            this.adcBtn.Location = new System.Drawing.Point(15, 19);
            this.adcBtn.Name = "adcBtn";
            this.adcBtn.Size = new System.Drawing.Size(47, 17);
            this.adcBtn.TabIndex = 0;
            this.adcBtn.TabStop = true;
            this.adcBtn.Text = "ADC";
            this.adcBtn.UseVisualStyleBackColor = true;
            this.adcBtn.Click += new System.EventHandler(this.adcBtn_Click);
            // 
            // mcaBtn
            // 
            this.mcaBtn.AutoSize = true;
            this.mcaBtn.Checked = true;
            this.mcaBtn.Location = new System.Drawing.Point(74, 19);
            this.mcaBtn.Name = "mcaBtn";
            this.mcaBtn.Size = new System.Drawing.Size(48, 17);
            this.mcaBtn.TabIndex = 1;
            this.mcaBtn.TabStop = true;
            this.mcaBtn.Text = "MCA";
            this.mcaBtn.UseVisualStyleBackColor = true;
            this.mcaBtn.Click += new System.EventHandler(this.adcBtn_Click);
            // 
            // statBtn
            // 
            this.statBtn.Location = new System.Drawing.Point(256, 112);
            this.statBtn.Name = "statBtn";
            this.statBtn.Size = new System.Drawing.Size(128, 23);
            this.statBtn.TabIndex = 1;
            this.statBtn.Text = "Status";
            this.statBtn.UseVisualStyleBackColor = true;
            this.statBtn.Click += new System.EventHandler(this.statBtn_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            this.openFileDialog1.Filter = "*.bin|*.bin";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(4, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(380, 20);
            this.label1.TabIndex = 3;
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // binBtn
            // 
            this.binBtn.Enabled = false;
            this.binBtn.Location = new System.Drawing.Point(256, 141);
            this.binBtn.Name = "binBtn";
            this.binBtn.Size = new System.Drawing.Size(128, 23);
            this.binBtn.TabIndex = 4;
            this.binBtn.Text = "OpenFile";
            this.binBtn.UseVisualStyleBackColor = true;
            this.binBtn.Click += new System.EventHandler(this.binBtn_Click);
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(4, 32);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(248, 199);
            this.listBox1.TabIndex = 5;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(389, 236);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.binBtn);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.statBtn);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(395, 260);
            this.MinimumSize = new System.Drawing.Size(395, 260);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Lanrolia Firmware Updater";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Activated += new System.EventHandler(this.Form1_Activated);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton mcaBtn;
        private System.Windows.Forms.RadioButton adcBtn;
        private System.Windows.Forms.Button statBtn;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button binBtn;
        private System.Windows.Forms.ListBox listBox1;
    }
}
