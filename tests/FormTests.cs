/*
 * xUnit tests drive the program's Form1 against a running CaStub process. CaServer is created once
 * for FormTests: it starts the download page on a free port and puts its address in FNMT_URL. Each
 * test fills the form's text boxes, clicks a button while Answering closes every modal dialog and
 * records its text, then checks the messages and the files written to a fresh temporary folder.
 * Parallel runs are disabled because the tests share one form instance, the environment variable
 * and the CertEnroll store folder under application data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using WindowsApplication1.My;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindowsApplication1.Tests
{
    // The CA stand-in (stubs/CaStub), started on a free 127.0.0.1 port for the program to download from.
    public sealed class CaServer : IDisposable
    {
        private readonly Process server;

        public CaServer()
        {
            // Port 0 makes the system pick a free loopback port. The listener is stopped again so
            // that CaStub can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = Run(port.ToString());
            // Blocks until CaStub prints its listening line, so no test sends a request before the
            // HttpListener has started.
            server.StandardOutput.ReadLine();
            // The base URL has no trailing slash; CaStub serves its page under
            // /appsUsuario/descarga/descargarCert below it.
            Environment.SetEnvironmentVariable("FNMT_URL", "http://127.0.0.1:" + port);
        }

        /// <summary>
        /// Runs CaStub.exe from the test output folder under mono. Standard output is redirected so
        /// callers can read the lines it prints.
        /// </summary>
        public static Process Run(string arguments) =>
            Process.Start(new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CaStub.exe") + " " + arguments)
            { UseShellExecute = false, RedirectStandardOutput = true });

        // The request step at the CA's site: returns the request code.
        public static string Request(string nif)
        {
            // In solicitar mode CaStub prints one line, the request code, and then exits.
            using (var process = Run("solicitar " + nif))
                return process.StandardOutput.ReadLine();
        }

        /// <summary>
        /// Serve loops forever, so the server process has to be killed rather than waited for.
        /// </summary>
        public void Dispose() => server.Kill();
    }

    public class FormTests : IClassFixture<CaServer>
    {
        // Clicks, and answers each modal dialog that opens meanwhile with its OK button; returns their texts.
        private static List<string> Answering(Action click)
        {
            var seen = new List<string>();
            // This is the Windows Forms timer. It ticks through the message loop, and a modal
            // dialog keeps that loop running, so ticks still arrive while click() is blocked
            // inside ShowDialog.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // The dialogs are copied with ToList before any is clicked, because closing one
                // changes Application.OpenForms during the loop.
                foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                {
                    // The text is read from a private msgbox_text field when the dialog's type has
                    // one; otherwise the dialog's title is recorded.
                    seen.Add((string)dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(dialog) ?? dialog.Text);
                    // Every modal dialog the form opens must have an AcceptButton; one without it
                    // makes this line throw inside the timer.
                    dialog.AcceptButton.PerformClick();
                }
            };
            timer.Start();
            try { click(); }
            finally { timer.Dispose(); }
            return seen;
        }

        private static Form1 ShownForm()
        {
            // This is the same default instance in every test, so text box contents carry over
            // between tests; Ejecutar therefore sets all three fields each time.
            var form = MyProject.Forms.Form1;
            form.Show();
            return form;
        }

        /// <summary>
        /// Each call gives a new empty folder under the temporary path, so file checks see only the
        /// current run's output.
        /// </summary>
        private static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        private static List<string> Ejecutar(string nif, string code, string folder)
        {
            var form = ShownForm();
            form.TextBox3.Text = nif;
            form.TextBox4.Text = code;
            form.TextBox2.Text = folder;
            return Answering(form.Button2.PerformClick);
        }

        /// <summary>
        /// Eight random digits and a lowercase z, so the tests can check that the NIF is
        /// uppercased: the subject carries NIF 12345678Z and the PFX opens with that uppercase
        /// password.
        /// </summary>
        private static string NewNif() => new Random().Next(10000000, 99999999) + "z";

        [Fact]
        public void StartOpensTheMainFormWithItsResources()
        {
            var form = ShownForm();
            Assert.Equal("Gestión de Claves del Certificado - versión Beta", form.Text);
            Assert.NotNull(form.PictureBox1.Image);
            Assert.NotNull(form.Icon);
        }

        [Fact]
        public void ExaminarPutsThePickedFolderInTheTextBox()
        {
            var form = ShownForm();
            var folder = NewFolder();
            form.FolderBrowserDialog1.SelectedPath = folder;
            var dialogs = Answering(form.Button3.PerformClick);
            // The folder browser is the one modal dialog here. SelectedPath is preset, so
            // answering it with OK returns that folder.
            Assert.Single(dialogs);
            Assert.Equal(folder, form.TextBox2.Text);
        }

        [Fact]
        public void EjecutarSavesTheCertificateAndAPfxWithTheRequestKey()
        {
            var nif = NewNif();
            var folder = NewFolder();
            var messages = Ejecutar(nif, CaServer.Request(nif), folder);

            var cer = Directory.GetFiles(folder, "*.cer").Single();
            var certificate = new X509Certificate2(cer);
            // The .cer file is named after the certificate's full subject string.
            Assert.Equal(Path.Combine(folder, certificate.Subject + ".cer"), cer);
            Assert.Contains("NIF " + nif.ToUpper(), certificate.Subject);
            var pfx = Path.ChangeExtension(cer, ".pfx");
            // The messages join the folder and file name with a backslash, so the expected text
            // builds the paths with "\\" rather than Path.Combine.
            Assert.Equal(new[] { "Su certificado ha sido descargado en :: " + folder + "\\" + certificate.Subject + ".cer",
                "Certificado Instalado. La contraseña es su NIF/NIE con la letra en mayúsculas. Copia de seguridad en ::  " + folder + "\\" + certificate.Subject + ".pfx" }, messages);

            // The .pfx file holds base64 text, not binary, and opens with the uppercased NIF as
            // its password.
            var backup = new X509Certificate2(Convert.FromBase64String(File.ReadAllText(pfx)), nif.ToUpper());
            Assert.Equal(certificate.RawData, backup.RawData);
            // A signature made with the backup's private key verifies with the downloaded
            // certificate's public key, which shows the PFX carries the request's own key.
            var data = new byte[] { 1, 2, 3 };
            var signature = backup.GetRSAPrivateKey().SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            Assert.True(certificate.GetRSAPublicKey().VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        [Fact]
        public void EjecutarWithAWrongCodeOrEmptyFieldsSavesNothing()
        {
            var nif = NewNif();
            var code = CaServer.Request(nif);
            // The wrong code is 1, or 2 when the issued code happens to be 1, and CaStub only
            // issues codes from 1 to 999999999. Empty NIF and code match no issued line.
            foreach (var (n, c) in new[] { (nif, code == "1" ? "2" : "1"), ("", "") })
            {
                var folder = NewFolder();
                var messages = Ejecutar(n, c, folder);
                Assert.StartsWith("Compruebe que el certificado está en el almacén", Assert.Single(messages));
                // Neither run may write any file, neither .cer nor .pfx.
                Assert.Empty(Directory.GetFiles(folder));
            }
        }

        [Fact]
        public void EjecutarASecondTimeFindsNoPrivateKey()
        {
            var nif = NewNif();
            var code = CaServer.Request(nif);
            // The first run installs the certificate and deletes the pending key under Request.
            // The second run still downloads the .cer, but InstallResponse then finds no matching
            // key and throws CRYPT_E_NOT_FOUND, whose message appears in the second dialog.
            Ejecutar(nif, code, NewFolder());

            var folder = NewFolder();
            var messages = Ejecutar(nif, code, folder);
            Assert.Equal(2, messages.Count);
            Assert.StartsWith("Su certificado ha sido descargado en :: ", messages[0]);
            Assert.StartsWith("No se encontró la clave privada.", messages[1]);
            Assert.Contains("Cannot find object or property", messages[1]);
            Assert.Single(Directory.GetFiles(folder, "*.cer"));
            Assert.Empty(Directory.GetFiles(folder, "*.pfx"));
        }
    }
}
