/*
 * Runs as a minimized tray form that starts a registration helper when needed, then creates a
 * SimpleWS with port 9876 and itself, and offers signing actions from its menu. The public Show,
 * ImportExcel and OpenWord methods check InvokeRequired and re-invoke themselves through matching
 * delegates, so another thread can call them and wait while the modal work runs on the UI thread.
 * Batch signing reads a tab-separated info.csv from a chosen folder, opens one SignPDFForm per
 * row, then moves every *.signed.pdf into a fresh signed subfolder and clears Sign.lastCert.
 * OpenWord copies a chosen Word document through Word automation and returns its HTML clipboard
 * text in the response.
 */
using Microsoft.Office.Interop.Word;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using UniSigner;

namespace UniSign
{
    public partial class FormMain : Form
    {
        #region Hàm goi den window dùng invoke
        /// <summary>
        /// Each delegate matches the public method that creates it, so that method can pass itself
        /// to Invoke and run again on the form's thread with the same arguments.
        /// </summary>
        private delegate void ShowFormXacThucCallback(UniSigner.SignRequest request, JObject response);
        private delegate void ShowFormKySoCallback(UniSigner.SignRequest request, JObject response);
        private delegate void ImportExcelCallback(UniSigner.SignRequest request, JObject response);
        private delegate void OpenWordCallback(UniSigner.SignRequest request, JObject response);

        /// <summary>
        /// Null until FormMain_Load runs; the exit handler calls Stop on it, so exit depends on
        /// Load having finished.
        /// </summary>
        SimpleWS ws;
        public FormMain(string[] arg)
        {
            InitializeComponent();
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            // When register.txt is missing beside the executable, register.exe runs with argument
            // 1 and WaitForExit blocks Load, so ws is created only after that process ends.
            if (!System.IO.File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + "\\register.txt"))
            {
                Process p = new Process();
                p.StartInfo.FileName = System.AppDomain.CurrentDomain.BaseDirectory + "\\register.exe";
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.Arguments = "1";
                p.Start();
                p.WaitForExit();
            }

            ws = new SimpleWS(9876, this);
            this.WindowState = FormWindowState.Minimized;
        }

        private void thoátToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ws.Stop();
            // Mono does not end the process while the tray icon is still shown
            notifyIcon.Visible = false;
            System.Windows.Forms.Application.Exit();
            Close();
        }

        private void contextMenuStrip_MouseClick(object sender, MouseEventArgs e)
        {
        }

        private void notifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
        }

        public void ShowFormXacThuc(UniSigner.SignRequest request, JObject response)
        {
            // Invoke is synchronous, so a caller on another thread blocks until the modal
            // SignPDFForm is closed on the UI thread.
            if (this.InvokeRequired)
            {
                var d = new ShowFormXacThucCallback(ShowFormXacThuc);
                this.Invoke(d, new object[] { request, response });
            }
            else
            {
                // The first constructor argument is the only difference from ShowFormKySo, which
                // passes false.
                SignPDFForm fm = new SignPDFForm(true, request, response);
                fm.ShowDialog(this);
            }

        }

        public void ShowFormKySo(UniSigner.SignRequest request, JObject response)
        {
            if (this.InvokeRequired)
            {
                var d = new ShowFormKySoCallback(ShowFormKySo);
                this.Invoke(d, new object[] { request, response });
            }
            else
            {
                SignPDFForm fm = new SignPDFForm(false, request, response);
                fm.ShowDialog(this);
            }

        }

        private void cậpNhậtToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "updater.exe", System.Diagnostics.Process.GetCurrentProcess().Id.ToString());
        }

        private void giớiThiệuToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Phiên bản 3.0");
        }

        private void cấuHìnhToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FormConfig fm = new FormConfig();
            fm.ShowDialog(this);
        }

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void giớiThiệuToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            AboutBox fm = new AboutBox();
            fm.ShowDialog(this);
        }

        /// <summary>
        /// These three methods forward straight to the static Sign class and return its string
        /// arrays unchanged.
        /// </summary>
        public string[] GetPublicKeyInfo()
        {
            return Sign.ExtractPublicKeyToXML();
        }

        public string[] GetPublicKeyInfoWithSign()
        {
            return Sign.SignWithPrivateAndExtractPublicKeyToXML();
        }
        public string[] SignToXML(string doc, bool onlyGetSignature)
        {
            return Sign.SignToXML(doc, onlyGetSignature);
        }
        #endregion

        #region xu ly form chinh
        private void đăngKýChứngChỉToolStripMenuItem_Click(object sender, EventArgs e)
        {

            Process p = new Process();
            p.StartInfo.FileName = System.AppDomain.CurrentDomain.BaseDirectory + "\\register.exe";
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.Arguments = "1";
            p.Start();
            p.WaitForExit();
        }

        private void kýSốTệpTinToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // From the menu there is no incoming request, so SignPDFForm receives null for both
            // request and response.
            ShowFormKySo(null, null);
        }


        #endregion

        #region BEGIN: Ký số đóng dấu hàng loạt
        public void ImportExcel(SignRequest request, JObject response)
        {
            if (this.InvokeRequired)
            {
                var d = new ImportExcelCallback(ImportExcel);
                this.Invoke(d, new object[] { request, response });
            }
            else
            {
                // The caller's response is not handed to any SignPDFForm, because kyThuMuc
                // replaces it with a new object for each row.
                kyThuMuc(request, response);
            }
        }

        public void OpenWord(SignRequest request, JObject response)
        {
            if (this.InvokeRequired)
            {
                var d = new OpenWordCallback(OpenWord);
                this.Invoke(d, new object[] { request, response });
            }
            else
            {
                openFileDialog1.Filter = "Word File|*.docx;*.doc";
                openFileDialog1.RestoreDirectory = true;
                // Clearing FileName means a cancelled dialog leaves SafeFileName empty, which the
                // check below treats as no file chosen.
                openFileDialog1.FileName = "";
                TopMost = true;
                openFileDialog1.ShowDialog();
                if (!openFileDialog1.SafeFileName.Equals(""))
                {
                    // Word's Open takes ref object parameters, so the path and Type.Missing for
                    // each unused optional argument are held in object variables.
                    object fileName = openFileDialog1.FileName;
                    object missing = Type.Missing;
                    Microsoft.Office.Interop.Word.Application appWord = new Microsoft.Office.Interop.Word.Application();
                    appWord.DisplayAlerts = WdAlertLevel.wdAlertsNone;
                    _Document aDoc = (_Document)appWord.Documents.Open(ref fileName, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);

                    // Selecting the whole story and copying puts the document on the clipboard;
                    // Word is closed and quit before the HTML format is read back, so only the
                    // clipboard carries the content out.
                    aDoc.ActiveWindow.Selection.WholeStory();
                    aDoc.ActiveWindow.Selection.Copy();
                    aDoc.Close(ref missing, ref missing, ref missing);
                    appWord.Quit(ref missing, ref missing, ref missing);
                    Clipboard.GetText(TextDataFormat.Html);

                    // JObject.Add throws on an existing key, so response must be non-null and must
                    // not already hold status or html.
                    response.Add("status", "ok");
                    response.Add("html", Clipboard.GetText(TextDataFormat.Html));

                }
                else
                {
                    // The status is written before the throw so a caller that catches the
                    // exception can still read notok from response.
                    response.Add("status", "notok");
                    throw new Exception();
                }
            }
        }

        private void kyThuMuc(SignRequest request, JObject response)
        {
            // Nothing happens when the dialog is cancelled or the folder has no info.csv.
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK && File.Exists(folderBrowserDialog.SelectedPath + "/info.csv"))
            {
                // The jwt is read before the loop because, when request is given, signReq is that
                // same object and its Auth is replaced on every row, which drops the original jwt.
                String jwt = (request != null && request.Auth != null && request.Auth["jwt"] != null) ? request.Auth["jwt"].ToString() : "";
                String[] excel = System.IO.File.ReadAllLines(folderBrowserDialog.SelectedPath + "/info.csv", Encoding.UTF8);
                // Despite the .csv name, columns are split on tabs; the first line holds headers
                // and the last column of each row names the file to sign.
                String[] headers = excel[0].Split('\t');

                for (int i = 1; i < excel.Length; i++)
                {
                    String[] c = excel[i].Split('\t');
                    String filename = folderBrowserDialog.SelectedPath + "/" + c[c.Length - 1];
                    // When a request is given, every row reuses and mutates that same object;
                    // otherwise each row gets a fresh SignRequest. Either way Method and FileInput
                    // are set per row.
                    UniSigner.SignRequest signReq = request;
                    if (signReq == null)
                    {
                        signReq = new UniSigner.SignRequest();
                        signReq.Method = "saoy";
                        signReq.FileInput = filename;
                    }
                    else
                    {
                        signReq.Method = "saoy";
                        signReq.FileInput = filename;
                    }
                    signReq.Auth = new Newtonsoft.Json.Linq.JObject();
                    // Every header except the last goes into Auth. Example: headers name, id, file
                    // with row An, 7, a.pdf give Auth {name: An, id: 7, jwt} and FileInput
                    // folder/a.pdf.
                    for (int j = 0; j < headers.Length - 1; j++)
                    {
                        signReq.Auth.Add(headers[j], c[j]);
                    }
                    signReq.Auth.Add("jwt", jwt);
                    response = new Newtonsoft.Json.Linq.JObject();
                    SignPDFForm fm = new SignPDFForm(false, signReq, response);
                    // ShowDialog blocks, so rows are handled one at a time, each after the user
                    // closes the previous form.
                    fm.ShowDialog(this);
                }
                // Deleting any earlier signed folder recursively discards the previous batch and
                // keeps File.Move from failing on a file already at the destination.
                if (Directory.Exists(folderBrowserDialog.SelectedPath + "/signed"))
                {
                    Directory.Delete(folderBrowserDialog.SelectedPath + "/signed", true);
                }

                Directory.CreateDirectory(folderBrowserDialog.SelectedPath + "/signed");

                DirectoryInfo d = new DirectoryInfo(folderBrowserDialog.SelectedPath);
                // GetFiles without a SearchOption searches only the top folder, so files already
                // inside signed are not matched.
                FileInfo[] Files = d.GetFiles("*.signed.pdf");
                foreach (FileInfo f in Files)
                {
                    File.Move(f.FullName, folderBrowserDialog.SelectedPath + "/signed/" + f.Name);
                }

                // Resets and forgets the certificate kept from the last signing once the batch is done,
                // so the next batch picks one again.
                if (Sign.lastCert != null)
                {
                    Sign.lastCert.Reset();
                    Sign.lastCert = null;
                }
            }
        }
        private void kýSaoYThưMụcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // With a null request and response, each row builds its own SignRequest and the jwt
            // stays empty.
            kyThuMuc(null, null);
        }
        #endregion
    }
}
