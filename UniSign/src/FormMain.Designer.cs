namespace UniSign
{
    partial class FormMain
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.đăngKýChứngChỉToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.kýSaoYThưMụcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.kýSốTệpTinToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cấuHìnhToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.giớiThiệuToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.thoátToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.contextMenuStrip;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "Chữ ký điện tử";
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseClick);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.đăngKýChứngChỉToolStripMenuItem,
            this.kýSaoYThưMụcToolStripMenuItem,
            this.kýSốTệpTinToolStripMenuItem,
            this.cấuHìnhToolStripMenuItem,
            this.giớiThiệuToolStripMenuItem,
            this.toolStripMenuItem1,
            this.thoátToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(201, 130);
            this.contextMenuStrip.MouseClick += new System.Windows.Forms.MouseEventHandler(this.contextMenuStrip_MouseClick);
            // 
            // đăngKýChứngChỉToolStripMenuItem
            // 
            this.đăngKýChứngChỉToolStripMenuItem.Name = "đăngKýChứngChỉToolStripMenuItem";
            this.đăngKýChứngChỉToolStripMenuItem.Size = new System.Drawing.Size(200, 24);
            this.đăngKýChứngChỉToolStripMenuItem.Text = "Đăng ký chứng chỉ";
            this.đăngKýChứngChỉToolStripMenuItem.Click += new System.EventHandler(this.đăngKýChứngChỉToolStripMenuItem_Click);
            // 
            // kýSaoYThưMụcToolStripMenuItem
            // 
            this.kýSaoYThưMụcToolStripMenuItem.Name = "kýSaoYThưMụcToolStripMenuItem";
            this.kýSaoYThưMụcToolStripMenuItem.Size = new System.Drawing.Size(200, 24);
            this.kýSaoYThưMụcToolStripMenuItem.Text = "Ký sao y thư mục...";
            this.kýSaoYThưMụcToolStripMenuItem.Click += new System.EventHandler(this.kýSaoYThưMụcToolStripMenuItem_Click);
            // 
            // kýSốTệpTinToolStripMenuItem
            // 
            this.kýSốTệpTinToolStripMenuItem.Name = "kýSốTệpTinToolStripMenuItem";
            this.kýSốTệpTinToolStripMenuItem.Size = new System.Drawing.Size(200, 24);
            this.kýSốTệpTinToolStripMenuItem.Text = "Ký số tệp tin...";
            this.kýSốTệpTinToolStripMenuItem.Click += new System.EventHandler(this.kýSốTệpTinToolStripMenuItem_Click);
            // 
            // cấuHìnhToolStripMenuItem
            // 
            this.cấuHìnhToolStripMenuItem.Name = "cấuHìnhToolStripMenuItem";
            this.cấuHìnhToolStripMenuItem.Size = new System.Drawing.Size(200, 24);
            this.cấuHìnhToolStripMenuItem.Text = "Cấu hình...";
            this.cấuHìnhToolStripMenuItem.Click += new System.EventHandler(this.cấuHìnhToolStripMenuItem_Click);
            // 
            // giớiThiệuToolStripMenuItem
            // 
            this.giớiThiệuToolStripMenuItem.Name = "giớiThiệuToolStripMenuItem";
            this.giớiThiệuToolStripMenuItem.Size = new System.Drawing.Size(200, 24);
            this.giớiThiệuToolStripMenuItem.Text = "Giới thiệu...";
            this.giớiThiệuToolStripMenuItem.Click += new System.EventHandler(this.giớiThiệuToolStripMenuItem_Click_1);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(197, 6);
            // 
            // thoátToolStripMenuItem
            // 
            this.thoátToolStripMenuItem.Name = "thoátToolStripMenuItem";
            this.thoátToolStripMenuItem.Size = new System.Drawing.Size(200, 24);
            this.thoátToolStripMenuItem.Text = "Thoát";
            this.thoátToolStripMenuItem.Click += new System.EventHandler(this.thoátToolStripMenuItem_Click);
            // 
            // folderBrowserDialog
            // 
            this.folderBrowserDialog.ShowNewFolderButton = false;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(202, 131);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMain";
            this.ShowInTaskbar = false;
            this.Text = "Chữ ký điện tử";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem thoátToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem giớiThiệuToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cấuHìnhToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem đăngKýChứngChỉToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem kýSốTệpTinToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem kýSaoYThưMụcToolStripMenuItem;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
    }
}
