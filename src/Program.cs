/*
 * Picks a startup path from the command-line arguments. In preview mode it renders a SetupForm off
 * screen to a PNG and exits. Otherwise flags set download-only or update mode, and may queue
 * AutoStart for when the form is shown.
 */
using System;
using System.Windows.Forms;

namespace Privino
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            // Forces TLS 1.2 for any web requests made later in the process.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Mode aperçu : --apercu <png> [etape]
            // rend l'écran demandé hors écran, sauvegarde l'image, quitte.
            string[] ar = Environment.GetCommandLineArgs();
            // ar[0] is the executable path, so "--apercu" must be the first argument and ar[2] the
            // output file; "--apercu out.png" renders step "pret".
            if (ar.Length >= 3 && ar[1] == "--apercu")
            {
                var pv = new SetupForm();
                pv.Preview(ar.Length >= 4 ? ar[3] : "pret");
                // Creates the form's handle so DrawToBitmap can paint it without showing the
                // window.
                pv.CreateControl();
                using (var bmp = new System.Drawing.Bitmap(pv.ClientSize.Width, pv.ClientSize.Height))
                {
                    pv.DrawToBitmap(bmp, new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height));
                    bmp.Save(ar[2], System.Drawing.Imaging.ImageFormat.Png);
                }
                return;
            }
            var form = new SetupForm();
            // --essai-telechargement : télécharger seulement.
            form.DownloadOnly = Array.IndexOf(ar, "--essai-telechargement") >= 0;
            // Mode mise à jour : --maj [dossier], démarrage sans clic.
            int ui = Array.IndexOf(ar, "--maj");
            if (ui >= 0)
            {
                form.UpdateMode = true;
                // Dossier d'installation transmis via --maj <dossier>.
                if (ui + 1 < ar.Length && System.IO.Directory.Exists(ar[ui + 1]))
                    form.SetDir(ar[ui + 1]);
                // BeginInvoke runs AutoStart after the Shown handler returns, once the window is
                // on screen.
                form.Shown += (s, e) => form.BeginInvoke((Action)(() => form.AutoStart()));
            }
            // --auto : démarrage sans clic.
            if (Array.IndexOf(ar, "--auto") >= 0)
            {
                // If both --maj and --auto are given, AutoStart is queued twice.
                form.Shown += (s, e) => form.BeginInvoke((Action)(() => form.AutoStart()));
            }
            Application.Run(form);
        }
    }
}
