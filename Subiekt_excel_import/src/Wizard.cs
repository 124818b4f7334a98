/*
 * Runs the import window. The constructor connects the static SGTHelper to Subiekt through Polacz
 * and sets bladSubiekta when that fails. WczytajPlik turns a chosen Excel file into Rozrachunek
 * objects through Wczytaj and binds that list to the grid. The import button passes the same list
 * to Importuj, which writes each clean row to Subiekt and updates its Status and Bledy in place;
 * because the grid shows those same objects, the button only refreshes it. The connections are
 * closed through SGTHelper when the form closes.
 */
using ExcelDataReader;
using GlobalSettings;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Subiekt_excel_import
{
    /// <summary>
    /// Okno importu: łączy się z Subiektem, wczytuje rozrachunki z arkusza Excela i dodaje je do
    /// Subiekta. Gdy połączenie się nie uda, mówi dlaczego i ustawia bladSubiekta.
    /// </summary>
    public class Wizard : Form
    {
        public bool bladSubiekta;

        readonly bool demo;
        /// <summary>
        /// Empty until a file is read, so importing before that changes nothing; each newly read
        /// file replaces the list instead of adding to it.
        /// </summary>
        List<Rozrachunek> rozrachunki = new List<Rozrachunek>();
        readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };

        public Wizard(bool demo, string nip)
        {
            this.demo = demo;
            Text = UstawieniaGlobalne.Pobierz_DaneDodatku().Nazwa + (demo ? " (demo)" : "");
            Width = 900;
            Height = 500;

            Button buttonWczytaj = new Button { Text = "Wczytaj plik Excela", Width = 170 };
            Button buttonImportuj = new Button { Text = "Importuj do Subiekta", Width = 170 };
            buttonWczytaj.Click += (s, e) => WczytajPlik();
            buttonImportuj.Click += (s, e) =>
            {
                Importuj(rozrachunki, this.demo);
                grid.Refresh();
                grid.AutoResizeColumns();
            };
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 35 };
            panel.Controls.AddRange(new Control[] { buttonWczytaj, buttonImportuj });
            Controls.Add(grid);
            Controls.Add(panel);
            // Runs on every close, including after a failed Polacz.
            FormClosed += (s, e) => SGTHelper.ZamknijPolaczenia();

            // The database path comes from the Baza key of the application configuration; a
            // missing key gives null here.
            string blad = Polacz(ConfigurationManager.AppSettings["Baza"], nip);
            if (blad != null)
            {
                MessageBox.Show(blad, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The constructor does not stop or close the form; it only records the failure in
                // bladSubiekta and shows the message.
                bladSubiekta = true;
            }
        }

        /// <summary>
        /// Łączy SGTHelper z Subiektem i bazą firmy i sprawdza, czy NIP licencji jest NIP-em firmy.
        /// Zwraca null albo opis błędu.
        /// </summary>
        public static string Polacz(string baza, string nip)
        {
            // Both the ADODB connection and the Sfera session open the same baza path. An
            // exception from either becomes the returned message, and UstawHelper is reached only
            // when both have opened.
            try
            {
                ADODB.Connection conn = new ADODB.Connection();
                conn.Open("Data Source=" + baza);
                SGTHelper.UstawHelper(InsERT.Sfera.Uruchom(baza), conn);
            }
            catch (Exception ex)
            {
                return "Nie udało się połączyć z Subiektem (" + baza + "): " + ex.Message;
            }

            // The NIP check runs only after a connection was made; a connection failure returns
            // before it.
            if (!SGTHelper.CzyPoprawnyNIP(nip))
            {
                return "NIP licencji (" + nip + ") nie jest NIP-em firmy w Subiekcie.";
            }
            return null;
        }

        /// <summary>
        /// Czyta pierwszy arkusz: wiersz nagłówków, potem jeden rozrachunek na wiersz, kolumny w
        /// kolejności właściwości Rozrachunku. Błędna komórka trafia do Bledy swojego wiersza.
        /// </summary>
        public static List<Rozrachunek> Wczytaj(string plik)
        {
            List<Rozrachunek> lista = new List<Rozrachunek>();

            using (FileStream stream = File.Open(plik, FileMode.Open, FileAccess.Read))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                // This first Read skips the header row. Its result is ignored, so an empty sheet
                // leaves the loop below unentered and returns an empty list.
                reader.Read();
                while (reader.Read())
                {
                    // Always seven cells, indexes 0 to 6: a column the sheet lacks reads as "",
                    // and so does a null cell, since Convert.ToString of null gives an empty
                    // string.
                    string[] komorki = Enumerable.Range(0, 7).Select(i => (i < reader.FieldCount) ? Convert.ToString(reader.GetValue(i)).Trim() : "").ToArray();
                    if (komorki.All(k => k == ""))
                    {
                        continue;
                    }

                    // Column mapping: 0 is the creation date, 1 the payment due date, 2 the source
                    // document, 3 the customer symbol, 4 the amount, 5 the currency and 6 the
                    // type.
                    Rozrachunek rozrachunek = new Rozrachunek();
                    // The row is added before parsing, so a row that fails still appears, with the
                    // fields set up to the failing cell and the message in Bledy.
                    lista.Add(rozrachunek);
                    try
                    {
                        rozrachunek.DokumentZrodlowy = komorki[2];
                        rozrachunek.SymbolKontrahenta = (komorki[3] != "") ? komorki[3] : throw new Exception("Brak symbolu kontrahenta");
                        if (komorki[4] == "")
                        {
                            throw new Exception("Brak kwoty");
                        }
                        // Parsing uses the current culture, the same one Convert.ToString used to
                        // turn a numeric cell into text, so under a decimal-comma culture a cell
                        // holding 12.5 becomes "12,5" and parses back to 12.5.
                        rozrachunek.Kwota = decimal.TryParse(komorki[4], out decimal kwota) ? kwota : throw new Exception("Błędna kwota: " + komorki[4]);
                        // An empty currency cell keeps the Waluta that new Rozrachunek() gave.
                        if (komorki[5] != "")
                        {
                            rozrachunek.Waluta = komorki[5];
                        }
                        // Only the exact, trimmed texts Należność and Zobowiązanie are accepted;
                        // any other spelling or letter case is an error.
                        rozrachunek.Typ = (komorki[6] == "Należność") ? ERodzajRozrachunku.Naleznosc
                            : (komorki[6] == "Zobowiązanie") ? ERodzajRozrachunku.Zobowiazanie
                            : throw new Exception("Nieznany typ rozrachunku: " + komorki[6]);
                        // The dates come last, so a row with an earlier error never reaches them.
                        rozrachunek.DodajDatePowstania(komorki[0]);
                        rozrachunek.DodajTerminPlatnosci(komorki[1]);
                    }
                    catch (Exception ex)
                    {
                        // Only the first error of a row is kept, because the first throw ends the
                        // row's try block.
                        rozrachunek.Bledy = ex.Message;
                    }
                }
            }
            return lista;
        }

        /// <summary>
        /// Dodaje do Subiekta każdy wczytany rozrachunek bez błędów, u kontrahenta o jego symbolu;
        /// w wersji demo najwyżej 5. Status każdego mówi, czy go dodano, a Bledy dlaczego nie.
        /// </summary>
        public static void Importuj(List<Rozrachunek> lista, bool demo)
        {
            int dodane = 0;

            // Only rows still marked Wczytano are taken. Rows that an earlier call marked Dodano,
            // Nie dodano or Pominięto are left alone, so pressing import twice neither adds a row
            // again nor retries a skipped one.
            foreach (Rozrachunek rozrachunek in lista.Where(r => r.Status == "Wczytano"))
            {
                // A row counts as clean only when Bledy is exactly "": a null Bledy also leads to
                // Nie dodano, and Subiekt is not touched.
                if (rozrachunek.Bledy != "")
                {
                    rozrachunek.Status = "Nie dodano";
                    continue;
                }
                // dodane counts only successful adds in this call. For example, with 7 clean rows
                // where the 2nd fails, rows 1, 3, 4, 5 and 6 are added and row 7 is skipped.
                if (demo && dodane >= 5)
                {
                    rozrachunek.Status = "Pominięto: wersja demo dodaje najwyżej 5 rozrachunków";
                    continue;
                }

                try
                {
                    int idKontrahenta = SGTHelper.ZnajdzKontrahentaID(rozrachunek.SymbolKontrahenta, EGTrozpoznajKhPo.Symbol);
                    // This code treats -1 from the lookup as no customer with that symbol.
                    if (idKontrahenta == -1)
                    {
                        throw new Exception("Nie znaleziono kontrahenta o symbolu " + rozrachunek.SymbolKontrahenta);
                    }
                    // The currency is passed as read, and the last argument is true for a
                    // receivable and false for a liability.
                    SGTHelper.finManager.DodajRozrachunek(idKontrahenta, rozrachunek.Kwota, rozrachunek.Waluta, rozrachunek.DataPowstania,
                        rozrachunek.TerminPlatnosci, rozrachunek.DokumentZrodlowy, rozrachunek.Typ == ERodzajRozrachunku.Naleznosc);
                    rozrachunek.Status = "Dodano";
                    dodane++;
                }
                catch (Exception ex)
                {
                    // A failure in the lookup or in DodajRozrachunek replaces Bledy with the
                    // exception message and leaves dodane unchanged.
                    rozrachunek.Status = "Nie dodano";
                    rozrachunek.Bledy = ex.Message;
                }
            }
        }

        void WczytajPlik()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Arkusz Excela (*.xlsx; *.xls)|*.xlsx;*.xls" })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                try
                {
                    // rozrachunki and the grid change only after Wczytaj returns, so a file that
                    // fails to open or read leaves the previous list on screen.
                    rozrachunki = Wczytaj(dialog.FileName);
                    grid.DataSource = rozrachunki;
                    grid.AutoResizeColumns();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Nie udało się wczytać pliku: " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}
