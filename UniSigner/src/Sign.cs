/*
 * Lets the user pick a currently valid certificate from the current user's personal store in a
 * Windows selection dialog, then uses its private key to sign PDFs, raw data or XML. It also
 * prints verification reports for PDF signatures to the console. Each public PDF overload picks a
 * certificate, converts it and its chain to BouncyCastle certificates, and wraps the key as an
 * iText external signature. It then passes a reader and a signer to a private overload that sets
 * the visible appearance and calls SignDetached. The text-stamp overload keeps its choice in the
 * static lastCert. Verification runs from VerifySignatures through VerifySignature, which reads
 * the PKCS#7 data, checks the chain against ks and checks revocation by OCSP, then CRL.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.X509;
using iText.Signatures;
using iText.Kernel.Pdf;
using Org.BouncyCastle.Crypto;
using iText.Kernel.Geom;
using Org.BouncyCastle.Ocsp;
using iText.IO.Image;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Security.Certificates;
using System.Net.Mail;

using System.IO;
using System.Drawing;
using Logger;
using System.Security.Cryptography.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;
using Rectangle = iText.Kernel.Geom.Rectangle;

namespace UniSigner
{
    public partial class Sign
    {

        /// <summary>
        /// Certificates that VerifySignature passes to CertificateVerification.VerifyCertificates
        /// as the reference set for checking signing chains.
        /// </summary>
        static List<X509Certificate> ks;
        /// <summary>
        /// Certificate chosen by the text-stamp SignPDF overload; once it is set, that overload
        /// signs with it again without showing the selection dialog.
        /// </summary>
        public static X509Certificate2 lastCert = null;
        /// <summary>
        /// Signs src into dest with a graphic-only 100x100 signature at (x, y) on the given page;
        /// the chain passed to iText holds only the selected certificate, without its issuers.
        /// </summary>
        public static void SignPDF(String src, String dest, ImageData picture,
            int x, int y, int page)
        {
            // Any exception, including one raised while signing, is logged and dest is deleted, so
            // no partly written output file is left behind.
            try
            {
                X509Store store = new X509Store("MY", StoreLocation.CurrentUser);
                store.Open(OpenFlags.OpenExistingOnly);

                X509Certificate2Collection certcol = store.Certificates;
                // Only certificates whose validity period includes the current time are offered;
                // passing false means they are not also checked for chain trust.
                X509Certificate2Collection currentCerts = certcol.Find(X509FindType.FindByTimeValid, DateTime.Now, false);
                // With single selection the dialog returns zero or one certificate; cancelling
                // gives an empty collection, so the Count check below skips signing.
                X509Certificate2Collection signers = X509Certificate2UI.SelectFromCollection(currentCerts, "Chọn chữ ký số", "Chọn chữ ký số từ các chứng thư số dưới đây", X509SelectionFlag.SingleSelection);
                store.Close();
                if (signers.Count == 1)
                {

                    X509Certificate[] chain = new X509Certificate[1];
                    // iText's signer works with BouncyCastle certificates, so the DER bytes of the
                    // Windows certificate are parsed again into that type.
                    chain[0] = new X509CertificateParser().ReadCertificate(signers[0].RawData);
                    // Wraps the selected certificate's private key so iText can have the signature
                    // value computed through it, with SHA-256 as the digest.
                    IExternalSignature pks = new X509Certificate2Signature(signers[0], "SHA-256");
                    using (PdfReader r = new PdfReader(src))
                    using (FileStream os = new FileStream(dest, FileMode.Create))
                    {
                        // Append mode writes the signature as an incremental update, so the
                        // original bytes of src and any signatures already in it stay unchanged.
                        PdfSigner signer = new PdfSigner(r, os, new StampingProperties().UseAppendMode());
                        SignPDF(r, signer, chain, pks, "SHA-256", PdfSigner.CryptoStandard.CMS, picture, x, y, 100, 100,  page);
                    }
                    // Reset releases the resources held by the selected certificate object once
                    // the output stream has been closed.
                    signers[0].Reset();
                }
            }
            catch (Exception ex)
            {
                Log.println(ex.ToString());
                File.Delete(dest);
            }
        }

        /// <summary>
        /// Signs with a text appearance that shows reason and location in the rectangle (x, y,
        /// width, height) on the given page; unlike the image overload, exceptions reach the
        /// caller.
        /// </summary>
        public static void SignPDF(Dictionary<string,string> config,
           string src, string dest, string reason, string location  ,
            int x, int y, int width, int height, int page)
        {

            X509Store store = new X509Store("MY", StoreLocation.CurrentUser);
            store.Open(OpenFlags.OpenExistingOnly);

            X509Certificate2Collection certcol = store.Certificates;
            X509Certificate2Collection currentCerts = certcol.Find(X509FindType.FindByTimeValid, DateTime.Now, false);
            X509Certificate2Collection signers = X509Certificate2UI.SelectFromCollection(currentCerts, "Chọn chữ ký số", "Chọn chữ ký số từ các chứng thư số dưới đây", X509SelectionFlag.SingleSelection);
            store.Close();
            if (signers.Count == 1)
            {
                IList<X509Certificate> chains = new List<X509Certificate>();
                X509Chain x509Chain = new X509Chain();
                // ChainElements runs from the selected certificate toward the root, and that order
                // is kept, because the signature takes the first entry as the signing certificate.
                x509Chain.Build(signers[0]);
                foreach(X509ChainElement ele in x509Chain.ChainElements)
                {
                    chains.Add(new X509CertificateParser().ReadCertificate(ele.Certificate.RawData));
                }
                IExternalSignature pks = new X509Certificate2Signature(signers[0], "SHA-256");
                using (PdfReader r = new PdfReader(src))
                using (FileStream os = new FileStream(dest, FileMode.Create))
                {
                    PdfSigner signer = new PdfSigner(r, os, new StampingProperties());
                    SignPDF(config, r, signer, chains.ToArray(), pks, "SHA-256", PdfSigner.CryptoStandard.CMS, reason, location, x, y, width, height, page);
                }
                signers[0].Reset();
            }
           
        }

       

        /// <summary>
        /// Signs with a three-line text stamp near the top right of page 1; pageSize gives the page
        /// width and height used to place the box.
        /// </summary>
        public static void SignPDF(String src, String dest, 
            String text1, String text2, String  text3,  SizeF pageSize)
        {

            // The dialog appears only while no certificate is remembered; if the user cancels,
            // lastCert stays null and the block below does nothing.
            if (lastCert == null)
            {
                X509Store store = new X509Store("MY", StoreLocation.CurrentUser);
                store.Open(OpenFlags.OpenExistingOnly);

                X509Certificate2Collection certcol = store.Certificates;
                X509Certificate2Collection currentCerts = certcol.Find(X509FindType.FindByTimeValid, DateTime.Now, false);
                X509Certificate2Collection signers = X509Certificate2UI.SelectFromCollection(currentCerts, "Chọn chữ ký số", "Chọn chữ ký số từ các chứng thư số dưới đây", X509SelectionFlag.SingleSelection);
                store.Close();
                if (signers.Count == 1)
                {
                    lastCert = signers[0];
                }
            }

            if (lastCert != null)
            {
                IList<X509Certificate> chains = new List<X509Certificate>();
                X509Chain x509Chain = new X509Chain();
                x509Chain.Build(lastCert);
                foreach (X509ChainElement ele in x509Chain.ChainElements)
                {
                    chains.Add(new X509CertificateParser().ReadCertificate(ele.Certificate.RawData));
                }
                IExternalSignature pks = new X509Certificate2Signature(lastCert, "SHA-256");
                using (PdfReader r = new PdfReader(src))
                using (FileStream os = new FileStream(dest, FileMode.Create))
                {
                    PdfSigner signer = new PdfSigner(r, os, new StampingProperties());
                    SignPDF(r, signer, chains.ToArray(), pks, "SHA-256", PdfSigner.CryptoStandard.CMS,  text1, text2, text3,  pageSize);
                }
            }

        }


        /// <summary>
        /// Graphic-only appearance: the creator, reason and location strings and their captions are
        /// emptied, so only the picture is drawn in a rectangle whose lower-left corner is (x, y).
        /// </summary>
        private static void SignPDF(PdfReader src, PdfSigner signer,X509Certificate[] chain, IExternalSignature pk, String digestAlgorithm,
            PdfSigner.CryptoStandard subfilter ,ImageData  picture, int x, int y, int width, int height,  int page)
        {
            Rectangle rect = new Rectangle(x,y,width,height);
            PdfSignatureAppearance appearance = signer.GetSignatureAppearance();
            appearance.SetRenderingMode(PdfSignatureAppearance.RenderingMode.GRAPHIC).
                SetSignatureCreator("").
                SetReason("").
                SetReasonCaption("").
                SetLocationCaption("").
                SetLocation("").
                SetSignatureGraphic(picture).
                SetReuseAppearance(false).
                SetPageRect(rect).
                SetPageNumber(page);
            // Every signature made by this overload gets the same field name.
            signer.SetFieldName("sig");
            // No CRL clients, no OCSP client and no timestamp server are used; an estimated size
            // of 0 lets iText choose how much space to reserve for the signature.
            signer.SignDetached(pk, chain, null, null, null, 0, subfilter);
        }

        /// <summary>
        /// Description appearance with reason and location captions; when config has a "text" key,
        /// its value replaces the text iText would otherwise compose for the visible box.
        /// </summary>
        private static void SignPDF(Dictionary<string, string> config, PdfReader src, PdfSigner signer, X509Certificate[] chain, IExternalSignature pk, String digestAlgorithm,
            PdfSigner.CryptoStandard subfilter, String reason, String location, int x, int y, int width, int height, int page)
        {
            Rectangle rect = new Rectangle(x, y, width, height);
            PdfSignatureAppearance appearance = signer.GetSignatureAppearance();
            appearance.SetRenderingMode(PdfSignatureAppearance.RenderingMode.DESCRIPTION).
                SetReasonCaption("Lý do: ").
                SetReason(reason).
                SetLocationCaption("Địa điểm: ").
                SetLocation(location).
                SetReuseAppearance(false).
                SetPageRect(rect).
                SetPageNumber(page);
            // Without this key, iText builds the visible text itself from the signer name, the
            // date, the reason and the location.
            if (config.ContainsKey("text"))
                appearance.SetLayer2Text(config["text"]);
            signer.SignDetached(pk, chain, null, null, null, 0, subfilter);
        }

        /// <summary>
        /// Dấu sao y: ba dòng chữ trong khung ở góc trên bên phải trang 1
        /// </summary>
        private static void SignPDF(PdfReader src, PdfSigner signer, X509Certificate[] chain, IExternalSignature pk, String digestAlgorithm,
            PdfSigner.CryptoStandard subfilter, String text1, String text2, String text3, SizeF pageSize)
        {
            // The box is 200 wide and 60 tall, with its lower-left corner 220 in from the right
            // edge and 80 down from the top; for a 595x842 page that gives (375, 762), leaving a
            // 20-unit margin on the right and at the top.
            Rectangle rect = new Rectangle(pageSize.Width - 220, pageSize.Height - 80, 200, 60);
            PdfSignatureAppearance appearance = signer.GetSignatureAppearance();
            // No field name is set here, so the signer's default field naming applies; the page
            // number is fixed at 1 whatever the document length.
            appearance.SetRenderingMode(PdfSignatureAppearance.RenderingMode.DESCRIPTION).
                SetLayer2Text(text1 + "\n" + text2 + "\n" + text3).
                SetReuseAppearance(false).
                SetPageRect(rect).
                SetPageNumber(1);
            signer.SignDetached(pk, chain, null, null, null, 0, subfilter);
        }

        /// <summary>
        /// Verifies all the signatures in a file
        /// </summary>
        /// <param name="path">Path to the original file</param>
        public static void VerifySignatures(string path)
        {
            // The reader belongs to pdfDoc and is closed with it after every signature field has
            // been reported.
            PdfDocument pdfDoc = new PdfDocument(new PdfReader(path));
            SignatureUtil su = new SignatureUtil(pdfDoc);
            IList<string> names = su.GetSignatureNames();
            System.Console.WriteLine(path);

            foreach (string name in names)
            {
                System.Console.WriteLine("===== " + name + " =====");
                VerifySignature(su, name);
            }
            pdfDoc.Close();
        }

        /// <summary>
        /// Verifies a single signature
        /// </summary>
        /// <param name="signUtil">SignatureUtility object</param>
        /// <param name="name">the name of the signature field</param>
        /// <returns>the PKCS#7 object of the signature</returns>
        public static PdfPKCS7 VerifySignature(SignatureUtil signUtil, string name)
        {
            // Reads the signature and prints its integrity check before any certificate check is
            // done.
            PdfPKCS7 pkcs7 = GetSignatureData(signUtil, name);
            X509Certificate[] certs = pkcs7.GetSignCertificateChain();
            DateTime signDate = pkcs7.GetTimeStampDate();
            // A year of 9999 or 1 is treated as meaning the signature has no timestamp token, so
            // the signing time stated inside the signature is used instead.
            if (signDate.Year == 9999 || signDate.Year == 1)
                signDate = pkcs7.GetSignDate();
            // An empty list means each certificate in the chain passed against ks at signDate;
            // otherwise the message of each error is printed.
            IList<VerificationException> errors = CertificateVerification.VerifyCertificates(certs, ks, signDate);
            if (errors.Count == 0)
            {
                System.Console.WriteLine("Certificates verified against the KeyStore");
            }
            else
            {
                System.Console.WriteLine(String.Join("\n", errors.Select(error => error.Message)));
            }

            for (int i = 0; i < certs.Length; i++)
            {
                X509Certificate cert = certs[i];
                System.Console.WriteLine(
                  "=== Certificate " + i + " ===");
                ShowCertificateInfo(cert, signDate.ToUniversalTime());
            }

            // certs[0] is the signing certificate; the issuer is the next entry, or null when the
            // signature embeds only one certificate.
            X509Certificate signCert = certs[0];
            X509Certificate issuerCert = (certs.Length > 1 ? certs[1] : null);
            System.Console.WriteLine(
              "=== Checking validity of the document at the time of signing ===");
            // Revocation is checked twice, once at the signing time and once now, so a certificate
            // revoked after signing appears only in the second report.
            CheckRevocation(pkcs7, signCert, issuerCert, signDate.ToUniversalTime());
            System.Console.WriteLine(
              "=== Checking validity of the document today ===");
            CheckRevocation(pkcs7, signCert, issuerCert, DateTime.Now);
            return pkcs7;
        }

        /// <summary>
        /// Shows details of a certificate
        /// </summary>
        /// <param name="cert">the certificate</param>
        /// <param name="signDate">the moment that needs to be checked</param>
        public static void ShowCertificateInfo(X509Certificate cert, DateTime signDate)
        {
            System.Console.WriteLine("Issuer: " + cert.IssuerDN);
            System.Console.WriteLine("Subject: " + cert.SubjectDN);
            System.Console.WriteLine("Valid from: " + cert.NotBefore.ToUniversalTime().ToString("yyyy-MM-dd"));
            System.Console.WriteLine("Valid to: " + cert.NotAfter.ToUniversalTime().ToString("yyyy-MM-dd"));
            // CheckValidity reports a failure by throwing rather than returning false, so each
            // outcome is printed from its own catch; the second check below uses the current time.
            try
            {
                cert.CheckValidity(signDate);
                System.Console.WriteLine("The certificate was valid at the time of signing.");
            }
            catch (CertificateExpiredException)
            {
                System.Console.WriteLine("The certificate was expired at the time of signing.");
            }
            catch (CertificateNotYetValidException)
            {
                System.Console.WriteLine("The certificate wasn't valid yet at the time of signing.");
            }
            try
            {
                cert.CheckValidity();
                System.Console.WriteLine("The certificate is still valid.");
            }
            catch (CertificateExpiredException)
            {
                System.Console.WriteLine("The certificate has expired.");
            }
            catch (CertificateNotYetValidException)
            {
                System.Console.WriteLine("The certificate isn't valid yet.");
            }
        }

        /// <summary>
        /// Retrieves the PKCS#7 object for a signature
        /// </summary>
        /// <param name="signUtil">SignatureUtility object</param>
        /// <param name="name">name the name of the signature field</param>
        /// <returns>a PKCS#7 object</returns>
        public static PdfPKCS7 GetSignatureData(SignatureUtil signUtil, string name)
        {
            // The revision number shows which incremental update holds this signature; coverage is
            // false when bytes were appended after it was written.
            PdfPKCS7 pkcs7 = signUtil.ReadSignatureData(name);
            System.Console.WriteLine(
              "Signature covers whole document: " + signUtil.SignatureCoversWholeDocument(name));
            System.Console.WriteLine(
              "Document revision: " + signUtil.GetRevision(name) + " of " + signUtil.GetTotalRevisions());
            // Hashes the signed byte ranges and checks the signature value against the embedded
            // certificate; certificate trust is not judged here.
            System.Console.WriteLine(
              "Integrity check OK? " + pkcs7.VerifySignatureIntegrityAndAuthenticity());
            return pkcs7;
        }

        /// <summary>
        /// Tries OCSP responses embedded in the signature first, and builds a CRL check from the
        /// embedded CRLs only when OCSP produced no confirmation; null means no further verifier is
        /// chained.
        /// </summary>
        private static void CheckRevocation(PdfPKCS7 pkcs7, X509Certificate signCert, X509Certificate issuerCert, DateTime date)
        {
            IList<BasicOcspResp> ocsps = new List<BasicOcspResp>();
            if (pkcs7.GetOcsp() != null) //  you can check if a response is included
                ocsps.Add(pkcs7.GetOcsp());

            OCSPVerifier ocspVerifier = new OCSPVerifier(null, ocsps);
            // An empty list means no OCSP response confirmed the certificate status at date.
            IList<VerificationOK> verification = ocspVerifier.Verify(signCert, issuerCert, date);
            if (verification.Count == 0)
            {
                IList<X509Crl> crls = new List<X509Crl>();
                if (pkcs7.GetCRLs() != null)
                {
                    foreach (X509Crl crl in pkcs7.GetCRLs())
                    {
                        crls.Add(crl);
                    }
                }
                CRLVerifier crlVerifier = new CRLVerifier(null, crls);
                IList<VerificationOK> result = crlVerifier.Verify(signCert, issuerCert, date);
                foreach (VerificationOK v in result)
                {
                    verification.Add(v);
                }
            }
            // Still empty after both steps means neither method confirmed the status; otherwise
            // each confirmation is printed.
            if (verification.Count == 0)
            {
                System.Console.WriteLine("The signing certificate couldn't be verified");
            }
            else
            {
                foreach (VerificationOK v in verification)
                    System.Console.WriteLine(v);
            }
        }

        /// <summary>
        /// Encrypts the UTF-8 bytes with PKCS#1 v1.5 padding (false means no OAEP) and returns
        /// Base64; one call handles at most the key size in bytes minus 11, which is 245 bytes for
        /// a 2048-bit key.
        /// </summary>
        public static string Encrypt(string plainText, RSACryptoServiceProvider key)
        {
            var data = System.Text.Encoding.UTF8.GetBytes(plainText);
            var cipherbytes = key.Encrypt(data, false);
            var cipherText = Convert.ToBase64String(cipherbytes);
            return cipherText;

        }

        /// <summary>
        /// Reverses Encrypt by decoding Base64, decrypting with PKCS#1 v1.5 and decoding UTF-8; key
        /// must contain the private part.
        /// </summary>
        public static string Decrypt(string encryptedText, RSACryptoServiceProvider key)
        {
            var cipherbytes = Convert.FromBase64String(encryptedText);
            var bytes = key.Decrypt(cipherbytes, false);
            var plainText = System.Text.Encoding.UTF8.GetString(bytes);
            return plainText;

        }
        /// <summary>
        /// Signs the UTF-8 bytes of the selected certificate's subject with SHA-1 and returns the
        /// public-key XML, the subject and the Base64 signature, in that order; a cancelled dialog
        /// or any exception gives three empty strings.
        /// </summary>
        public static string[] SignWithPrivateAndExtractPublicKeyToXML()
        {
            try
            {

                X509Store store = new X509Store("MY", StoreLocation.CurrentUser);
                store.Open(OpenFlags.OpenExistingOnly);

                X509Certificate2Collection certcol = store.Certificates;
                X509Certificate2Collection currentCerts = certcol.Find(X509FindType.FindByTimeValid, DateTime.Now, false);
                X509Certificate2Collection signers = X509Certificate2UI.SelectFromCollection(currentCerts, "Chọn chữ ký số", "Chọn chữ ký số từ các chứng thư số dưới đây", X509SelectionFlag.SingleSelection);
                store.Close();
                if (signers.Count == 1)
                {
                    X509Certificate2Signature pks = new X509Certificate2Signature(signers[0], "SHA-1");
                    String data = Convert.ToBase64String(pks.Sign(System.Text.Encoding.UTF8.GetBytes(signers[0].Subject)));
                    // ToXmlString(false) exports only the public parameters, the modulus and the
                    // exponent.
                    string publickeyXML = signers[0].PublicKey.Key.ToXmlString(false);
                    string publicKeySubject = signers[0].Subject;
                    RSACryptoServiceProvider rsaVerifier = new RSACryptoServiceProvider();
                    rsaVerifier.ExportParameters(true);
                    rsaVerifier.FromXmlString(publickeyXML);
                   
                    bool isEqual = rsaVerifier.VerifyData(System.Text.Encoding.UTF8.GetBytes(signers[0].Subject), new SHA1CryptoServiceProvider(), Convert.FromBase64String(data));
                    signers[0].Reset();
                    return new string[] { publickeyXML, publicKeySubject ,data};

                }
            }
            catch (Exception ex)
            {
                Log.println(ex.ToString());
            }
            return new string[] { "", "" ,""};
        }

        /// <summary>
        /// Returns the selected certificate's public-key XML and subject without using its private
        /// key; a cancelled dialog or any exception gives two empty strings.
        /// </summary>
        public static string[] ExtractPublicKeyToXML()
        {
            try
            {

                X509Store store = new X509Store("MY", StoreLocation.CurrentUser);
                store.Open(OpenFlags.OpenExistingOnly);

                X509Certificate2Collection certcol = store.Certificates;
                X509Certificate2Collection currentCerts = certcol.Find(X509FindType.FindByTimeValid, DateTime.Now, false);
                X509Certificate2Collection signers = X509Certificate2UI.SelectFromCollection(currentCerts, "Chọn chữ ký số", "Chọn chữ ký số từ các chứng thư số dưới đây", X509SelectionFlag.SingleSelection);
                store.Close();
                if (signers.Count == 1)
                {
                    string publickeyXML = signers[0].PublicKey.Key.ToXmlString(false);
                    string publicKeySubject = signers[0].Subject;
                    signers[0].Reset();
                    return new string[] { publickeyXML, publicKeySubject };

                }
            }
            catch (Exception ex)
            {
            Log.println(ex.StackTrace);
            }
            return new string[] { "", "" };
        }

        /// <summary>
        /// Signs doc as XML through Util.SignXml with the selected key, referencing "#data", and
        /// returns the signed result, the subject and the certificate's X509Data XML; on failure a
        /// one-element array comes back, so callers must check the length before reading index 1 or
        /// 2.
        /// </summary>
        public static String[] SignToXML(String doc, bool onlyGetSignature)
        {
            try
            {
                X509Store store = new X509Store("MY", StoreLocation.CurrentUser);
                store.Open(OpenFlags.OpenExistingOnly);

                X509Certificate2Collection certcol = store.Certificates;
                X509Certificate2Collection currentCerts = certcol.Find(X509FindType.FindByTimeValid, DateTime.Now, false);
                X509Certificate2Collection signers = X509Certificate2UI.SelectFromCollection(currentCerts, "Chọn chữ ký số", "Chọn chữ ký số từ các chứng thư số dưới đây", X509SelectionFlag.SingleSelection);
                store.Close();
                if (signers.Count == 1)
                {
                    // The cast works only when the private key is exposed as
                    // RSACryptoServiceProvider; any other key type throws InvalidCastException,
                    // which the catch logs.
                    RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)signers[0].PrivateKey;

                    //Thêm chữ ký số vào xml
                    string signatureCertificate = Util.SignXml(doc, signers[0], rsa, new string[] { "#data" }, onlyGetSignature);
                    // X509Data built from the certificate holds its encoded form; GetXml renders
                    // it as an XML element for the caller.
                    KeyInfoX509Data x509KeyInfo = new KeyInfoX509Data(signers[0]);

                    return new string[] { signatureCertificate, signers[0].Subject, x509KeyInfo.GetXml().OuterXml};
                }
            }
            catch (Exception ex)
            {
                Log.println(ex.ToString());
            }
            return new string[] {""};
        }
    }
}
