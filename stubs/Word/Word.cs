// Stand-in for Microsoft Word's interop (Word is not on these machines and there is no COM): it opens a .docx
// (a zip holding word/document.xml) and copies its paragraphs' text to the clipboard as HTML, as Word's
// "select all, copy" does. A .doc it cannot read fails with an exception.
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Word
{
    public enum WdAlertLevel { wdAlertsNone = 0, wdAlertsMessageBox = -2, wdAlertsAll = -1 }

    public class Application
    {
        public WdAlertLevel DisplayAlerts { get; set; }
        public Documents Documents { get; } = new Documents();
        /// <summary>
        /// Does nothing here, whereas Word's Quit ends the Word application.
        /// </summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) { }
    }

    public class Documents
    {
        /// <summary>
        /// Only FileName is read. The other arguments, such as ReadOnly, Visible and the passwords,
        /// which Word honours, are ignored.
        /// </summary>
        public _Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
            using (ZipArchive docx = ZipFile.OpenRead((string)FileName))
            using (Stream xml = docx.GetEntry("word/document.xml").Open())
            {
                string html = string.Concat(XDocument.Load(xml).Descendants(w + "p")
                    .Select(p => "<p>" + SecurityElement.Escape(string.Concat(p.Descendants(w + "t").Select(t => t.Value))) + "</p>"));
                return new Document(new Window(new Selection("<html><body>" + html + "</body></html>")));
            }
        }
    }

    public interface _Document
    {
        Window ActiveWindow { get; }
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class Document : _Document
    {
        public Window ActiveWindow { get; }
        internal Document(Window window) { ActiveWindow = window; }
        /// <summary>
        /// Does nothing here, whereas Word's Close closes the document.
        /// </summary>
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) { }
    }

    public class Window
    {
        public Selection Selection { get; }
        internal Window(Selection selection) { Selection = selection; }
    }

    public class Selection
    {
        private readonly string story;
        private string selected = "";
        internal Selection(string story) { this.story = story; }
        public void WholeStory() { selected = story; }
        public void Copy() { Clipboard.SetText(selected, TextDataFormat.Html); }
    }
}
