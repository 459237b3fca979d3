// Stand-in for the certificate authority, which can't be reached here:
//   CaStub solicitar NIF  the request step done in the user's browser at the CA's site: makes a key pair, leaves
//                         its private key pending in the CertEnroll stand-in's store, issues a certificate for it
//                         and prints the request code.
//   CaStub PORT           the download page on http://127.0.0.1:PORT/appsUsuario/descarga/descargarCert
// Its data (CA key, issued certificates) is kept in the CaStub folder under the application-data folder.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

/// <summary>
/// Request and Serve share only issued.txt: Request appends one line holding the NIF, the request
/// code and the base64 DER certificate, signed with a CA key that is created on first use. Serve
/// matches the NIF query value (uppercased) and COD_SOLI against those lines. It sends the matching
/// certificate inside a hidden certificado span as ISO-8859-1 text.
/// </summary>
static class Program
{
    static readonly string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
    static readonly string Data = Directory.CreateDirectory(Path.Combine(AppData, "CaStub")).FullName;
    static readonly string Issued = Path.Combine(Data, "issued.txt");
    static readonly SecureRandom Random = new SecureRandom();

    static void Main(string[] args)
    {
        if (args[0] == "solicitar")
            Console.WriteLine(Request(args[1].ToUpper()));
        else
            Serve(int.Parse(args[0]));
    }

    static AsymmetricCipherKeyPair NewKey()
    {
        var generator = new RsaKeyPairGenerator();
        generator.Init(new KeyGenerationParameters(Random, 2048));
        return generator.GenerateKeyPair();
    }

    static void WritePem(string path, object value)
    {
        using (var writer = File.CreateText(path))
            new PemWriter(writer).WriteObject(value);
    }

    static string Request(string nif)
    {
        var caFile = Path.Combine(Data, "ca.key");
        if (!File.Exists(caFile))
            WritePem(caFile, NewKey().Private);
        AsymmetricCipherKeyPair ca;
        using (var reader = File.OpenText(caFile))
            ca = (AsymmetricCipherKeyPair)new PemReader(reader).ReadObject();

        var key = NewKey();
        var code = Random.Next(1, 1000000000).ToString();
        WritePem(Path.Combine(Directory.CreateDirectory(Path.Combine(AppData, "CertEnroll", "Request")).FullName, code + ".key"), key.Private);

        var generator = new X509V3CertificateGenerator();
        generator.SetSerialNumber(new BigInteger(64, Random));
        generator.SetIssuerDN(new X509Name("C=ES, O=CaStub, CN=CaStub CA"));
        generator.SetSubjectDN(new X509Name("C=ES, O=CaStub, CN=USUARIO - NIF " + nif));
        generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        generator.SetNotAfter(DateTime.UtcNow.AddYears(2));
        generator.SetPublicKey(key.Public);
        var cert = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", ca.Private, Random));
        File.AppendAllText(Issued, nif + " " + code + " " + Convert.ToBase64String(cert.GetEncoded()) + "\n");
        return code;
    }

    static void Serve(int port)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("CaStub listening on http://127.0.0.1:" + port);
        while (true)
        {
            var context = listener.GetContext();
            var query = context.Request.QueryString;
            var issued = File.Exists(Issued) ? File.ReadAllLines(Issued) : new string[0];
            var found = issued.Select(line => line.Split(' '))
                .FirstOrDefault(f => f[0] == query["NIF"]?.ToUpper() && f[1] == query["COD_SOLI"]);
            string html;
            if (context.Request.Url.AbsolutePath != "/appsUsuario/descarga/descargarCert")
            {
                context.Response.StatusCode = 404;
                html = "<html><body>No encontrado</body></html>";
            }
            else if (found == null)
                html = "<html><body>\n<p>No hay ning\u00fan certificado emitido para ese NIF y c\u00f3digo de solicitud.</p>\n</body></html>";
            else
                html = "<html><body>\n<p>Certificado emitido</p>\n<span id=\"certificado\" style=\"display:none\">" + found[2] + "</span>\n</body></html>";
            var body = Encoding.GetEncoding(28591).GetBytes(html);
            context.Response.ContentType = "text/html; charset=ISO-8859-1";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
