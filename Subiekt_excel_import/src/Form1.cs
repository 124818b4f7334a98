/*
 * Shows the licence dialog, which sets demo and nip and closes with DialogResult.OK on one of two
 * paths. The first is the Demo button. The second is a licence check, which passes when
 * UstawieniaGlobalne.CzyWaznaLicencja accepts the typed NIP after the typed key has been stored in
 * UstawieniaGlobalne.PodanyKlucz. A refused licence shows a warning and leaves the dialog open,
 * with demo and nip unchanged (false and null unless set before).
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Subiekt_excel_import
{
    /// <summary>
    /// Okno licencji: NIP i klucz sprawdza UstawieniaGlobalne.CzyWaznaLicencja; "Demo" uruchamia
    /// wersję demonstracyjną, linki otwierają w przeglądarce stronę zakupu i pobierania. Zamknięcie
    /// okna kończy program.
    /// </summary>
    public class Form1 : Form
    {
        public bool demo;
        public string nip;

        readonly TextBox textBoxNip = new TextBox { Location = new Point(120, 15), Width = 200 };
        readonly TextBox textBoxKlucz = new TextBox { Location = new Point(120, 45), Width = 200 };

        public Form1()
        {
            Text = UstawieniaGlobalne.Pobierz_DaneDodatku().Nazwa + " " + UstawieniaGlobalne.Wersja;
            ClientSize = new Size(340, 145);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;

            Button buttonSprawdz = new Button { Text = "Sprawdź licencję", Location = new Point(120, 80), Width = 120 };
            Button buttonDemo = new Button { Text = "Demo", Location = new Point(250, 80), Width = 70 };
            buttonSprawdz.Click += (s, e) => SprawdzLicencje();
            buttonDemo.Click += (s, e) =>
            {
                demo = true;
                nip = "demo";
                DialogResult = DialogResult.OK;
            };
            LinkLabel linkKup = new LinkLabel { Text = "Kup licencję", Location = new Point(15, 118), AutoSize = true };
            LinkLabel linkPobierz = new LinkLabel { Text = "Pobierz program", Location = new Point(120, 118), AutoSize = true };
            linkKup.LinkClicked += (s, e) => OtworzLink(UstawieniaGlobalne.LinkKup);
            linkPobierz.LinkClicked += (s, e) => OtworzLink(UstawieniaGlobalne.LinkPobierz);
            Controls.AddRange(new Control[] { new Label { Text = "NIP:", Location = new Point(15, 18) }, textBoxNip,
                new Label { Text = "Klucz licencji:", Location = new Point(15, 48) }, textBoxKlucz, buttonSprawdz, buttonDemo, linkKup, linkPobierz });
            // Pressing Enter in either text box runs the licence check, the same as clicking the
            // button.
            AcceptButton = buttonSprawdz;
        }

        // Mono na Linuksie nie przekazuje adresu przeglądarce: tam otwiera go xdg-open.
        static void OtworzLink(string adres)
        {
            try
            {
                Process.Start(adres);
            }
            catch (Win32Exception)
            {
                // Only Win32Exception triggers the xdg-open retry; any other exception, or a
                // failure of xdg-open itself, is not caught here and leaves the click handler.
                Process.Start("xdg-open", adres);
            }
        }

        void SprawdzLicencje()
        {
            // The key reaches the check only through this shared static field, because
            // CzyWaznaLicencja takes just the NIP, so it must be set before that call.
            UstawieniaGlobalne.PodanyKlucz = textBoxKlucz.Text.Trim();
            if (UstawieniaGlobalne.CzyWaznaLicencja(textBoxNip.Text.Trim()))
            {
                demo = false;
                // The trimmed text is stored, so nip holds exactly the value that passed the
                // check.
                nip = textBoxNip.Text.Trim();
                DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show("Licencja dla podanego NIP-u i klucza jest nieważna.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
