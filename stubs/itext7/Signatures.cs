// Replacement for iText 7 (iText.Signatures): only the members that UniSigner calls, handed on to
// iTextSharp.LGPLv2.Core and BouncyCastle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using iText.IO.Image;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.X509;
using PdfDocument = iText.Kernel.Pdf.PdfDocument;
using PdfReader = iText.Kernel.Pdf.PdfReader;
using Rectangle = iText.Kernel.Geom.Rectangle;

namespace iText.Signatures
{
    public interface IExternalSignature : iTextSharp.text.pdf.security.IExternalSignature
    {
    }

    public class X509Certificate2Signature : iTextSharp.text.pdf.security.X509Certificate2Signature, IExternalSignature
    {
        public X509Certificate2Signature(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, string hashAlgorithm)
            : base(certificate, hashAlgorithm)
        {
        }
    }

    public class PdfSignatureAppearance
    {
        public enum RenderingMode { DESCRIPTION, NAME_AND_DESCRIPTION, GRAPHIC_AND_DESCRIPTION, GRAPHIC }

        internal RenderingMode Mode = RenderingMode.DESCRIPTION;
        internal string SignatureCreator = "", Reason = "", Location = "", ReasonCaption = "Reason: ", LocationCaption = "Location: ", Layer2Text;
        internal ImageData Graphic;
        internal Rectangle PageRect = new Rectangle(0, 0, 0, 0);
        internal int PageNumber = 1;

        /// <summary>
        /// ApplyTo only tells GRAPHIC apart. NAME_AND_DESCRIPTION and GRAPHIC_AND_DESCRIPTION draw
        /// as DESCRIPTION here, whereas iText 7 adds the signer name or the picture beside the
        /// text.
        /// </summary>
        public PdfSignatureAppearance SetRenderingMode(RenderingMode mode) { Mode = mode; return this; }
        public PdfSignatureAppearance SetSignatureCreator(string creator) { SignatureCreator = creator; return this; }
        public PdfSignatureAppearance SetReason(string reason) { Reason = reason; return this; }
        public PdfSignatureAppearance SetReasonCaption(string caption) { ReasonCaption = caption; return this; }
        public PdfSignatureAppearance SetLocationCaption(string caption) { LocationCaption = caption; return this; }
        public PdfSignatureAppearance SetLocation(string location) { Location = location; return this; }
        public PdfSignatureAppearance SetSignatureGraphic(ImageData graphic) { Graphic = graphic; return this; }
        /// <summary>
        /// The flag is dropped here, whereas iText 7 uses it to reuse an existing field's
        /// appearance.
        /// </summary>
        public PdfSignatureAppearance SetReuseAppearance(bool reuse) { return this; }
        public PdfSignatureAppearance SetPageRect(Rectangle rect) { PageRect = rect; return this; }
        public PdfSignatureAppearance SetPageNumber(int page) { PageNumber = page; return this; }
        public PdfSignatureAppearance SetLayer2Text(string text) { Layer2Text = text; return this; }

        // Draws the box on the iTextSharp appearance: the picture alone for GRAPHIC, else the layer-2 text
        // or the usual description built from the captions.
        internal void ApplyTo(iTextSharp.text.pdf.PdfSignatureAppearance sap, X509Certificate signCert, string fieldName)
        {
            sap.SetVisibleSignature(new iTextSharp.text.Rectangle(PageRect.GetX(), PageRect.GetY(),
                PageRect.GetX() + PageRect.GetWidth(), PageRect.GetY() + PageRect.GetHeight()), PageNumber, fieldName);
            sap.Reason = Reason;
            sap.Location = Location;
            sap.SignatureCreator = SignatureCreator;
            sap.Acro6Layers = true;
            sap.Render = iTextSharp.text.pdf.PdfSignatureAppearance.SignatureRender.Description;
            if (Mode == RenderingMode.GRAPHIC)
            {
                sap.Image = Graphic.Image;
                sap.Layer2Text = "";
                return;
            }
            sap.Layer2Text = Layer2Text ?? "Digitally signed by " + PdfPkcs7.GetSubjectFields(signCert).GetField("CN")
                + "\nDate: " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss zzz")
                + (string.IsNullOrEmpty(Reason) ? "" : "\n" + ReasonCaption + Reason)
                + (string.IsNullOrEmpty(Location) ? "" : "\n" + LocationCaption + Location);
            // Embeds the first of these fonts that exists, so that Identity-H text beyond Latin-1
            // can show. If neither exists, iTextSharp's default font is kept. iText 7 uses
            // Helvetica unless SetLayer2Font is called.
            foreach (string font in new[] { Environment.GetFolderPath(Environment.SpecialFolder.Fonts) + "/arial.ttf", "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf" })
            {
                if (File.Exists(font))
                {
                    sap.Layer2Font = new iTextSharp.text.Font(BaseFont.CreateFont(font, BaseFont.IDENTITY_H, BaseFont.EMBEDDED));
                    break;
                }
            }
        }
    }

    public class PdfSigner
    {
        public enum CryptoStandard { CMS, CADES }

        private readonly PdfStamper stamper;
        private readonly PdfSignatureAppearance appearance = new PdfSignatureAppearance();
        private string fieldName;

        public PdfSigner(PdfReader reader, Stream outputStream, StampingProperties properties)
        {
            stamper = PdfStamper.CreateSignature(reader.Reader, outputStream, '\0', null, properties.AppendMode);
        }

        public PdfSignatureAppearance GetSignatureAppearance() { return appearance; }
        public void SetFieldName(string fieldName) { this.fieldName = fieldName; }

        public void SignDetached(IExternalSignature externalSignature, X509Certificate[] chain, ICollection<ICrlClient> crlList,
            IOcspClient ocspClient, ITsaClient tsaClient, int estimatedSize, CryptoStandard sigtype)
        {
            appearance.ApplyTo(stamper.SignatureAppearance, chain[0], fieldName);
            MakeSignature.SignDetached(stamper.SignatureAppearance, externalSignature, chain, crlList, ocspClient, tsaClient, estimatedSize,
                sigtype == CryptoStandard.CMS ? iTextSharp.text.pdf.security.CryptoStandard.Cms : iTextSharp.text.pdf.security.CryptoStandard.Cades);
        }
    }

    public class PdfPKCS7
    {
        private readonly PdfPkcs7 pkcs7;
        internal PdfPKCS7(PdfPkcs7 pkcs7) { this.pkcs7 = pkcs7; }

        public X509Certificate[] GetSignCertificateChain() { return pkcs7.SignCertificateChain; }
        public DateTime GetTimeStampDate() { return pkcs7.TimeStampToken == null ? DateTime.MaxValue : pkcs7.TimeStampDate; }
        public DateTime GetSignDate() { return pkcs7.SignDate; }
        public BasicOcspResp GetOcsp() { return pkcs7.Ocsp; }
        public ICollection<X509Crl> GetCRLs() { return pkcs7.CrLs == null ? null : pkcs7.CrLs.Cast<X509Crl>().ToList(); }

        public bool VerifySignatureIntegrityAndAuthenticity()
        {
            return pkcs7.Verify() && (pkcs7.TimeStampToken == null || pkcs7.VerifyTimestampImprint());
        }
    }

    public class SignatureUtil
    {
        private readonly AcroFields fields;
        public SignatureUtil(PdfDocument document) { fields = document.Reader.Reader.AcroFields; }

        public IList<string> GetSignatureNames() { return fields.GetSignatureNames(); }
        public PdfPKCS7 ReadSignatureData(string name) { return new PdfPKCS7(fields.VerifySignature(name)); }
        public bool SignatureCoversWholeDocument(string name) { return fields.SignatureCoversWholeDocument(name); }
        public int GetRevision(string name) { return fields.GetRevision(name); }
        public int GetTotalRevisions() { return fields.TotalRevisions; }
    }

    public class VerificationException : Exception
    {
        public VerificationException(X509Certificate cert, string message)
            : base("Certificate " + (cert == null ? "Unknown" : cert.SubjectDN.ToString()) + " failed: " + message)
        {
        }
    }

    public class VerificationOK
    {
        private readonly X509Certificate certificate;
        private readonly Type verifierClass;
        private readonly string message;

        public VerificationOK(X509Certificate certificate, Type verifierClass, string message)
        {
            this.certificate = certificate;
            this.verifierClass = verifierClass;
            this.message = message;
        }

        public override string ToString()
        {
            return (certificate == null ? "" : certificate.SubjectDN + " verified with ") + verifierClass.Name + ": " + message;
        }
    }

    public static class CertificateVerification
    {
        // A null keystore means no trusted certificates: the chain must then verify within itself.
        public static IList<VerificationException> VerifyCertificates(X509Certificate[] certs, ICollection<X509Certificate> keystore, DateTime calendar)
        {
            IList<VerificationException> result = new List<VerificationException>();
            // iTextSharp reports only the first failure, so the list has at most one entry,
            // whereas iText 7 adds one entry per failed check.
            object[] failed = PdfPkcs7.VerifyCertificates(certs, new List<X509Certificate>(keystore ?? new X509Certificate[0]), null, calendar);
            if (failed != null)
                result.Add(new VerificationException((X509Certificate)failed[0], (string)failed[1]));
            return result;
        }
    }

    public class OCSPVerifier
    {
        private readonly IList<BasicOcspResp> ocsps;

        /// <summary>
        /// The verifier argument is dropped: unlike iText 7, no next verifier is called, and only
        /// the given responses are checked, none being fetched online.
        /// </summary>
        public OCSPVerifier(object verifier, IList<BasicOcspResp> ocsps) { this.ocsps = ocsps; }

        public IList<VerificationOK> Verify(X509Certificate signCert, X509Certificate issuerCert, DateTime signDate)
        {
            IList<VerificationOK> result = new List<VerificationOK>();
            int valid = ocsps.Count(ocsp => IsValid(ocsp, signCert, issuerCert, signDate));
            if (valid > 0)
                result.Add(new VerificationOK(signCert, GetType(), "Valid OCSPs Found: " + valid));
            return result;
        }

        // Signed by the issuer or by a responder certificate that the issuer signed, for this certificate,
        // current at that date and answering good; a revoked answer throws.
        private static bool IsValid(BasicOcspResp ocsp, X509Certificate signCert, X509Certificate issuerCert, DateTime date)
        {
            if (issuerCert == null)
                return false;
            bool signedByIssuer = ocsp.Verify(issuerCert.GetPublicKey())
                || (ocsp.GetCerts() ?? new X509Certificate[0]).Any(c => c.IsSignatureValid(issuerCert.GetPublicKey()) && ocsp.Verify(c.GetPublicKey()));
            if (!signedByIssuer)
                return false;
            foreach (SingleResp resp in ocsp.Responses)
            {
                if (!resp.GetCertID().MatchesIssuer(issuerCert) || !resp.GetCertID().SerialNumber.Equals(signCert.SerialNumber))
                    continue;
                DateTime nextUpdate = resp.NextUpdate ?? resp.ThisUpdate.AddMinutes(180);
                if (date.ToUniversalTime() > nextUpdate.ToUniversalTime())
                    continue;
                if (resp.GetCertStatus() == CertificateStatus.Good)
                    return true;
                if (resp.GetCertStatus() is RevokedStatus)
                    throw new VerificationException(signCert, "The certificate has been revoked.");
            }
            return false;
        }
    }

    public class CRLVerifier
    {
        private readonly IList<X509Crl> crls;

        /// <summary>
        /// As in OCSPVerifier, the verifier argument is dropped and no CRL is downloaded, whereas
        /// iText 7 can chain on to the next verifier and fetch CRLs online.
        /// </summary>
        public CRLVerifier(object verifier, IList<X509Crl> crls) { this.crls = crls; }

        public IList<VerificationOK> Verify(X509Certificate signCert, X509Certificate issuerCert, DateTime signDate)
        {
            IList<VerificationOK> result = new List<VerificationOK>();
            int valid = crls.Count(crl => IsValid(crl, signCert, issuerCert, signDate));
            if (valid > 0)
                result.Add(new VerificationOK(signCert, GetType(), "Valid CRLs found: " + valid));
            return result;
        }

        // Issued by the certificate's issuer, signed by it, current at that date; a listed revocation
        // before that date throws.
        private static bool IsValid(X509Crl crl, X509Certificate signCert, X509Certificate issuerCert, DateTime date)
        {
            DateTime when = date.ToUniversalTime();
            if (issuerCert == null || !crl.IssuerDN.Equivalent(signCert.IssuerDN) || !crl.IsSignatureValid(issuerCert.GetPublicKey())
                || when < crl.ThisUpdate.ToUniversalTime() || (crl.NextUpdate != null && when > crl.NextUpdate.Value.ToUniversalTime()))
                return false;
            X509CrlEntry entry = crl.GetRevokedCertificate(signCert.SerialNumber);
            if (entry != null && entry.RevocationDate.ToUniversalTime() <= when)
                throw new VerificationException(signCert, "The certificate has been revoked.");
            return true;
        }
    }
}
