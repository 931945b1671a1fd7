/*
 * Progress window that uploads the file named by the response's fileSignedInDisk entry to the
 * request's upload URL, stores the server reply under Response's "data" key and closes. If
 * Request.Multi is 0, the whole file goes in one asynchronous upload that reports percent
 * progress. Otherwise the file is cut into 1 MB pieces in the log folder's split directory, and
 * the pieces are sent one at a time, each completion handler starting the next. Each piece is
 * renamed to the real file name before sending, and the previous reply travels in the previous
 * query parameter. The caller reads Response after the form closes.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Web;
using System.Windows.Forms;
using Logger;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
namespace UniSigner
{
    public class UploadForm : Form
    {

        private ProgressBar progressBar;

        private SignRequest Request = null;
        private JObject Response = null;

        private long FileLength = 0;
        /// <summary>
        /// Number of pieces written by the split loop; it is also the progress bar maximum.
        /// </summary>
        private int numPackage = 0;
        /// <summary>
        /// Index of the piece being sent; it advances only after the server has replied.
        /// </summary>
        private int currentPackage = 0;
        /// <summary>
        /// Reply to the previous piece, sent back with the next request; empty for the first piece.
        /// </summary>
        private string dataAfterUpload = "";
        private string realFileName = "";
        private System.ComponentModel.IContainer components = null;

        public UploadForm(SignRequest Request, JObject  Response)
        {
            InitializeComponent();
            this.Request = Request;
            this.Response = Response;
            

        }

        private void UploadForm_Load(object sender, EventArgs e)
        {


            //Lấy thông tin file
            FileInfo fileinfo = new FileInfo(Response.GetValue("fileSignedInDisk").ToString());
            realFileName = fileinfo.Name;
            FileLength = fileinfo.Length;


            if (Request.Multi == 0)
            {
                // Initialize WebClient
                WebClient client = new WebClient();
                client.UploadProgressChanged += new UploadProgressChangedEventHandler(c_UploadProgressChanged);
                client.UploadFileCompleted += new UploadFileCompletedEventHandler(c_UploadFileCompleted);

                // Upload the file specified to the Upload URI
                client.UploadFileAsync(
                    new Uri(Request.UploadHandleUrl + "&auth=" + HttpUtility.UrlEncode(Request.Auth.ToString())),
                        Response.GetValue("fileSignedInDisk").ToString());

            }
            else
            {
                // A 2.5 MB file, for example, gives pieces of 1 MB, 1 MB and 0.5 MB, so numPackage
                // ends at 3.
                byte[] buffer = new byte[1024 * 1024]; // 1 MB buffer
                int bytesRead;

                using (FileStream stream = new FileStream(Response.GetValue("fileSignedInDisk").ToString(), FileMode.Open, FileAccess.Read))
                {
                    while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) != 0)
                    {

                        if (File.Exists(Log.GetBaseFolder() + "/split/" + "temp_" + Convert.ToString(numPackage) + ".bin"))
                            File.Delete(Log.GetBaseFolder() + "/split/" + "temp_" + Convert.ToString(numPackage) + ".bin");

                        using (FileStream writer = new FileStream(Log.GetBaseFolder() + "/split/" + "temp_" + Convert.ToString(numPackage) + ".bin", FileMode.Create, FileAccess.Write))
                        {
                            writer.Write(buffer, 0, bytesRead);

                        }
                        numPackage += 1;
                    }

                }

                // In split mode the progress bar counts pieces, not percent.
                progressBar.Maximum = numPackage;

                uploadMultiple();
            }
        }

        public void uploadMultiple()
        {


            Log.println("Upload pack " + currentPackage);

            // The piece takes the real file name so the server receives that name; File.Move
            // throws if a file with that name is already in the split folder.
            File.Move(Log.GetBaseFolder() + "/split/" + "temp_" + currentPackage + ".bin", Log.GetBaseFolder() + "/split/" + realFileName);

            // Initialize WebClient
            WebClient client = new WebClient();

            client.UploadFileCompleted += new UploadFileCompletedEventHandler(c_UploadPackageCompleted);
            // Upload the file specified to the Upload URI
            client.UploadFileAsync(
                new Uri(Request.UploadHandleUrl
                        + "&auth=" + HttpUtility.UrlEncode(Request.Auth.ToString())
                        + "&previous=" + HttpUtility.UrlEncode(dataAfterUpload)),
                        Log.GetBaseFolder() + "/split/" + realFileName);

        }

        /// <summary>
        /// On each piece's completion it deletes the sent file, keeps the reply and either sends
        /// the next piece or, after the last one, stores the reply parsed as JSON and closes. Any
        /// exception, including an upload error raised by e.Result or a reply that isn't JSON,
        /// stores the raw reply (null if none was read) and closes.
        /// </summary>
        private void c_UploadPackageCompleted(object sender, UploadFileCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();

            byte[] returnBytes = null;


            string result = null;
            try
            {
                File.Delete(Log.GetBaseFolder() + "/split/" + realFileName);

                returnBytes = e.Result;

                result = Encoding.UTF8.GetString(returnBytes);

                Log.println("Upload pack " + currentPackage + ": " + result);
                dataAfterUpload = result;

                currentPackage++;
                if (currentPackage >= numPackage)
                {
                    Response.Add("data", JObject.Parse(result));
                    this.Close();
                }
                else
                {
                    progressBar.Value = currentPackage;
                    uploadMultiple();
                }

            }
            catch (Exception ex)
            {
                Response.Add("data", result);
                this.Close();
            }

        }

        /// <summary>
        /// On failure or a reply that isn't JSON, the raw text (null if e.Result threw) is stored,
        /// so callers must handle "data" being a string or null rather than an object.
        /// </summary>
        private void c_UploadFileCompleted(object sender, UploadFileCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();

            byte[] returnBytes = null;


            string result = null;
            try
            {
                returnBytes = e.Result;

                result = Encoding.UTF8.GetString(returnBytes);
                Response.Add("data", JObject.Parse(result));
            }
            catch (Exception ex)
            {

                Response.Add("data", result);
            }


            this.Close();
        }

        private void c_UploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {


            // A value outside 0 to 100, including a negative one, is shown as 100, so setting
            // Value never throws.
            if (e.ProgressPercentage >= 0 && e.ProgressPercentage <= 100)
            {
                progressBar.Value = e.ProgressPercentage;

            }
            else
            {
                progressBar.Value = 100;
            }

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
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UploadForm));
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progressBar.Location = new System.Drawing.Point(0, 0);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(648, 35);
            this.progressBar.TabIndex = 0;
            // 
            // UploadForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(648, 35);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "UploadForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Tải tệp tin";
            this.Load += new System.EventHandler(this.UploadForm_Load);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
