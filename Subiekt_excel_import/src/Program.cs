/*
 * Shows Form1 modally, and only when it returns OK passes its demo flag and nip to a new Wizard,
 * which becomes the main window.
 */
using System;
using System.Windows.Forms;

namespace Subiekt_excel_import
{
    static class Program
    {
        /// <summary>
        /// Główny punkt wejścia dla aplikacji.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        
            bool demo = false;
            string nip = null;

            using (Form1 form = new Form1())
            {
                if (form.ShowDialog() != DialogResult.OK)
                {
                    nip = "demo";
                    return;
                }

                demo = form.demo;
                nip = form.nip;
            }

            Wizard f = new Wizard(demo, nip);
            // When bladSubiekta is true right after construction, Run is skipped and the program
            // ends without showing the window.
            if (!f.bladSubiekta)
            {
                Application.Run(f);
            }
        }
    }
}
