using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace UniSigner
{
    public class Util
    {
        /// <summary>
        /// Ký XML: mỗi URI trong references (vd "#data": phần tử có Id="data") một Reference với
        /// enveloped-signature transform, chứng thư số trong KeyInfo. Trả về riêng phần tử Signature
        /// khi onlyGetSignature, ngược lại cả tài liệu với chữ ký gắn vào cuối phần tử gốc.
        /// </summary>
        public static string SignXml(string doc, X509Certificate2 cert, RSACryptoServiceProvider rsa, string[] references, bool onlyGetSignature)
        {
            XmlDocument xml = new XmlDocument();
            xml.PreserveWhitespace = true;
            xml.LoadXml(doc);

            SignedXml signedXml = new SignedXml(xml);
            signedXml.SigningKey = rsa;
            foreach (string uri in references)
            {
                Reference reference = new Reference(uri);
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signedXml.AddReference(reference);
            }
            KeyInfo keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(cert));
            signedXml.KeyInfo = keyInfo;
            signedXml.ComputeSignature();

            XmlElement signature = signedXml.GetXml();
            if (onlyGetSignature)
                return signature.OuterXml;
            xml.DocumentElement.AppendChild(xml.ImportNode(signature, true));
            return xml.OuterXml;
        }
    }
}
