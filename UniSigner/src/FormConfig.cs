/*
 * Lets the user edit config.txt as raw text and saves it whole. ReadConfig parses the same file
 * into key/value pairs each time it is called, so saved changes apply at the next signing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Logger;

namespace UniSigner
{
    /// <summary>
    /// Cấu hình ký số: các dòng key=value trong config.txt ở thư mục gốc (reason, location, text)
    /// </summary>
    public class FormConfig : Form
    {
        private TextBox textBoxConfig;
        private Button buttonSave;
        private System.ComponentModel.IContainer components = null;

        private static string ConfigFile = Log.GetBaseFolder() + "/config.txt";

        public FormConfig()
        {
            InitializeComponent();
            if (File.Exists(ConfigFile))
                textBoxConfig.Text = File.ReadAllText(ConfigFile);
        }

        public static Dictionary<string, string> ReadConfig()
        {
            Dictionary<string, string> config = new Dictionary<string, string>();
            if (File.Exists(ConfigFile))
            {
                foreach (string line in File.ReadAllLines(ConfigFile))
                {
                    int i = line.IndexOf('=');
                    // Only the first = splits the line, and a line that starts with = or has none
                    // is skipped. For "reason = ok = 1" the key is "reason" and the value is "ok =
                    // 1". A repeated key keeps its last value.
                    if (i > 0)
                        config[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
                }
            }
            return config;
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            File.WriteAllText(ConfigFile, textBoxConfig.Text);
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.textBoxConfig = new System.Windows.Forms.TextBox();
            this.buttonSave = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBoxConfig
            // 
            this.textBoxConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxConfig.Multiline = true;
            this.textBoxConfig.Name = "textBoxConfig";
            this.textBoxConfig.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxConfig.TabIndex = 0;
            // 
            // buttonSave
            // 
            this.buttonSave.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(400, 30);
            this.buttonSave.TabIndex = 1;
            this.buttonSave.Text = "Lưu";
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // FormConfig
            // 
            this.ClientSize = new System.Drawing.Size(400, 200);
            this.Controls.Add(this.textBoxConfig);
            this.Controls.Add(this.buttonSave);
            this.Name = "FormConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Cấu hình";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
