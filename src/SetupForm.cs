/*
 * Downloads an archive from the "url" app setting to a fixed temp file, then, unless DownloadOnly
 * is set, unpacks it under dir. The button runs Run; the WebClient callbacks set et, pc and msg
 * and call Invalidate, and OnPaint draws the status text and bar from them. Call SetDir before the
 * click so that both extraction and the displayed path use it.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

namespace Privino
{
    // Peint son étape : sous Mono, DrawToBitmap ignore les contrôles enfants.
    public class SetupForm : Form
    {
        public bool DownloadOnly, UpdateMode;
        string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Privino");
        string zip = Path.Combine(Path.GetTempPath(), "privino.zip");
        /// <summary>
        /// et is the step name that OnPaint reads; msg keeps the last error message for the
        /// "erreur" text.
        /// </summary>
        string et, msg;
        /// <summary>
        /// pc is the download percentage, from 0 to 100, and sets the progress bar width.
        /// </summary>
        int pc;
        Button bt = new Button { Dock = DockStyle.Bottom };

        public SetupForm()
        {
            Text = "Privino";
            ClientSize = new Size(400, 120);
            bt.Click += (s, e) => Run();
            Controls.Add(bt);
        }

        public void SetDir(string d)
        {
            dir = d;
        }

        public void AutoStart()
        {
            bt.PerformClick();
        }

        // pret, telechargement, termine, erreur ; sinon pret.
        public void Preview(string e)
        {
            et = e;
            Invalidate();
        }

        void Run()
        {
            // Disabled so a second click cannot start another download into the same zip; nothing
            // here enables it again.
            bt.Enabled = false;
            var wc = new System.Net.WebClient();
            wc.DownloadProgressChanged += (s, e) => { pc = e.ProgressPercentage; Invalidate(); };
            wc.DownloadFileCompleted += (s, e) =>
            {
                try
                {
                    // A failed download is rethrown so that the catch shows it as "erreur" with
                    // its message.
                    if (e.Error != null)
                        throw e.Error;
                    if (!DownloadOnly)
                        using (var z = ZipFile.OpenRead(zip))
                            foreach (var en in z.Entries)
                            {
                                string p = Path.Combine(dir, en.FullName);
                                Directory.CreateDirectory(Path.GetDirectoryName(p));
                                // Directory entries have an empty Name, so only their folder is
                                // created; files overwrite existing ones.
                                if (en.Name != "")
                                    en.ExtractToFile(p, true);
                            }
                    Preview("termine");
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                    Preview("erreur");
                }
            };
            Preview("telechargement");
            wc.DownloadFileAsync(new Uri(System.Configuration.ConfigurationManager.AppSettings["url"]), zip);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            bt.Text = UpdateMode ? "Mettre à jour" : "Installer";
            // A null or unknown et falls through to the ready text.
            string t = et == "telechargement" ? "Téléchargement…"
                : et == "termine" ? "Terminé : " + (DownloadOnly ? zip : dir)
                : et == "erreur" ? "Erreur : " + msg
                : (UpdateMode ? "Mise à jour" : "Installation") + " dans :\n" + dir;
            e.Graphics.DrawString(t, Font, Brushes.Black, new RectangleF(20, 20, 360, 60));
            if (et == "telechargement")
                e.Graphics.FillRectangle(Brushes.SteelBlue, 20, 70, 360 * pc / 100, 9);
        }
    }
}
