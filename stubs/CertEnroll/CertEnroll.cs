// Stand-in for CERTENROLLLib, the interop of Windows' CertEnroll COM component, which does not exist here.
// Only what Form1 calls. The user's certificate store is a folder under the application-data folder:
// Request/*.key holds the private keys of pending requests, My/ the installed certificates with their keys.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace CERTENROLLLib
{
    /// <summary>
    /// CX509Enrollment does the work. InstallResponse looks for the pending key whose public half
    /// matches the base64 certificate, files both under My, deletes that key and keeps the pair for
    /// CreatePFX, so CreatePFX only works after a successful InstallResponse. The Restrictions,
    /// Encoding, ExportOptions and InstallResponse password arguments are ignored here.
    /// </summary>
    public enum X509CertificateEnrollmentContext { ContextUser = 1 }

    public enum InstallResponseRestrictionFlags { AllowUntrustedRoot = 4 }

    public enum EncodingType { XCN_CRYPT_STRING_BASE64 = 1 }

    public enum PFXExportOptions { PFXExportEEOnly = 0 }

    public class CX509Enrollment
    {
        private string store;
        private X509Certificate certificate;
        private AsymmetricKeyParameter privateKey;

        public void Initialize(X509CertificateEnrollmentContext Context)
        {
            store = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CertEnroll");
        }

        public void InstallResponse(InstallResponseRestrictionFlags Restrictions, string strResponse, EncodingType Encoding, string strPassword)
        {
            var cert = new X509CertificateParser().ReadCertificate(Convert.FromBase64String(strResponse));
            var pending = Path.Combine(store, "Request");
            foreach (var file in Directory.Exists(pending) ? Directory.GetFiles(pending, "*.key") : new string[0])
            {
                AsymmetricCipherKeyPair pair;
                using (var reader = File.OpenText(file))
                    pair = (AsymmetricCipherKeyPair)new PemReader(reader).ReadObject();
                if (!pair.Public.Equals(cert.GetPublicKey()))
                    continue;
                var my = Directory.CreateDirectory(Path.Combine(store, "My")).FullName;
                using (var writer = File.CreateText(Path.Combine(my, cert.SerialNumber.ToString(16) + ".pem")))
                {
                    var pem = new PemWriter(writer);
                    pem.WriteObject(cert);
                    pem.WriteObject(pair.Private);
                }
                File.Delete(file);
                certificate = cert;
                privateKey = pair.Private;
                return;
            }
            throw new COMException("CertEnroll::CX509Enrollment::InstallResponse: Cannot find object or property. 0x80092004 (-2146885628 CRYPT_E_NOT_FOUND)", unchecked((int)0x80092004));
        }

        public string CreatePFX(string strPassword, PFXExportOptions ExportOptions, EncodingType Encoding)
        {
            var pfx = new Pkcs12StoreBuilder().Build();
            pfx.SetKeyEntry(certificate.SubjectDN.ToString(), new AsymmetricKeyEntry(privateKey), new[] { new X509CertificateEntry(certificate) });
            using (var stream = new MemoryStream())
            {
                pfx.Save(stream, strPassword.ToCharArray(), new SecureRandom());
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
