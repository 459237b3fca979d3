/*
 * Fetches a user's certificate from a web service using the NIF and request code typed into the
 * form, then saves it as a .cer file in a chosen folder. It then installs the certificate in the
 * current user's enrollment context and writes a PFX backup beside it. Button3 fills in the folder
 * path. Button2 runs post, which scans the returned HTML for a hidden span holding base64 text,
 * and then decodes, imports, writes and installs that certificate. The Button2 and Button3
 * property setters attach the click handlers, so the buttons only respond once InitializeComponent
 * has assigned those properties.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

namespace WindowsApplication1
{
    [DesignerGenerated()]
    public class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            // base.Dispose sits in finally so the form is still torn down even if disposing the
            // components throws.
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private System.ComponentModel.IContainer components;

        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.OpenFileDialog1 = new OpenFileDialog();
            this.Button2 = new Button();
            this.TextBox2 = new TextBox();
            this.Label2 = new Label();
            this.Button3 = new Button();
            this.FolderBrowserDialog1 = new FolderBrowserDialog();
            this.Label3 = new Label();
            this.TextBox3 = new TextBox();
            this.TextBox4 = new TextBox();
            this.Label4 = new Label();
            this.WebBrowser1 = new WebBrowser();
            this.PictureBox1 = new PictureBox();
            ((ISupportInitialize)(this.PictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // OpenFileDialog1
            // 
            this.OpenFileDialog1.FileName = "OpenFileDialog1";
            // 
            // Button2
            // 
            this.Button2.Location = new Point(12, 122);
            this.Button2.Name = "Button2";
            this.Button2.Size = new Size(525, 23);
            this.Button2.TabIndex = 3;
            this.Button2.Text = "Ejecutar";
            this.Button2.UseVisualStyleBackColor = true;
            // 
            // TextBox2
            // 
            this.TextBox2.Location = new Point(12, 96);
            this.TextBox2.Name = "TextBox2";
            this.TextBox2.Size = new Size(444, 20);
            this.TextBox2.TabIndex = 3;
            // 
            // Label2
            // 
            this.Label2.AutoSize = true;
            this.Label2.Location = new Point(9, 80);
            this.Label2.Name = "Label2";
            this.Label2.Size = new Size(231, 13);
            this.Label2.TabIndex = 5;
            this.Label2.Text = "Introduzca la ruta para almacenar el certificado:";
            // 
            // Button3
            // 
            this.Button3.Location = new Point(462, 93);
            this.Button3.Name = "Button3";
            this.Button3.Size = new Size(75, 23);
            this.Button3.TabIndex = 4;
            this.Button3.Text = "Examinar";
            this.Button3.UseVisualStyleBackColor = true;
            // 
            // Label3
            // 
            this.Label3.AutoSize = true;
            this.Label3.Location = new Point(264, 9);
            this.Label3.Name = "Label3";
            this.Label3.Size = new Size(27, 13);
            this.Label3.TabIndex = 0;
            this.Label3.Text = "NIF:";
            // 
            // TextBox3
            // 
            this.TextBox3.Location = new Point(356, 9);
            this.TextBox3.MaxLength = 9;
            this.TextBox3.Name = "TextBox3";
            this.TextBox3.Size = new Size(100, 20);
            this.TextBox3.TabIndex = 1;
            // 
            // TextBox4
            // 
            this.TextBox4.Location = new Point(356, 36);
            this.TextBox4.MaxLength = 9;
            this.TextBox4.Name = "TextBox4";
            this.TextBox4.Size = new Size(100, 20);
            this.TextBox4.TabIndex = 2;
            // 
            // Label4
            // 
            this.Label4.AutoSize = true;
            this.Label4.Location = new Point(264, 39);
            this.Label4.Name = "Label4";
            this.Label4.Size = new Size(86, 13);
            this.Label4.TabIndex = 7;
            this.Label4.Text = "Código Solicitud:";
            // 
            // WebBrowser1
            // 
            this.WebBrowser1.Location = new Point(16, 213);
            this.WebBrowser1.MinimumSize = new Size(20, 20);
            this.WebBrowser1.Name = "WebBrowser1";
            this.WebBrowser1.Size = new Size(646, 92);
            this.WebBrowser1.TabIndex = 8;
            // 
            // PictureBox1
            // 
            this.PictureBox1.Image = (Image)resources.GetObject("PictureBox1.Image");
            this.PictureBox1.Location = new Point(12, 1);
            this.PictureBox1.Name = "PictureBox1";
            this.PictureBox1.Size = new Size(200, 63);
            this.PictureBox1.TabIndex = 9;
            this.PictureBox1.TabStop = false;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(554, 157);
            this.Controls.Add(this.PictureBox1);
            this.Controls.Add(this.WebBrowser1);
            this.Controls.Add(this.TextBox4);
            this.Controls.Add(this.Label4);
            this.Controls.Add(this.TextBox3);
            this.Controls.Add(this.Label3);
            this.Controls.Add(this.TextBox2);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.Button3);
            this.Controls.Add(this.Button2);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Gestión de Claves del Certificado - versión Beta";
            ((ISupportInitialize)(this.PictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        internal virtual OpenFileDialog OpenFileDialog1 { get; set; }

        private Button _Button2;

        internal virtual Button Button2
        {
            get
            {
                return this._Button2;
            }

            // Synchronized locks the form instance while the handler moves from the old button to
            // the new one.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = this.Button2_Click;
                // The handler is removed from the previous button first, so swapping buttons never
                // leaves an old one still firing Button2_Click.
                if (this._Button2 != null)
                {
                    this._Button2.Click -= handler;
                }

                this._Button2 = value;
                if (this._Button2 != null)
                {
                    this._Button2.Click += handler;
                }
            }
        }

        internal virtual TextBox TextBox2 { get; set; }

        internal virtual Label Label2 { get; set; }

        private Button _Button3;

        internal virtual Button Button3
        {
            get
            {
                return this._Button3;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = this.Button3_Click;
                if (this._Button3 != null)
                {
                    this._Button3.Click -= handler;
                }

                this._Button3 = value;
                if (this._Button3 != null)
                {
                    this._Button3.Click += handler;
                }
            }
        }

        internal virtual FolderBrowserDialog FolderBrowserDialog1 { get; set; }

        internal virtual Label Label3 { get; set; }

        internal virtual TextBox TextBox3 { get; set; }

        internal virtual TextBox TextBox4 { get; set; }

        internal virtual Label Label4 { get; set; }

        internal virtual WebBrowser WebBrowser1 { get; set; }

        internal virtual PictureBox PictureBox1 { get; set; }

        private void Button2_Click(object sender, EventArgs e)
        {
            var Resultado = post(TextBox3.Text, TextBox4.Text);
            // post returns null when no line held the certificate span, so this branch also covers
            // a failed lookup.
            if (!string.IsNullOrEmpty(Resultado))
            {
                var BytesCert = Convert.FromBase64String(Resultado);
                var coleccion = new X509Certificate2Collection();
                byte[] rawData = null;
                string ruta = "";
                X509Certificate2 item = null;
                // The decoded bytes may yield several certificates, so each one is written out in
                // the loop below.
                coleccion.Import(BytesCert);
                foreach (X509Certificate2 certificado in coleccion)
                {
                    // item, rawData and ruta keep the values of the last certificate in the loop,
                    // and the install step uses only that one.
                    item = certificado;
                    try
                    {
                        rawData = item.RawData;
                        ruta = TextBox2.Text + "\\" + item.Subject + ".cer";
                        File.WriteAllBytes(ruta, rawData);
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        MessageBox.Show("ERROR :: " + ex.Message);
                        ProjectData.ClearProjectError();
                        // Returning here stops at the first failed write and skips installation
                        // entirely.
                        return;
                    }
                }

                // If the collection is empty, rawData stays null, so the install block throws and
                // ends in its catch.
                MessageBox.Show("Su certificado ha sido descargado en :: " + ruta);
                try
                {
                    var certenroll2 = new CERTENROLLLib.CX509Enrollment();
                    var enroll = Convert.ToBase64String(rawData);
                    certenroll2.Initialize(CERTENROLLLib.X509CertificateEnrollmentContext.ContextUser);
                    certenroll2.InstallResponse(CERTENROLLLib.InstallResponseRestrictionFlags.AllowUntrustedRoot, enroll, CERTENROLLLib.EncodingType.XCN_CRYPT_STRING_BASE64, "1");
                    // The PFX password is the NIF in upper case, and only the end-entity
                    // certificate is exported.
                    string pfx = certenroll2.CreatePFX(TextBox3.Text.ToUpper(), CERTENROLLLib.PFXExportOptions.PFXExportEEOnly, CERTENROLLLib.EncodingType.XCN_CRYPT_STRING_BASE64);
                    ruta = TextBox2.Text + "\\" + item.Subject + ".pfx";
                    // CreatePFX was asked for base64 encoding, so the .pfx file holds base64 text
                    // rather than raw bytes.
                    File.WriteAllText(ruta, pfx);
                    MessageBox.Show("Certificado Instalado. La contraseña es su NIF/NIE con la letra en mayúsculas. Copia de seguridad en ::  " + ruta);
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    MessageBox.Show("No se encontró la clave privada. Compruebe que el certificado está en el almacén de certificados de su navegador Internet Explorer. Si no estuviera, haga doble click sobre el archivo con extensión .cer que el programa ha dejado en el directorio seleccionado por usted y siga las instrucciones del asistente. Si aún así, el certificado no estuviera en el almacén de certificados deberá solicitar uno nuevo, realizando todos los pasos desde el principio :: " + ex.Message);
                    ProjectData.ClearProjectError();
                }
            }
            else
            {
                MessageBox.Show("Compruebe que el certificado está en el almacén de certificados de su navegador Internet Explorer. Si no estuviera, haga doble click sobre el archivo con extensión .cer que el programa ha dejado en el directorio seleccionado por usted y siga las instrucciones del asistente. Si aún así, el certificado no estuviera en el almacén de certificados, deberá solicitar uno nuevo, realizando todos los pasos desde el principio.");
            }
        }

        private void Button3_Click(object sender, EventArgs e)
        {
            // The path changes only when the dialog is confirmed, so cancelling keeps the previous
            // folder.
            if (FolderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                TextBox2.Text = FolderBrowserDialog1.SelectedPath;
            }
        }

        private string post(string nif, string codsol)
        {
            string certb64 = null;
            // An environment variable can override the base address. The NIF and request code are
            // appended to the query string as typed.
            var urlcert = (Environment.GetEnvironmentVariable("FNMT_URL") ?? "https://apus.cert.fnmt.es") + "/appsUsuario/descarga/descargarCert?APLICACION=clase2&BRWTYPE=N&VBSCRIPT=0&NIF=" + nif + "&COD_SOLI=" + codsol + "&peticion=Enviar+petición";
            var sr = new StreamReader(new System.Net.WebClient().OpenRead(urlcert), Encoding.GetEncoding(28591));
            var line = sr.ReadLine();
            // The response is read one line at a time to the end of the stream, so a later
            // matching line replaces an earlier one.
            while (line != null)
            {
                // A match needs the whole opening tag on one line, and the base64 text must sit on
                // that same line with its closing tag. For example, the line "<span …>QUJD</span>"
                // yields "QUJD".
                if (line.Contains("<span id=\"certificado\" style=\"display:none\">"))
                {
                    certb64 = line.Replace("<span id=\"certificado\" style=\"display:none\">", "");
                    certb64 = certb64.Replace("</span>", "");
                }

                line = sr.ReadLine();
            }

            // The reader is closed only on this normal path, not when reading throws.
            sr.Close();
            return certb64;
        }
    }
}
