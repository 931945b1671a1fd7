/*
 * End-to-end xUnit tests for the signer. PDF tests build small two-page documents, sign them
 * through SignPDFForm or the Sign helpers, and read back the report that Sign.VerifySignatures
 * prints to the console. Certified-copy tests also run a local HTTP listener that records each
 * upload part. Key tests check XML and RSA output with framework crypto. Process tests run the
 * executables under mono. Much state is process-wide: the first certificate in the current user's
 * MY store, the log base folder, Console.Out and the ServicePointManager callback. This is why the
 * assembly turns off test parallelization.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Logger;
using Newtonsoft.Json.Linq;
using UniSigner;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class PdfJobs
    {
        /// <summary>
        /// Each test run gets its own temp folder, created once when the type initializes. A new
        /// Guid in the name means files from earlier runs never collide with expected output names.
        /// </summary>
        static string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "unisign-tests-" + Guid.NewGuid())).FullName;

        // A two-page PDF; extra random bytes make it large enough to upload in several parts.
        static string MakePdf(string name, int extraBytes = 0)
        {
            string path = Path.Combine(folder, name);
            var doc = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4);
            // The FileStream goes to the writer, and doc.Close below ends the writing. MakePdf
            // returns only the path, so callers reopen the file by name.
            iTextSharp.text.pdf.PdfWriter.GetInstance(doc, new FileStream(path, FileMode.Create));
            doc.Open();
            doc.Add(new iTextSharp.text.Paragraph("Trang 1"));
            doc.NewPage();
            doc.Add(new iTextSharp.text.Paragraph("Trang 2"));
            if (extraBytes > 0)
            {
                byte[] noise = new byte[extraBytes];
                // Seed 1 makes the noise the same on every run. Random bytes barely compress, so
                // the PDF grows by about extraBytes.
                new Random(1).NextBytes(noise);
                // The raw image is (extraBytes/3/100) pixels wide and 100 high, with 3 components
                // of 8 bits each, so its data length equals extraBytes. For 1500*1024 = 1,536,000
                // bytes, the width is 512,000/100 = 5120, and 5120*100*3 = 1,536,000. Values that
                // are not multiples of 300 give a width that does not fit the buffer.
                iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(extraBytes / 3 / 100, 100, 3, 8, noise);
                image.ScaleToFit(300, 300);
                doc.Add(image);
            }
            doc.Close();
            return path;
        }

        static string Verify(string path)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // VerifySignatures reports by writing to the console, so output is captured here. The
            // finally block restores the real writer even if verification throws. Console.Out is
            // global, which is one reason tests must not run in parallel.
            Console.SetOut(output);
            try { Sign.VerifySignatures(path); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        // The digest of the file's last signature.
        static string HashOf(string path)
        {
            var fields = new iTextSharp.text.pdf.PdfReader(path).AcroFields;
            // Takes the last name in the signature-name list, so on a document signed twice this
            // checks the second signature's hash algorithm.
            return fields.VerifySignature(fields.GetSignatureNames().Last()).GetHashAlgorithm();
        }

        static int Count(string text, string part)
        {
            // Counts non-overlapping occurrences by splitting. Splitting "aXbXc" on "X" gives
            // three pieces, so the result is 2. Text without the part gives one piece and a result
            // of 0.
            return text.Split(new[] { part }, StringSplitOptions.None).Length - 1;
        }

        // Shows the form (FormMain shows it modally) and clicks "Ký số" where a person would.
        static void RunForm(SignPDFForm form, bool clickSign)
        {
            form.Show();
            // Pumps pending window messages so the form's load work runs before the button is
            // looked for.
            Application.DoEvents();
            // The form may already have closed itself while loading. Single throws unless exactly
            // one button carries that text.
            if (clickSign && !form.IsDisposed)
                form.Controls.OfType<Button>().Single(b => b.Text == "Ký số").PerformClick();
            Application.DoEvents();
        }

        [Fact]
        public void SignWithConfigReasonThroughTheForm()
        {
            // Writes the reason and location settings into the shared base folder. The test then
            // expects that reason inside the signature.
            File.WriteAllText(Log.GetBaseFolder() + "/config.txt", "reason=Phê duyệt\nlocation=Hà Nội\n");
            string src = MakePdf("config.pdf");
            SignRequest request = new SignRequest(JObject.FromObject(new { fileInput = src }));
            JObject response = new JObject();

            RunForm(new SignPDFForm(false, request, response), true);

            // The expected output sits next to the source, with ".signed" inserted before the
            // extension.
            string dest = Path.Combine(folder, "config.signed.pdf");
            Assert.Equal("ok", (string)response["status"]);
            Assert.Equal(dest, (string)response["fileSignedInDisk"]);
            Assert.Contains("Integrity check OK? True", Verify(dest));
            var reader = new iTextSharp.text.pdf.PdfReader(dest);
            // Reads the first signature back and checks that its Reason field holds the configured
            // text.
            Assert.Equal("Phê duyệt", reader.AcroFields.VerifySignature(reader.AcroFields.GetSignatureNames()[0]).Reason);
            Assert.Equal("SHA256", HashOf(dest));
        }

        [Fact]
        public void SignWithPictureAppendsAndKeepsTheFirstSignature()
        {
            string src = MakePdf("picture.pdf");
            string signedOnce = Path.Combine(folder, "picture.once.pdf");
            // The first signature is made directly, without the form, so the form's signature is
            // appended as a second revision.
            Sign.SignPDF(new Dictionary<string, string>(), src, signedOnce, "", "", 50, 50, 200, 60, 2);
            Bitmap bitmap = new Bitmap(20, 20);
            MemoryStream png = new MemoryStream();
            // A blank 20x20 PNG, sent base64-encoded as the request data, is enough to act as the
            // picture.
            bitmap.Save(png, ImageFormat.Png);
            SignRequest request = new SignRequest(JObject.FromObject(new { fileInput = signedOnce, data = Convert.ToBase64String(png.ToArray()) }));
            JObject response = new JObject();

            RunForm(new SignPDFForm(true, request, response), true);

            string signedTwice = Path.Combine(folder, "picture.once.signed.pdf");
            string report = Verify(signedTwice);
            Assert.Equal("ok", (string)response["status"]);
            // Both signatures must pass the integrity check. Revision 2 of 2, with the first
            // signature not covering the whole file, shows that the new signature was appended and
            // the first one kept.
            Assert.Equal(2, Count(report, "Integrity check OK? True"));
            Assert.Contains("Document revision: 2 of 2", report);
            Assert.Contains("Signature covers whole document: False", report);
            Assert.Equal("SHA256", HashOf(signedTwice));

            // The picture field is always named "sig": a second picture signature fails, and must not leave a file behind.
            JObject again = new JObject();
            RunForm(new SignPDFForm(true, new SignRequest(JObject.FromObject(new { fileInput = signedTwice, data = request.Data })), again), true);
            Assert.Equal("notok", (string)again["status"]);
            // ChangeExtension turns "picture.once.signed.pdf" into
            // "picture.once.signed.signed.pdf", the name a third signing would write.
            Assert.False(File.Exists(Path.ChangeExtension(signedTwice, ".signed.pdf")));
        }

        // Without a timestamp the certificate is checked at the signature's own signing time.
        [Fact]
        public void VerifyChecksTheCertificateAtTheSigningTime()
        {
            X509Store store = new X509Store("MY", StoreLocation.CurrentUser);
            // OpenExistingOnly throws if the store is missing. Tests that use
            // store.Certificates[0] need a certificate with a private key already in the current
            // user's MY store.
            store.Open(OpenFlags.OpenExistingOnly);
            X509Certificate2 cert = store.Certificates[0];
            store.Close();
            string dest = Path.Combine(folder, "dated.signed.pdf");
            // '\0' keeps the source PDF's own version.
            var stamper = iTextSharp.text.pdf.PdfStamper.CreateSignature(new iTextSharp.text.pdf.PdfReader(MakePdf("dated.pdf")), new FileStream(dest, FileMode.Create), '\0');
            // A signing date one day before NotBefore falls outside the certificate's validity
            // period.
            stamper.SignatureAppearance.SignDate = cert.NotBefore.AddDays(-1);
            // No CRLs, OCSP client or timestamp authority are given, and estimated size 0 leaves
            // the space to iText. Without a timestamp, the verifier's only time reference is the
            // SignDate set above.
            iTextSharp.text.pdf.security.MakeSignature.SignDetached(stamper.SignatureAppearance, new iTextSharp.text.pdf.security.X509Certificate2Signature(cert, "SHA-256"),
                new[] { new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(cert.RawData) }, null, null, null, 0, iTextSharp.text.pdf.security.CryptoStandard.Cms);

            Assert.Contains("The certificate wasn't valid yet at the time of signing.", Verify(dest));
        }

        // A local server that stores what is uploaded and answers the part's number and the previous answer.
        static HttpListener UploadServer(string prefix, List<string> received)
        {
            HttpListener server = new HttpListener();
            server.Prefixes.Add(prefix);
            server.Start();
            new Thread(() =>
            {
                while (server.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = server.GetContext();
                        // ISO-8859-1 maps each byte to one char, so body.Length equals the number
                        // of bytes received.
                        string body = new StreamReader(context.Request.InputStream, Encoding.GetEncoding("ISO-8859-1")).ReadToEnd();
                        // A request without a "previous" query value is recorded as an empty
                        // string. The list index then shows the order of the parts.
                        received.Add(context.Request.QueryString["previous"] ?? "");
                        // The answer's "part" is the request count so far, so the first upload
                        // answers 1 and the second answers 2. The auth query value is echoed back.
                        byte[] answer = Encoding.UTF8.GetBytes(new JObject { ["part"] = received.Count, ["bytes"] = body.Length, ["auth"] = context.Request.QueryString["auth"] }.ToString());
                        context.Response.OutputStream.Write(answer, 0, answer.Length);
                        context.Response.Close();
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
            return server;
        }

        static JObject CertifiedCopy(string src, string uploadUrl, int multi)
        {
            SignRequest request = new SignRequest(JObject.FromObject(new
            {
                method = "saoy",
                fileInput = src,
                uploadHandleUrl = uploadUrl,
                multi = multi,
                auth = new { text1 = "SAO Y BẢN CHÍNH", text2 = "Nguyễn Văn A", text3 = "Ngày 13/12/2026", jwt = "abc" }
            }));
            JObject response = new JObject();
            RunForm(new SignPDFForm(false, request, response), false);
            // Waits up to 100 × 100 ms, about 10 seconds, for the answer data. Window messages
            // keep being pumped so the form can go on working meanwhile.
            for (int i = 0; i < 100 && response["data"] == null; i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            return response;
        }

        [Fact]
        public void CertifiedCopyIsSignedAndUploaded()
        {
            List<string> received = new List<string>();
            // Each upload test uses its own port, so a listener from another test cannot answer
            // it.
            HttpListener server = UploadServer("http://127.0.0.1:8741/", received);
            try
            {
                JObject response = CertifiedCopy(MakePdf("saoy.pdf"), "http://127.0.0.1:8741/upload?id=1", 0);

                string dest = Path.Combine(folder, "saoy.signed.pdf");
                Assert.Equal(dest, (string)response["fileSignedInDisk"]);
                Assert.Contains("Integrity check OK? True", Verify(dest));
                Assert.Equal("SHA256", HashOf(dest));
                Assert.Single(received);
                Assert.Equal(1, (int)response["data"]["part"]);
                // The upload body is expected to be larger than the signed file on disk.
                Assert.True((int)response["data"]["bytes"] > new FileInfo(dest).Length);
                // The echoed auth value is itself a JSON string, so it is parsed again to read a
                // field.
                Assert.Equal("Nguyễn Văn A", (string)JObject.Parse((string)response["data"]["auth"])["text2"]);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void CertifiedCopyIsUploadedInPartsInOrder()
        {
            List<string> received = new List<string>();
            HttpListener server = UploadServer("http://127.0.0.1:8742/", received);
            try
            {
                // About 1.5 MB of extra data with multi=1 is expected to give exactly two parts.
                // The first carries no "previous" value. The second carries the server's first
                // answer, which reports part 1.
                JObject response = CertifiedCopy(MakePdf("parts.pdf", 1500 * 1024), "http://127.0.0.1:8742/upload?id=2", 1);

                Assert.Equal(2, received.Count);
                Assert.Equal("", received[0]);
                Assert.Equal(1, (int)JObject.Parse(received[1])["part"]);
                Assert.Equal(2, (int)response["data"]["part"]);
            }
            finally { server.Stop(); }
        }
    }

    public class KeyJobs
    {
        [Fact]
        public void SignToXmlVerifies()
        {
            string[] answer = Sign.SignToXML("<r><data Id=\"data\">Văn bản</data></r>", false);

            XmlDocument doc = new XmlDocument();
            // Whitespace is part of the signed content, so it must be kept, or CheckSignature
            // would compute different digests.
            doc.PreserveWhitespace = true;
            doc.LoadXml(answer[0]);
            SignedXml signed = new SignedXml(doc);
            // Finds the Signature element by its XML-DSig namespace, not by position in the
            // document.
            signed.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            Assert.True(signed.CheckSignature());
            Assert.Contains("CN=UniSign Test Signer", answer[1]);

            // A failure answers empty, and its cause is in the log.
            Assert.Equal(new[] { "" }, Sign.SignToXML("không phải xml", false));
            Assert.Contains("XmlException", File.ReadAllText(Log.GetBaseFolder() + "/log.txt"));
        }

        [Fact]
        public void PublicKeyWithSignVerifiesAndKeysRoundTrip()
        {
            string[] answer = Sign.SignWithPrivateAndExtractPublicKeyToXML();
            RSACryptoServiceProvider publicKey = new RSACryptoServiceProvider();
            publicKey.FromXmlString(answer[0]);
            // answer[0] is the public key as XML, answer[1] the signed text, and answer[2] a
            // base64 signature over that text's UTF-8 bytes with SHA-1.
            Assert.True(publicKey.VerifyData(Encoding.UTF8.GetBytes(answer[1]), new SHA1CryptoServiceProvider(), Convert.FromBase64String(answer[2])));

            X509Store store = new X509Store("MY", StoreLocation.CurrentUser);
            store.Open(OpenFlags.OpenExistingOnly);
            RSACryptoServiceProvider privateKey = (RSACryptoServiceProvider)store.Certificates[0].PrivateKey;
            store.Close();
            // Encrypting with the exported public key and decrypting with the store certificate's
            // private key must return the original text, so both come from the same key pair.
            Assert.Equal("Chữ ký điện tử", Sign.Decrypt(Sign.Encrypt("Chữ ký điện tử", publicKey), privateKey));
        }
    }

    public class ProgramJobs
    {
        /// <summary>
        /// The executables are run from the folder that holds the test assembly.
        /// </summary>
        static string bin = Path.GetDirectoryName(typeof(ProgramJobs).Assembly.Location);
        static string hostsFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "unisign-hosts-" + Guid.NewGuid())).FullName;

        static Process Start(string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", arguments) { WorkingDirectory = bin, UseShellExecute = false };
            // The child processes get SystemRoot pointing at a temp folder, and the test reads the
            // hosts file from that folder afterwards.
            start.EnvironmentVariables["SystemRoot"] = hostsFolder;
            return Process.Start(start);
        }

        // UniSign.exe as users start it: with no register.txt it runs register.exe 1, then serves HTTPS on 9876.
        [Fact]
        public void FirstStartRegistersAndServesOverHttps()
        {
            File.WriteAllText(hostsFolder + "/hosts", "127.0.0.1 localhost\n");
            // Removing register.txt makes the start behave as a first start.
            File.Delete(bin + "/register.txt");
            Process uniSign = Start("UniSign.exe");
            try
            {
                // The callback is global. It accepts the server certificate only by its subject.
                ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, errors) => cert.Subject == "CN=uniplugin.brinotia.vn";
                WebClient client = new WebClient { Encoding = Encoding.UTF8 };
                string key = null;
                // Retries for up to 60 × 500 ms, about 30 seconds, while the service starts.
                for (int i = 0; i < 60 && key == null; i++)
                {
                    try { key = client.DownloadString("https://127.0.0.1:9876/publickey"); }
                    catch (WebException) { Thread.Sleep(500); }
                }
                Assert.Contains("CN=UniSign Test Signer", (string)JArray.Parse(key)[1]);

                JArray signature = JArray.Parse(client.UploadString("https://127.0.0.1:9876/signxml",
                    "{\"data\":\"<r><data Id=\\\"data\\\">x</data></r>\",\"option\":{\"onlyGetSignature\":true}}"));
                Assert.StartsWith("<Signature", (string)signature[0]);

                // A POST without Content-Length gets Mono's own 411; the service must stay up for the next call.
                using (TcpClient tcp = new TcpClient("127.0.0.1", 9876))
                using (SslStream ssl = new SslStream(tcp.GetStream(), false, (s, cert, chain, errors) => true))
                {
                    ssl.AuthenticateAsClient("uniplugin.brinotia.vn");
                    byte[] post = Encoding.ASCII.GetBytes("POST /publickey HTTP/1.1\r\nHost: uniplugin.brinotia.vn\r\n\r\n");
                    ssl.Write(post, 0, post.Length);
                    // Only the status line is read, and it must contain 411.
                    Assert.Contains("411", new StreamReader(ssl).ReadLine());
                }
                // Gives the service a moment to recover before the next request.
                Thread.Sleep(500);

                // A 404 for an unknown path shows that the service still answers after the
                // malformed request.
                WebException notFound = Assert.Throws<WebException>(() => client.DownloadString("https://127.0.0.1:9876/khong-co"));
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)notFound.Response).StatusCode);
            }
            finally { uniSign.Kill(); }

            Assert.True(File.Exists(bin + "/register.txt"));
            Start("register.exe 1").WaitForExit();
            // Running register.exe 1 again must leave exactly one such line in hosts, so a
            // repeated registration adds no duplicate.
            Assert.Single(File.ReadAllLines(hostsFolder + "/hosts"), line => line == "127.0.0.1 uniplugin.brinotia.vn");
        }

        // /openword: cancelling the file dialog answers notok.
        [Fact]
        public void OpenWordCancelledAnswersNotOk()
        {
            UniSign.FormMain form = new UniSign.FormMain(new string[0]);
            JObject response = new JObject();
            System.Windows.Forms.Timer cancel = new System.Windows.Forms.Timer { Interval = 500 };
            // Every 500 ms, each open form other than the main one is cancelled, which dismisses
            // the dialog that OpenWord opens.
            cancel.Tick += (sender, e) => Application.OpenForms.Cast<Form>().Where(open => open != form).ToList().ForEach(open => open.DialogResult = DialogResult.Cancel);
            cancel.Start();
            // The test expects OpenWord to throw after the cancel, with the response already
            // marked notok.
            Assert.ThrowsAny<Exception>(() => form.OpenWord(new SignRequest(new JObject()), response));
            cancel.Stop();
            Assert.Equal("notok", (string)response["status"]);
        }

        [Fact]
        public void LogAppendsToTheBaseFolder()
        {
            string message = "kiểm tra " + Guid.NewGuid();
            Log.println(message);

            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "UniSign"), Log.GetBaseFolder());
            // Each log line ends with a colon followed by the message, so the last line identifies
            // this call.
            Assert.EndsWith(":" + message, File.ReadAllLines(Log.GetBaseFolder() + "/log.txt").Last());
            // These subfolders must exist under the base folder.
            Assert.All(new[] { "upload", "update", "split", "download" }, sub => Assert.True(Directory.Exists(Path.Combine(Log.GetBaseFolder(), sub))));
        }
    }
}
