/*
 * Opens the PDF, which is a path from the request, a URL it downloads first, or a file the user
 * picks, and reads the first page's size and the page count. For saoy it stamps at once. Otherwise
 * it sizes a page-shaped panel and a draggable box. On Sign, the box position is scaled back to
 * PDF points and passed to Sign.SignPDF, together with either the picture or the reason and
 * location from config.txt. Finish reports the result through Response, or in a message box when
 * there is no Response.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using iText.IO.Image;
using iText.Kernel.Pdf;
using Logger;
using Newtonsoft.Json.Linq;

namespace UniSigner
{
    /// <summary>
    /// Ký số một tệp PDF: xacThuc ký bằng hình ảnh trang web gửi (data), "saoy" đóng dấu sao y không cần
    /// người dùng, còn lại người dùng kéo khung chữ ký đến chỗ cần ký trên trang.
    /// Không có bộ hiển thị trang: trang là một khung trắng cùng tỉ lệ.
    /// </summary>
    public class SignPDFForm : Form
    {
        private Panel panelPage;
        private TransparentPanel panelSign;
        private Label labelPage;
        private NumericUpDown numericPage;
        private Button buttonSign;
        private OpenFileDialog openFileDialog;

        private bool XacThuc = false;
        private SignRequest Request = null;
        private JObject Response = null;

        private string src = "";
        private string dest = "";
        /// <summary>
        /// Size of page 1 in PDF points; it is used for scaling whichever page is chosen in
        /// numericPage.
        /// </summary>
        private SizeF pageSize;
        /// <summary>
        /// Point inside panelSign where the button went down, so that dragging keeps that point
        /// under the cursor.
        /// </summary>
        private Point mouseDown;
        private System.ComponentModel.IContainer components = null;

        public SignPDFForm(bool xacThuc, SignRequest Request, JObject Response)
        {
            InitializeComponent();
            this.XacThuc = xacThuc;
            this.Request = Request;
            this.Response = Response;
        }

        private void SignPDFForm_Load(object sender, EventArgs e)
        {
            if (Request != null && !String.IsNullOrEmpty(Request.FileInput))
            {
                src = Request.FileInput;
                // A local path leaves dest empty here, so it is derived from src below.
                if (src.StartsWith("http"))
                {
                    //Tải tệp tin về thư mục download, ký vào thư mục upload
                    string name = !String.IsNullOrEmpty(Request.FileName) ? Request.FileName : Path.GetFileName(new Uri(src).LocalPath);
                    new WebClient().DownloadFile(src, Log.GetBaseFolder() + "/download/" + name);
                    src = Log.GetBaseFolder() + "/download/" + name;
                    dest = Log.GetBaseFolder() + "/upload/" + name;
                }
            }
            else
            {
                if (openFileDialog.ShowDialog(this) != DialogResult.OK)
                {
                    this.Close();
                    return;
                }
                src = openFileDialog.FileName;
            }
            if (dest == "")
                dest = Path.ChangeExtension(src, ".signed.pdf");
            // Any earlier output is removed first, so Finish's File.Exists check only sees a file
            // written by this run. File.Delete does nothing when the file is missing.
            File.Delete(dest);

            PdfDocument doc = new PdfDocument(new PdfReader(src));
            iText.Kernel.Geom.Rectangle size = doc.GetPage(1).GetPageSize();
            pageSize = new SizeF(size.GetWidth(), size.GetHeight());
            // Minimum is 1 in the designer, so the chosen page stays within 1 and the page count.
            numericPage.Maximum = doc.GetNumberOfPages();
            doc.Close();

            if (Request != null && Request.Method == "saoy")
            {
                Sign.SignPDF(src, dest, AuthText("text1"), AuthText("text2"), AuthText("text3"), pageSize);
                Finish();
                return;
            }

            // Keeps the panel width and sets its height to the page's aspect ratio: an A4 page of
            // 595×842 points in a 418-pixel client width gives a height of 591.
            panelPage.ClientSize = new Size(panelPage.ClientSize.Width, (int)(panelPage.ClientSize.Width * pageSize.Height / pageSize.Width));
            // PDF points per screen pixel; this is 595/418 ≈ 1.42 in the A4 example.
            float scale = pageSize.Width / panelPage.ClientSize.Width;
            // The box stands for 100×100 points for a picture and 200×60 otherwise. At scale 1.42
            // that is 70×70 or 140×42 pixels.
            panelSign.Size = XacThuc ? new Size((int)(100 / scale), (int)(100 / scale)) : new Size((int)(200 / scale), (int)(60 / scale));
            this.ClientSize = new Size(this.ClientSize.Width, Math.Max(panelPage.Bottom, buttonSign.Bottom) + 12);
        }

        private string AuthText(string key)
        {
            return (Request.Auth != null && Request.Auth[key] != null) ? Request.Auth[key].ToString() : "";
        }

        private void panelSign_MouseDown(object sender, MouseEventArgs e)
        {
            mouseDown = e.Location;
        }

        private void panelSign_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Moves the box by how far the cursor is from the press point, clamped so the box
                // stays inside the page panel.
                panelSign.Left = Math.Max(0, Math.Min(panelPage.ClientSize.Width - panelSign.Width, panelSign.Left + e.X - mouseDown.X));
                panelSign.Top = Math.Max(0, Math.Min(panelPage.ClientSize.Height - panelSign.Height, panelSign.Top + e.Y - mouseDown.Y));
            }
        }

        private void buttonSign_Click(object sender, EventArgs e)
        {
            //Đổi khung chữ ký sang đơn vị PDF: gốc toạ độ ở góc dưới bên trái trang
            float scale = pageSize.Width / panelPage.ClientSize.Width;
            int x = (int)(panelSign.Left * scale);
            // Panel y grows downward, so the PDF y is the gap below the box: a box bottom at 500
            // in a 591-high panel gives (591−500)×1.42 ≈ 129 points.
            int y = (int)((panelPage.ClientSize.Height - panelSign.Bottom) * scale);
            int page = (int)numericPage.Value;
            if (XacThuc)
            {
                // For a picture, only the lower-left corner and the page are passed; the box size
                // is not.
                Sign.SignPDF(src, dest, ImageDataFactory.Create(Convert.FromBase64String(Request.Data)), x, y, page);
            }
            else
            {
                // Read again at each signing. A missing reason or location key becomes an empty
                // string.
                Dictionary<string, string> config = FormConfig.ReadConfig();
                Sign.SignPDF(config, src, dest, config.ContainsKey("reason") ? config["reason"] : "", config.ContainsKey("location") ? config["location"] : "",
                    x, y, (int)(panelSign.Width * scale), (int)(panelSign.Height * scale), page);
            }
            Finish();
        }

        private void Finish()
        {
            if (File.Exists(dest))
            {
                if (Response != null)
                {
                    Response["status"] = "ok";
                    Response["fileSignedInDisk"] = dest;
                    // The upload dialog runs only when the request names an upload URL, and it is
                    // given the same Response to fill.
                    if (!String.IsNullOrEmpty(Request.UploadHandleUrl))
                        new UploadForm(Request, Response).ShowDialog(this);
                }
                else
                {
                    MessageBox.Show("Đã ký số tệp tin: " + dest);
                }
            }
            else if (Response != null)
            {
                Response["status"] = "notok";
            }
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
            this.panelPage = new System.Windows.Forms.Panel();
            this.panelSign = new UniSigner.TransparentPanel();
            this.labelPage = new System.Windows.Forms.Label();
            this.numericPage = new System.Windows.Forms.NumericUpDown();
            this.buttonSign = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.panelPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericPage)).BeginInit();
            this.SuspendLayout();
            // 
            // panelPage
            // 
            this.panelPage.BackColor = System.Drawing.Color.White;
            this.panelPage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelPage.Controls.Add(this.panelSign);
            this.panelPage.Location = new System.Drawing.Point(12, 12);
            this.panelPage.Name = "panelPage";
            this.panelPage.Size = new System.Drawing.Size(420, 594);
            this.panelPage.TabIndex = 0;
            // 
            // panelSign
            // 
            this.panelSign.BackColor = System.Drawing.Color.LightSkyBlue;
            this.panelSign.Cursor = System.Windows.Forms.Cursors.SizeAll;
            this.panelSign.Location = new System.Drawing.Point(10, 10);
            this.panelSign.Name = "panelSign";
            this.panelSign.Size = new System.Drawing.Size(100, 30);
            this.panelSign.TabIndex = 0;
            this.panelSign.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelSign_MouseDown);
            this.panelSign.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelSign_MouseMove);
            // 
            // labelPage
            // 
            this.labelPage.AutoSize = true;
            this.labelPage.Location = new System.Drawing.Point(445, 12);
            this.labelPage.Name = "labelPage";
            this.labelPage.Text = "Trang:";
            // 
            // numericPage
            // 
            this.numericPage.Location = new System.Drawing.Point(445, 32);
            this.numericPage.Minimum = 1;
            this.numericPage.Name = "numericPage";
            this.numericPage.Size = new System.Drawing.Size(100, 22);
            this.numericPage.TabIndex = 1;
            // 
            // buttonSign
            // 
            this.buttonSign.Location = new System.Drawing.Point(445, 64);
            this.buttonSign.Name = "buttonSign";
            this.buttonSign.Size = new System.Drawing.Size(100, 30);
            this.buttonSign.TabIndex = 2;
            this.buttonSign.Text = "Ký số";
            this.buttonSign.Click += new System.EventHandler(this.buttonSign_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "PDF File|*.pdf";
            // 
            // SignPDFForm
            // 
            this.ClientSize = new System.Drawing.Size(560, 618);
            this.Controls.Add(this.panelPage);
            this.Controls.Add(this.labelPage);
            this.Controls.Add(this.numericPage);
            this.Controls.Add(this.buttonSign);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "SignPDFForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Ký số tệp tin";
            this.Load += new System.EventHandler(this.SignPDFForm_Load);
            this.panelPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericPage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
