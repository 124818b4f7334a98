using System;

namespace Subiekt_excel_import
{
    /// <summary>
    /// One settlement row read from the spreadsheet. Status starts as "Wczytano" and Bledy starts
    /// empty. Waluta defaults to "PLN" when not set.
    /// </summary>
    public class Rozrachunek
    {
        /// <summary>
        /// Data utworzenia rozrachunku
        /// </summary>
        public DateTime DataPowstania { get; set; }
        /// <summary>
        /// Termin płatności
        /// </summary>
        public DateTime TerminPlatnosci { get; set; }
        /// <summary>
        /// Dokument rozrachunku, do którego należy rozrachunek
        /// </summary>
        public string DokumentZrodlowy { get; set; }
        /// <summary>
        /// Symbol w Subiekcie kontrahenta połączonego do rozrachunku (wymagany)
        /// </summary>
        public string SymbolKontrahenta { get; set; }
        /// <summary>
        /// Kwota rozrachunku (wymagana)
        /// </summary>
        public decimal Kwota { get; set; }
        /// <summary>
        /// Waluta na rozrachunku
        /// </summary>
        public string Waluta { get; set; } = "PLN";
        /// <summary>
        /// Typ rozrachunku (należność/zobowiązanie)
        /// </summary>
        public ERodzajRozrachunku Typ { get; set; }
        /// <summary>
        /// Status rozrachunku podczas dodawania
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// Lista błędów rozrachunku
        /// </summary>
        public string Bledy { get; set; }
        
        public Rozrachunek()
        {
            this.Status = "Wczytano";
            this.Bledy = "";
        }

        /// <summary>
        /// Parsuje date na podstawie jej wartości i przypisuje ją do daty rozrachunku
        /// </summary>
        /// <param name="data">Data do parsowania</param>
        public void DodajDatePowstania(string data)
        {
            // Text is tried first with DateTime.TryParse in the current culture. Only if that
            // fails is it read as a numeric OLE Automation date serial, for example 2.5 gives
            // 1900-01-01 12:00.
            if (DateTime.TryParse(data, out DateTime data1))
            {
                this.DataPowstania = data1;
            }
            else if (double.TryParse(data, out double data2))
            {
                // FromOADate throws ArgumentException when the number is outside the range it
                // accepts, so that exception can reach the caller as well.
                this.DataPowstania = DateTime.FromOADate(data2);
            }
            else
            {
                // Text that is neither a date nor a number throws with the raw value in the
                // message, so the caller can record which cell failed.
                throw new Exception("Błędny format daty: " + data);
            }
        }

        /// <summary>
        /// Parsuje termin na podstawie jego wartości i przypisuje go do daty terminu płatności
        /// </summary>
        /// <param name="data">Termin do parsowania</param>
        public void DodajTerminPlatnosci(string data)
        {
            // Same parsing order and failure rules as DodajDatePowstania.
            if (DateTime.TryParse(data, out DateTime data1))
            {
                this.TerminPlatnosci = data1;
            }
            else if (double.TryParse(data, out double data2))
            {
                this.TerminPlatnosci = DateTime.FromOADate(data2);
            }
            else
            {
                throw new Exception("Błędny format terminu: " + data);
            }
        }
    }
}
