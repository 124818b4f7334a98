// Stand-in for InsERT's Sfera, the object model of the Subiekt host program: not a rebuild, only the
// members that SGTHelper and the Wizard call. Customers, products and settlements are saved to and read
// from the SQLite stand-in database (Baza) that the ADODB stand-in opens; documents stay in memory,
// with no VAT or rounding engine.
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace InsERT
{
    public enum KontrahentParamWyszukEnum { gtaKontrahentWgNip }
    public enum KontrahentTypEnum { gtaKontrahentTypDostOdb }
    public enum TowarParamWyszukEnum { gtaTowarWgPodstKoduKreskowego, gtaTowarWgKoduKreskowego }
    public enum SubiektDokumentStatusEnum { gtaSubiektDokumentStatusWycofany }

    public static class Sfera
    {
        /// <summary>
        /// Opens the company database, the SQLite file at the given path, and gives Subiekt on it.
        /// </summary>
        public static Subiekt Uruchom(string baza)
        {
            return new Subiekt(Baza.Otworz("Data Source=" + baza));
        }
    }

    public class Subiekt
    {
        readonly SqliteConnection conn;

        internal Subiekt(SqliteConnection conn)
        {
            this.conn = conn;
            KontrahenciManager = new KontrahenciManager(conn);
            TowaryManager = new TowaryManager(conn);
            SuDokumentyManager = new SuDokumentyManager();
            FinManager = new FinManager(conn);
        }

        public KontrahenciManager KontrahenciManager { get; }
        public TowaryManager TowaryManager { get; }
        public SuDokumentyManager SuDokumentyManager { get; }
        public FinManager FinManager { get; }

        /// <summary>
        /// The company's own record, the address of type 8; its NIP is null when there is none.
        /// </summary>
        public DanePodmiotu DanePodmiotu => new DanePodmiotu { NIP = Baza.Wiersze(conn, "SELECT adr_NIP FROM adr__Ewid WHERE adr_TypAdresu = 8").Select(w => w["adr_NIP"] as string).FirstOrDefault() };

        public void Zakoncz()
        {
            conn.Close();
        }
    }

    public class DanePodmiotu
    {
        public string NIP { get; internal set; }
    }

    /// <summary>
    /// A customer is found by its id (an int) or its symbol (a string); Wczytaj gives null for none.
    /// </summary>
    public class KontrahenciManager
    {
        readonly SqliteConnection conn;

        internal KontrahenciManager(SqliteConnection conn)
        {
            this.conn = conn;
        }

        public bool Istnieje(object idLubSymbol) => Znajdz(idLubSymbol) != null;

        public Kontrahent Wczytaj(object idLubSymbol)
        {
            int? id = Znajdz(idLubSymbol);
            return (id == null) ? null : new Kontrahent(conn, id);
        }

        public bool IstniejeWg(string nip, KontrahentParamWyszukEnum wg) => ZnajdzWgNip(nip) != null;

        public Kontrahent WczytajKontrahentaWg(string nip, KontrahentParamWyszukEnum wg) => Wczytaj(ZnajdzWgNip(nip));

        public Kontrahent DodajKontrahenta() => new Kontrahent(conn, null);

        int? Znajdz(object idLubSymbol)
        {
            return Baza.Id(conn, "SELECT kh_Id FROM kh__Kontrahent WHERE " + ((idLubSymbol is string) ? "kh_Symbol" : "kh_Id") + " = ?", idLubSymbol);
        }

        int? ZnajdzWgNip(string nip)
        {
            return Baza.Id(conn, "SELECT adr_IdObiektu FROM adr__Ewid WHERE adr_TypAdresu = 1 AND adr_NIP = ?", nip);
        }
    }

    /// <summary>
    /// The customer row, its main address (type 1), its delivery address (type 2) and its phones.
    /// </summary>
    public class Kontrahent
    {
        readonly SqliteConnection conn;
        readonly Dictionary<string, object> kh, adr, dost;

        internal Kontrahent(SqliteConnection conn, int? id)
        {
            this.conn = conn;
            kh = Wiersz("SELECT * FROM kh__Kontrahent WHERE kh_Id = ?", id);
            adr = Wiersz("SELECT * FROM adr__Ewid WHERE adr_TypAdresu = 1 AND adr_IdObiektu = ?", id);
            dost = Wiersz("SELECT * FROM adr__Ewid WHERE adr_TypAdresu = 2 AND adr_IdObiektu = ?", id);
            Telefony = new Telefony(Baza.Wiersze(conn, "SELECT tel_Numer FROM tel__Ewid WHERE tel_IdObiektu = ? ORDER BY tel_Id", id).Select(w => w["tel_Numer"] as string));
        }

        public int Identyfikator => (int)kh["kh_Id"];
        public KontrahentTypEnum Typ { set => kh["kh_Typ"] = (int)value; }
        public string Symbol { set => kh["kh_Symbol"] = value; }
        public bool Osoba { set => kh["kh_Osoba"] = value; }
        public string OsobaImie { set => kh["kh_Imie"] = value; }
        public string OsobaNazwisko { set => kh["kh_Nazwisko"] = value; }
        public string Email { set => kh["kh_EMail"] = value; }
        /// <summary>
        /// An int, or DBNull for no group.
        /// </summary>
        public object GrupaId { set => kh["kh_IdGrupa"] = value; }
        public bool AdresDostawy { set => kh["kh_AdresDostawy"] = value; }
        public string Nazwa { set => adr["adr_Nazwa"] = value; }
        public string NazwaPelna { set => adr["adr_NazwaPelna"] = value; }
        public string NIP { set => adr["adr_NIP"] = value; }
        public string Ulica { set => adr["adr_Ulica"] = value; }
        public string NrDomu { set => adr["adr_NrDomu"] = value; }
        public string NrLokalu { set => adr["adr_NrLokalu"] = value; }
        public string KodPocztowy { set => adr["adr_Kod"] = value; }
        public string Miejscowosc { set => adr["adr_Miejscowosc"] = value; }
        public string AdrDostNazwa { set => dost["adr_Nazwa"] = value; }
        public string AdrDostUlica { set => dost["adr_Ulica"] = value; }
        public string AdrDostNrDomu { set => dost["adr_NrDomu"] = value; }
        public string AdrDostNrLokalu { set => dost["adr_NrLokalu"] = value; }
        public string AdrDostKodPocztowy { set => dost["adr_Kod"] = value; }
        public string AdrDostMiejscowosc { set => dost["adr_Miejscowosc"] = value; }
        public Telefony Telefony { get; }

        public void Zapisz()
        {
            if (!kh.ContainsKey("kh_Id"))
            {
                kh["kh_Id"] = Baza.NoweId(conn, "kh__Kontrahent", "kh_Id");
            }
            Baza.Zapisz(conn, "kh__Kontrahent", kh);
            ZapiszAdres(adr, 1);
            if (dost.Count > 0)
            {
                ZapiszAdres(dost, 2);
            }
            Baza.Polecenie(conn, "DELETE FROM tel__Ewid WHERE tel_IdObiektu = ?", Identyfikator).ExecuteNonQuery();
            foreach (Telefon telefon in Telefony.lista)
            {
                Baza.Polecenie(conn, "INSERT INTO tel__Ewid VALUES (?, ?, ?)", Baza.NoweId(conn, "tel__Ewid", "tel_Id"), Identyfikator, telefon.Numer).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The body is empty in this stub; in Sfera, Zamknij closes the loaded object.
        /// </summary>
        public void Zamknij()
        {
        }

        void ZapiszAdres(Dictionary<string, object> adres, int typ)
        {
            if (!adres.ContainsKey("adr_Id"))
            {
                adres["adr_Id"] = Baza.NoweId(conn, "adr__Ewid", "adr_Id");
            }
            adres["adr_IdObiektu"] = Identyfikator;
            adres["adr_TypAdresu"] = typ;
            Baza.Zapisz(conn, "adr__Ewid", adres);
        }

        Dictionary<string, object> Wiersz(string sql, int? id)
        {
            return Baza.Wiersze(conn, sql, id).FirstOrDefault() ?? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Numbered from 1.
    /// </summary>
    public class Telefony
    {
        internal readonly List<Telefon> lista;

        internal Telefony(IEnumerable<string> numery)
        {
            lista = numery.Select(n => new Telefon { Numer = n }).ToList();
        }

        public int Liczba => lista.Count;
        public Telefon this[int i] => lista[i - 1];

        public void Dodaj(string numer)
        {
            lista.Add(new Telefon { Numer = numer });
        }
    }

    public class Telefon
    {
        public string Numer { get; internal set; }
    }

    /// <summary>
    /// A product is found by its id (an int), or by its symbol or else its base barcode (a string);
    /// Wczytaj and WczytajTowar give null for none. Only base barcodes are kept here.
    /// </summary>
    public class TowaryManager
    {
        readonly SqliteConnection conn;

        internal TowaryManager(SqliteConnection conn)
        {
            this.conn = conn;
        }

        public bool Istnieje(object symbolLubKod) => Znajdz(symbolLubKod) != null;
        public Towar Wczytaj(object idSymbolLubKod) => WczytajTowar(idSymbolLubKod);

        public Towar WczytajTowar(object idSymbolLubKod)
        {
            int? id = Znajdz(idSymbolLubKod);
            return (id == null) ? null : new Towar(conn, Baza.Wiersze(conn, "SELECT * FROM tw__Towar WHERE tw_Id = ?", id).First());
        }

        public bool IstniejeWg(string kod, TowarParamWyszukEnum wg) => ZnajdzWgKodu(kod) != null;

        public Towar WczytajTowarWg(string kod, TowarParamWyszukEnum wg) => WczytajTowar(ZnajdzWgKodu(kod));

        public Towar DodajTowar() => Nowy(1);
        public Towar DodajUsluge() => Nowy(2);
        public Towar DodajKomplet() => Nowy(8);

        Towar Nowy(int rodzaj)
        {
            return new Towar(conn, new Dictionary<string, object> { ["tw_Rodzaj"] = rodzaj, ["tw_IdVatSp"] = DBNull.Value });
        }

        int? Znajdz(object wartosc)
        {
            if (wartosc is string)
            {
                return Baza.Id(conn, "SELECT tw_Id FROM tw__Towar WHERE tw_Symbol = ?", wartosc) ?? ZnajdzWgKodu((string)wartosc);
            }
            return Baza.Id(conn, "SELECT tw_Id FROM tw__Towar WHERE tw_Id = ?", wartosc);
        }

        int? ZnajdzWgKodu(string kod)
        {
            return Baza.Id(conn, "SELECT tw_Id FROM tw__Towar WHERE tw_PodstKodKresk = ?", kod);
        }
    }

    /// <summary>
    /// tw_Rodzaj: 1 goods, 2 a service, 8 a bundle.
    /// </summary>
    public class Towar
    {
        readonly SqliteConnection conn;
        readonly Dictionary<string, object> tw;

        internal Towar(SqliteConnection conn, Dictionary<string, object> tw)
        {
            this.conn = conn;
            this.tw = tw;
        }

        public int Identyfikator => (int)tw["tw_Id"];
        public string Symbol { set => tw["tw_Symbol"] = value; }
        public string Nazwa { set => tw["tw_Nazwa"] = value; }
        public string Opis { set => tw["tw_Opis"] = value; }
        public string WWW { set => tw["tw_WWW"] = value; }
        public string Uwagi { set => tw["tw_Uwagi"] = value; }
        public string SymbolUDostawcy { set => tw["tw_DostSymbol"] = value; }
        public string SprzedazJm { set => tw["tw_JednMiarySprz"] = value; }
        public decimal CenaKartotekowa { get => tw.TryGetValue("tw_Cena", out object cena) && cena is decimal c ? c : 0; set => tw["tw_Cena"] = value; }
        public Miary Miary => new Miary(tw);
        public KodyKreskowe KodyKreskowe => new KodyKreskowe(tw);
        public SuCechy Cechy => new SuCechy();

        /// <summary>
        /// Takes the id of a VAT rate, or the rate as text ("23"), which must be in sl_StawkaVAT.
        /// </summary>
        public object SprzedazVatId
        {
            get => tw["tw_IdVatSp"];
            set => tw["tw_IdVatSp"] = !(value is string stawka) ? value
                : Baza.Id(conn, "SELECT vat_Id FROM sl_StawkaVAT WHERE vat_Stawka = ?", decimal.Parse(stawka.Replace(",", "."), CultureInfo.InvariantCulture)) ?? throw new ArgumentException("Nie ma stawki VAT " + stawka);
        }

        public void Zapisz()
        {
            if (!tw.ContainsKey("tw_Id"))
            {
                tw["tw_Id"] = Baza.NoweId(conn, "tw__Towar", "tw_Id");
            }
            Baza.Zapisz(conn, "tw__Towar", tw);
        }

        /// <summary>
        /// The body is empty in this stub, unlike Sfera, where Zamknij closes the loaded product.
        /// </summary>
        public void Zamknij()
        {
        }
    }

    public class Miary
    {
        readonly Dictionary<string, object> tw;
        internal Miary(Dictionary<string, object> tw) { this.tw = tw; }
        public string Podstawowa { set => tw["tw_JednMiary"] = value; }
    }

    public class KodyKreskowe
    {
        readonly Dictionary<string, object> tw;
        internal KodyKreskowe(Dictionary<string, object> tw) { this.tw = tw; }
        public string Podstawowy { set => tw["tw_PodstKodKresk"] = value; }
    }

    public class SuCechy
    {
    }

    /// <summary>
    /// Each Dodaj* gives a new, unsaved document of that type (its symbol in Typ).
    /// </summary>
    public class SuDokumentyManager
    {
        public SuDokument DodajFM() => new SuDokument("FM");
        public SuDokument DodajFS() => new SuDokument("FS");
        public SuDokument DodajFZ() => new SuDokument("FZ");
        public SuDokument DodajRZ() => new SuDokument("RZ");
        public SuDokument DodajRS() => new SuDokument("RS");
        public SuDokument DodajMM() => new SuDokument("MM");
        public SuDokument DodajPZ() => new SuDokument("PZ");
        public SuDokument DodajPZv() => new SuDokument("PZv");
        public SuDokument DodajWZ() => new SuDokument("WZ");
        public SuDokument DodajWZv() => new SuDokument("WZv");
        public SuDokument DodajPW() => new SuDokument("PW");
        public SuDokument DodajRW() => new SuDokument("RW");
        public SuDokument DodajZK() => new SuDokument("ZK");
        public SuDokument DodajPA() => new SuDokument("PA");
        public SuDokument DodajPAi() => new SuDokument("PAi");
        public SuDokument DodajFSz() => new SuDokument("FSz");
    }

    public class SuDokument
    {
        internal SuDokument(string typ)
        {
            Typ = typ;
        }

        public string Typ { get; }
        public int KontrahentId { get; set; }
        public bool LiczonyOdCenNetto { get; set; }
        public bool LiczonyOdCenBrutto { get; set; }
        public bool AutoPrzeliczanie { get; set; } = true;
        public bool Rezerwacja { get; set; }
        public SuPozycje Pozycje { get; } = new SuPozycje();
        public DateTime? DataWystawienia { get; set; }
        public DateTime? DataOtrzymania { get; set; }
        public DateTime? DataZakonczeniaDostawy { get; set; }
        public DateTime? DataSprzedazy { get; set; }
        public DateTime? PlatnoscKredytTermin { get; set; }
        public decimal PlatnoscKredytKwota { get; set; }
        public decimal PlatnoscGotowkaKwota { get; set; }
        public decimal WartoscBrutto { get; private set; }
        public string NumerOryginalny { get; set; }
        public string Uwagi { get; set; }
        public int Numer { get; set; }
        public string NumerRozszerzenie { get; set; }
        public SubiektDokumentStatusEnum? StatusDokumentu { get; set; }

        /// <summary>
        /// The document's value is the sum of its lines.
        /// </summary>
        public void Przelicz()
        {
            WartoscBrutto = Pozycje.lista.Sum(p => p.Wartosc);
        }

        /// <summary>
        /// A discount that brings the document's value to the given one.
        /// </summary>
        public void NadajRabatDoWartosci(decimal wartosc)
        {
            // In this stub only the stored value changes: no discount is put on the lines, so a
            // later Przelicz sets WartoscBrutto back to the sum of the lines.
            WartoscBrutto = wartosc;
        }
    }

    /// <summary>
    /// Numbered from 1. A new line is one unit at the product's card price.
    /// </summary>
    public class SuPozycje
    {
        internal readonly List<SuPozycja> lista = new List<SuPozycja>();

        public SuPozycja this[int i] => lista[i - 1];

        public SuPozycja Dodaj(Towar towar)
        {
            SuPozycja pozycja = new SuPozycja { TowarId = towar.Identyfikator, CenaNettoPrzedRabatem = towar.CenaKartotekowa };
            lista.Add(pozycja);
            return pozycja;
        }
    }

    /// <summary>
    /// A line value that was set takes the place of quantity times price, less the discount.
    /// </summary>
    public class SuPozycja
    {
        public int TowarId { get; internal set; }
        public decimal IloscJm { get; set; } = 1;
        // No VAT engine: net and gross are one price, the one the caller set last.
        decimal cena;
        public decimal CenaNettoPrzedRabatem { get => cena; set => cena = value; }
        public decimal CenaBruttoPrzedRabatem { get => cena; set => cena = value; }
        public decimal RabatProcent { get; set; }
        public string Opis { get; set; }
        public string KodDostawy { get; set; }
        public decimal? WartoscNettoPrzedRabatem { get; set; }
        public decimal? WartoscNettoPoRabacie { get; set; }
        public decimal? WartoscBruttoPrzedRabatem { get; set; }
        public decimal? WartoscBruttoPoRabacie { get; set; }

        internal decimal Wartosc
        {
            get
            {
                decimal przedRabatem = WartoscBruttoPrzedRabatem ?? WartoscNettoPrzedRabatem ?? IloscJm * cena;
                return WartoscBruttoPoRabacie ?? WartoscNettoPoRabacie ?? przedRabatem * (100 - RabatProcent) / 100;
            }
        }
    }

    /// <summary>
    /// Settlements: nz__Finanse rows of type 39 (a receivable) or 40 (a liability).
    /// </summary>
    public class FinManager
    {
        readonly SqliteConnection conn;

        internal FinManager(SqliteConnection conn)
        {
            this.conn = conn;
        }

        /// <summary>
        /// Adds an unpaid settlement of the customer and gives its id.
        /// </summary>
        public int DodajRozrachunek(int kontrahentId, decimal kwota, string waluta, DateTime data, DateTime terminPlatnosci, string dokument, bool naleznosc)
        {
            int id = Baza.NoweId(conn, "nz__Finanse", "nzf_Id");
            Baza.Polecenie(conn, "INSERT INTO nz__Finanse (nzf_Id, nzf_Typ, nzf_IdObiektu, nzf_Wartosc, nzf_Splata, nzf_Waluta, nzf_Data, nzf_TerminPlatnosci, nzf_NumerObcy) VALUES (?, ?, ?, ?, 0, ?, ?, ?, ?)",
                id, naleznosc ? 39 : 40, kontrahentId, kwota, waluta, data, terminPlatnosci, dokument).ExecuteNonQuery();
            return id;
        }
    }
}
