/*
 * Holds imported customer, product, document-line and document-header data as plain settable
 * objects on its way to Subiekt. PreKontrahent and PreTowar each have PrzygotujDoZapisuDlaSGT,
 * which passes every one of their text properties through the shared Przytnij. Przytnij turns null
 * into "" and cuts some texts to a fixed maximum length. Non-text fields such as Cena and rodzaj
 * are left untouched, and PrePozycja and PreDokument only carry values.
 */
using System;

namespace PreObjects
{
    public enum Rodzaj { Towar, Usluga, Komplet };

    /// <summary>
    /// Customer data read from an import, before it is written to Subiekt.
    /// </summary>
    public class PreKontrahent
    {
        public string Symbol { get; set; }
        public string NIP { get; set; }
        public string Nazwa { get; set; }
        public string NazwaPelna { get; set; }
        public string OsobaImie { get; set; }
        public string OsobaNazwisko { get; set; }
        public string Ulica { get; set; }
        public string NrDomu { get; set; }
        public string NrLokalu { get; set; }
        public string KodPocztowy { get; set; }
        public string Miejscowosc { get; set; }
        public string Telefon { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// Null texts become "" and texts are cut to the lengths Subiekt takes.
        /// </summary>
        public void PrzygotujDoZapisuDlaSGT()
        {
            Symbol = Przytnij(Symbol, 20);
            // Fields passed without a length are never cut; for them only a null value is changed,
            // to "".
            NIP = Przytnij(NIP);
            Nazwa = Przytnij(Nazwa, 50);
            NazwaPelna = Przytnij(NazwaPelna);
            OsobaImie = Przytnij(OsobaImie);
            OsobaNazwisko = Przytnij(OsobaNazwisko);
            Ulica = Przytnij(Ulica, 60);
            NrDomu = Przytnij(NrDomu, 10);
            NrLokalu = Przytnij(NrLokalu, 10);
            KodPocztowy = Przytnij(KodPocztowy, 8);
            Miejscowosc = Przytnij(Miejscowosc, 40);
            Telefon = Przytnij(Telefon);
            Email = Przytnij(Email);
        }

        /// <summary>
        /// The default length int.MaxValue means no cut; otherwise the first dlugosc characters are
        /// kept, e.g. a 25-character symbol with dlugosc 20 keeps characters 0 to 19. A negative
        /// dlugosc makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        internal static string Przytnij(string tekst, int dlugosc = int.MaxValue)
        {
            if (tekst == null)
            {
                return "";
            }
            return (tekst.Length > dlugosc) ? tekst.Substring(0, dlugosc) : tekst;
        }
    }

    /// <summary>
    /// Product data read from an import. Vat is the rate as text, for example "23".
    /// </summary>
    public class PreTowar
    {
        /// <summary>
        /// A new product is goods unless the importer sets another kind.
        /// </summary>
        public Rodzaj rodzaj { get; set; } = Rodzaj.Towar;
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        public string KodKreskowy { get; set; }
        public string SymbolDostawcy { get; set; }
        public string Opis { get; set; }
        public string AdresWWW { get; set; }
        public string Uwagi { get; set; }
        public string JM { get; set; }
        public string Vat { get; set; }
        public decimal Cena { get; set; }

        public decimal PobierzCene()
        {
            return Cena;
        }

        /// <summary>
        /// Uses the same limits as PreKontrahent for Symbol (20) and Nazwa (50); the Vat rate text
        /// and the other texts are only made non-null.
        /// </summary>
        public void PrzygotujDoZapisuDlaSGT()
        {
            Symbol = PreKontrahent.Przytnij(Symbol, 20);
            Nazwa = PreKontrahent.Przytnij(Nazwa, 50);
            KodKreskowy = PreKontrahent.Przytnij(KodKreskowy);
            SymbolDostawcy = PreKontrahent.Przytnij(SymbolDostawcy);
            Opis = PreKontrahent.Przytnij(Opis);
            AdresWWW = PreKontrahent.Przytnij(AdresWWW);
            Uwagi = PreKontrahent.Przytnij(Uwagi);
            JM = PreKontrahent.Przytnij(JM);
            Vat = PreKontrahent.Przytnij(Vat);
        }
    }

    /// <summary>
    /// One document line. A line total of -1 or less means no total was imported.
    /// </summary>
    public class PrePozycja
    {
        public decimal Ilosc { get; set; }
        public decimal CenaNettoPrzedRabatem { get; set; }
        public decimal CenaBruttoPoRabacie { get; set; }
        public decimal RabatProcent { get; set; }
        /// <summary>
        /// These two texts start as "" rather than null, so they can be read without a null check.
        /// </summary>
        public string OpisPozycji { get; set; } = "";
        public string KodDostawy { get; set; } = "";
        /// <summary>
        /// The -1 default keeps a real total of 0 distinguishable from a total that was never
        /// imported.
        /// </summary>
        public decimal WartoscCalejPozycjiNetto { get; set; } = -1;
        public decimal WartoscCalejPozycjiNettoZRabatem { get; set; } = -1;
        public decimal WartoscCalejPozycjiBrutto { get; set; } = -1;
        public decimal WartoscCalejPozycjiBruttoZRabatem { get; set; } = -1;
    }

    /// <summary>
    /// Document header. A date left null is taken from Data.
    /// </summary>
    public class PreDokument
    {
        public DateTime? Data { get; set; }
        public DateTime? DataWystawienia { get; set; }
        public DateTime? DataOtrzymania { get; set; }
        public DateTime? DataZakonczeniaDostawy { get; set; }
        public DateTime? DataPlatnosci { get; set; }
        public string NumerDokumentu { get; set; }
        public string OrgNumerDokument { get; set; }
        public int NumerFaktury { get; set; }
        public string NumerFakturyDodatkowaCzesc { get; set; }
        public string Uwagi { get; set; }
        public decimal BruttoRazem { get; set; }
        public decimal TransportKoszt { get; set; }
    }
}
