/*
 * Builds a fixed-size About dialog in code: a centred label with the product name and version
 * above an OK button; its DialogResult ends a ShowDialog call, and AcceptButton lets Enter press
 * it.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace UniSign
{
    public class AboutBox : Form
    {
        public AboutBox()
        {
            Label labelInfo = new Label();
            labelInfo.Dock = DockStyle.Fill;
            labelInfo.TextAlign = ContentAlignment.MiddleCenter;
            labelInfo.Text = "Chữ ký điện tử - " + Application.ProductName + "\r\nPhiên bản " + Assembly.GetExecutingAssembly().GetName().Version.ToString(2);
            Button buttonOK = new Button();
            buttonOK.Dock = DockStyle.Bottom;
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            this.Controls.Add(labelInfo);
            this.Controls.Add(buttonOK);
            this.AcceptButton = buttonOK;
            this.ClientSize = new Size(300, 120);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Giới thiệu";
        }
    }
}
