/*
 * Tests how SGTHelper builds Subiekt documents from imported data: the type from a label or an
 * enum, positions paired with products found by symbol or name, and the gross total with or
 * without a transport line for each import variant. It also checks dates, numbers and payment, and
 * the search for saved documents. Each test runs on a fresh database with the four products the
 * constructor adds. All of them read the static UstawieniaImportu, so each test sets what it needs
 * and undoes what the constructor does not.
 */
using GlobalSettings;
using PreObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class DokumentyTests : BazaTestowa
{
    /// <summary>
    /// UstawieniaImportu is static and shared by all tests, so these five settings are set again
    /// before every test, and a test that changes one of them, such as the transport symbol, leaves
    /// no trace for the next. TRANSPORT and GLOWNY are the products that the transport and
    /// basic-service lines take.
    /// </summary>
    public DokumentyTests()
    {
        Sql("INSERT INTO tw__Towar (tw_Id, tw_Symbol, tw_Nazwa, tw_Cena) VALUES (1, 'TW1', 'Towar 1', 10), (2, 'TW2', 'Towar 2', 20), (3, 'TRANSPORT', 'Transport', 15), (4, 'GLOWNY', 'Usługa główna', 0)");
        UstawieniaImportu.RozpoznajTwPo_GT = EGTrozpoznajTwPo.Symbol;
        UstawieniaImportu.SymbolTransportuSGT = "TRANSPORT";
        UstawieniaImportu.SymbolTowaru = "GLOWNY";
        UstawieniaImportu.SkutekMag = EskutekMagazynowy.Wywolaj;
        UstawieniaImportu.DataRecznie = false;
    }

    /// <summary>
    /// Only the symbol is filled, which is enough because the constructor has products recognised
    /// by symbol.
    /// </summary>
    static List<PreTowar> Towary(params string[] symbole) => symbole.Select(s => new PreTowar { Symbol = s }).ToList();

    /// <summary>
    /// Positions are indexed from 1, so this reads the product ids of positions 1 to ile in order.
    /// </summary>
    static int[] TowaryPozycji(InsERT.SuDokument dok, int ile) => Enumerable.Range(1, ile).Select(i => dok.Pozycje[i].TowarId).ToArray();

    [Fact]
    public void UtworzDokumentDajeTypZEtykietyIZEnumow()
    {
        string[] etykiety = { "(FM) Faktura marża", "(FS) Faktura sprzedaży", "(FZ) Faktura zakupu", "(RZ) Rachunek zakupu", "(RS) Rachunek sprzedaży",
            "(MM) Przesunięcie międzymagazynowe", "(PZ) Przyjęcie zewnętrzne", "(PZv) Przyjęcie zewnętrzne z VAT", "(WZ) Wydanie zewnętrzne",
            "(WZv) Wydanie zewnętrzne z VAT", "(PW) Przychód wewnętrzny", "(RW) Rozchód wewnętrzny", "(ZK) Zamówienie od klienta",
            "(PA) Paragon detaliczny", "(PAi) Paragon imienny", "(FSz) Faktura sprzedaży zbiorcza" };
        foreach (string etykieta in etykiety)
        {
            // The type is the text between the brackets: in "(PAi) Paragon imienny" the closing
            // bracket is at index 4, so Substring(1, 3) gives "PAi".
            Assert.Equal(etykieta.Substring(1, etykieta.IndexOf(')') - 1), SGTHelper.UtworzDokument(etykieta).Typ);
        }
        // A label that differs only in case is not recognised and yields null.
        Assert.Null(SGTHelper.UtworzDokument("(fs) faktura sprzedaży"));
        // In declaration order, the enum values map to these seven types.
        Assert.Equal(new[] { "FS", "ZK", "PAi", "PA", "WZ", "WZv", "FZ" }, Enum.GetValues(typeof(EtypDokumentuGT)).Cast<EtypDokumentuGT>().Select(t => SGTHelper.UtworzDokument(t).Typ));
        // Two of the eight EtypDokumentu values give no document, hence the null-conditional read.
        Assert.Equal(new[] { null, "FS", null, "ZK", "PA", "PAi", "WZ", "WZv" }, Enum.GetValues(typeof(EtypDokumentu)).Cast<EtypDokumentu>().Select(t => SGTHelper.UtworzDokument(t)?.Typ));

        // With RezerwujStany on, a ZK made from a label or from EtypDokumentuGT reserves stock,
        // while one made from EtypDokumentu does not; the constructor does not set this flag, so
        // the test switches it back off at the end.
        UstawieniaImportu.RezerwujStany = true;
        Assert.True(SGTHelper.UtworzDokument("(ZK) Zamówienie od klienta").Rezerwacja);
        Assert.True(SGTHelper.UtworzDokument(EtypDokumentuGT.Zamowienie_Klienta).Rezerwacja);
        Assert.False(SGTHelper.UtworzDokument(EtypDokumentu.Zamowienie_Klienta).Rezerwacja);
        UstawieniaImportu.RezerwujStany = false;
    }

    [Fact]
    public void PrzygotujDokumentStawiaPozycjeNaSwoichTowarach()
    {
        // KLIENT1 is an example client, with id 1.
        InsERT.Kontrahent kh = SGTHelper.ZnajdzKontrahenta("KLIENT1", EGTrozpoznajKhPo.Symbol);
        // The first position is 2 × 10 less 10% = 18 net; the second would be 3 × 10 = 30, but its
        // whole value is set to 29.99.
        List<PrePozycja> pozycje = new List<PrePozycja> { new PrePozycja { Ilosc = 2, CenaNettoPrzedRabatem = 10, RabatProcent = 10, KodDostawy = "K1" },
            new PrePozycja { Ilosc = 3, CenaNettoPrzedRabatem = 10, WartoscCalejPozycjiNetto = 29.99m } };
        PreDokument dane = new PreDokument { Data = new DateTime(2024, 5, 1), DataWystawienia = new DateTime(2024, 5, 2), DataPlatnosci = new DateTime(2024, 5, 16), NumerDokumentu = "ZAM/1" };

        // Products are paired with positions by index, so TW2 (id 2) goes on position 1 and TW1
        // (id 1) on position 2.
        InsERT.SuDokument dok = SGTHelper.PrzygotujDokument("(FZ) Faktura zakupu", kh, Towary("TW2", "TW1"), pozycje, dane);

        Assert.Equal(("FZ", 1, "K1"), (dok.Typ, dok.KontrahentId, dok.Pozycje[1].KodDostawy));
        Assert.Equal(new[] { 2, 1 }, TowaryPozycji(dok, 2));
        // 47.99 is 18 + 29.99, and all of it is put on credit, due on DataPlatnosci.
        Assert.Equal(47.99m, dok.WartoscBrutto);
        Assert.Equal((47.99m, new DateTime(2024, 5, 16)), (dok.PlatnoscKredytKwota, dok.PlatnoscKredytTermin.Value));
        // With DataRecznie off, Data becomes the receipt date and DataWystawienia the issue date.
        Assert.Equal((new DateTime(2024, 5, 1), new DateTime(2024, 5, 2)), (dok.DataOtrzymania.Value, dok.DataWystawienia.Value));
        Assert.Equal("ZAM/1", dok.NumerOryginalny);
        // One product for two positions is refused with a count message, and a symbol that matches
        // no product is refused with its own message.
        Assert.StartsWith("Ilość pozycji nie zgadza się", Assert.Throws<SystemException>(() => SGTHelper.PrzygotujDokument("(FS) Faktura sprzedaży", kh, Towary("TW1"), pozycje, dane)).Message);
        Assert.StartsWith("Nie znaleziono potrzebnego towaru", Assert.Throws<SystemException>(() => SGTHelper.PrzygotujDokument("(FS) Faktura sprzedaży", kh, Towary("TW1", "NIEMA"), pozycje, dane)).Message);
    }

    [Fact]
    public void DokumentyBruttoDodajaTransportWedlugWariantu()
    {
        // One position of 2 × 12.3 gross gives 24.6 of goods.
        List<PrePozycja> pozycje = new List<PrePozycja> { new PrePozycja { Ilosc = 2, CenaBruttoPoRabacie = 12.3m } };
        PreDokument dane = new PreDokument { Data = new DateTime(2024, 5, 1), BruttoRazem = 123, TransportKoszt = 15, OrgNumerDokument = "SKLEP/9" };
        // Wycofaj makes the document withdrawn, and the manual date replaces the one in the data;
        // neither is reset here because the constructor restores both.
        UstawieniaImportu.SkutekMag = EskutekMagazynowy.Wycofaj;
        UstawieniaImportu.DataRecznie = true;
        UstawieniaImportu.DataWystawienia = new DateTime(2024, 6, 1);

        // The standard variant adds a TRANSPORT line for TransportKoszt, so 24.6 + 15 = 39.6, and
        // it takes the original number from OrgNumerDokument.
        InsERT.SuDokument ms = SGTHelper.PrzygotujDokumentDlaMS(EtypDokumentuGT.Paragon, dane, 2, Towary("TW1"), pozycje);
        Assert.Equal(("PA", 2, 39.6m, "SKLEP/9"), (ms.Typ, ms.KontrahentId, ms.WartoscBrutto, ms.NumerOryginalny));
        Assert.Equal(new[] { 1, 3 }, TowaryPozycji(ms, 2));
        Assert.Equal(InsERT.SubiektDokumentStatusEnum.gtaSubiektDokumentStatusWycofany, ms.StatusDokumentu);
        Assert.Equal(new DateTime(2024, 6, 1), ms.DataWystawienia);

        // This variant adds no transport, so the total stays 24.6.
        Assert.Equal(24.6m, SGTHelper.PrzygotujDokumentDlaMS_DlaEvtato(EtypDokumentuGT.Paragon, dane, 2, Towary("TW1"), pozycje).WartoscBrutto);

        // This variant ignores the given positions: it puts the basic service GLOWNY at 123 − 15 =
        // 108 and transport at 15, so the total equals BruttoRazem 123.
        InsERT.SuDokument pelvi = SGTHelper.PrzygotujDokumentDlaMS_PelviRia(EtypDokumentuGT.Faktura_VAT_Sprzedazy, dane, 2, Towary("TW1"), pozycje);
        Assert.Equal(new[] { 4, 3 }, TowaryPozycji(pelvi, 2));
        Assert.Equal((108m, 15m, 123m), (pelvi.Pozycje[1].CenaBruttoPrzedRabatem, pelvi.Pozycje[2].CenaBruttoPrzedRabatem, pelvi.WartoscBrutto));

        // With no transport cost the standard variant adds no transport line, yet the NorleRia
        // variant still builds the GLOWNY and TRANSPORT lines and reaches 123.
        dane.TransportKoszt = 0;
        Assert.Equal(24.6m, SGTHelper.PrzygotujDokumentDlaMS(EtypDokumentuGT.Paragon, dane, 2, Towary("TW1"), pozycje).WartoscBrutto);
        InsERT.SuDokument norle = SGTHelper.PrzygotujDokumentDlaMS_NorleRia(EtypDokumentuGT.Faktura_VAT_Sprzedazy, dane, 2, Towary("TW1"), pozycje);
        Assert.Equal(new[] { 4, 3 }, TowaryPozycji(norle, 2));
        Assert.Equal(123m, norle.WartoscBrutto);

        // With an empty transport symbol, the NorleRia variant cannot find its transport line and
        // throws.
        UstawieniaImportu.SymbolTransportuSGT = "";
        Assert.StartsWith("Nie znaleziono w Subiekcie usługi/towaru podanej jako transport", Assert.Throws<SystemException>(() => SGTHelper.PrzygotujDokumentDlaMS_NorleRia(EtypDokumentuGT.Faktura_VAT_Sprzedazy, dane, 2, Towary("TW1"), pozycje)).Message);
        // The missing basic service is what gets reported here, even though the transport symbol
        // is still empty.
        UstawieniaImportu.SymbolTowaru = "NIEMA";
        Assert.StartsWith("Nie znaleziono w Subiekcie usługi/towaru podanej jako podstawowa", Assert.Throws<SystemException>(() => SGTHelper.PrzygotujDokumentDlaMS_PelviRia(EtypDokumentuGT.Faktura_VAT_Sprzedazy, dane, 2, Towary("TW1"), pozycje)).Message);
    }

    [Fact]
    public void DokumentPSJestDoprowadzanyDoKwotyRazemIPlaconyGotowka()
    {
        // The position below is 2 × 50 net and transport is 10, which would give 110, more than
        // BruttoRazem 95.
        PreDokument dane = new PreDokument { Data = new DateTime(2024, 5, 1), BruttoRazem = 95, TransportKoszt = 10 };

        InsERT.SuDokument dok = SGTHelper.PrzygotujDokumentDlaPS(EtypDokumentuGT.Faktura_VAT_Sprzedazy, dane, 1, Towary("TW1"), new List<PrePozycja> { new PrePozycja { Ilosc = 2, CenaNettoPrzedRabatem = 50 } });

        Assert.Equal(new[] { 1, 3 }, TowaryPozycji(dok, 2));
        Assert.Equal((50m, 10m), (dok.Pozycje[1].CenaBruttoPrzedRabatem, dok.Pozycje[2].CenaNettoPrzedRabatem));
        // The asserted gross and cash payment are both 95, so the document is brought to
        // BruttoRazem and paid wholly in cash.
        Assert.Equal((95m, 95m), (dok.WartoscBrutto, dok.PlatnoscGotowkaKwota));
    }

    [Fact]
    public void DokumentyZListyNazwDzielaKwoteRowno()
    {
        PreDokument dane = new PreDokument { Data = new DateTime(2024, 5, 1), DataWystawienia = new DateTime(2024, 5, 2), DataZakonczeniaDostawy = new DateTime(2024, 5, 3),
            DataPlatnosci = new DateTime(2024, 5, 20), BruttoRazem = 100, NumerFaktury = 12, NumerFakturyDodatkowaCzesc = "/A" };

        // Products are found by name, and BruttoRazem 100 is split evenly over the four, 25 each
        // at quantity 1; NumerFaktury becomes the document number.
        InsERT.SuDokument zenva = SGTHelper.PrzygotujDokumentDlazenvaNia(EtypDokumentuGT.Faktura_VAT_Sprzedazy, dane, 1, new List<string> { "Towar 1", "Towar 2", "Transport", "Usługa główna" });
        Assert.Equal(new[] { 1, 2, 3, 4 }, TowaryPozycji(zenva, 4));
        Assert.Equal((25m, 1m, 100m, 12), (zenva.Pozycje[4].CenaBruttoPrzedRabatem, zenva.Pozycje[4].IloscJm, zenva.WartoscBrutto, zenva.Numer));
        // This variant takes the completion date from DataWystawienia (2 May), not from
        // DataZakonczeniaDostawy (3 May), and the due date from DataPlatnosci.
        Assert.Equal((new DateTime(2024, 5, 2), new DateTime(2024, 5, 20)), (zenva.DataZakonczeniaDostawy.Value, zenva.PlatnoscKredytTermin.Value));
        // A name that matches no product stops the whole document.
        Assert.Equal("Nie znaleziono potrzebnej usuługi o nazwie \"Brak\" w bazie Subiekta.", Assert.Throws<SystemException>(() => SGTHelper.PrzygotujDokumentDlazenvaNia(EtypDokumentuGT.Faktura_VAT_Sprzedazy, dane, 1, new List<string> { "Brak" })).Message);

        // Here products are found by symbol: 100 over two gives 50 each, and the extra number part
        // goes to NumerRozszerzenie.
        InsERT.SuDokument obnolix = SGTHelper.PrzygotujDokumentDlaObnolix(EtypDokumentuGT.Faktura_VAT_Sprzedazy, dane, 1, new List<string> { "TW1", "TW2" });
        Assert.Equal(new[] { 1, 2 }, TowaryPozycji(obnolix, 2));
        Assert.Equal((50m, 100m, "/A"), (obnolix.Pozycje[2].CenaBruttoPrzedRabatem, obnolix.WartoscBrutto, obnolix.NumerRozszerzenie));
        // This variant uses DataZakonczeniaDostawy as the sale date, and its due date is 8 May,
        // not the given 20 May.
        Assert.Equal((new DateTime(2024, 5, 3), new DateTime(2024, 5, 8)), (obnolix.DataSprzedazy.Value, obnolix.PlatnoscKredytTermin.Value));
        Assert.Throws<SystemException>(() => SGTHelper.PrzygotujDokumentDlaObnolix(EtypDokumentuGT.Faktura_VAT_Sprzedazy, dane, 1, new List<string> { "NIEMA" }));
    }

    [Fact]
    public void WyszukiwanieDokumentowUwzgledniaTypWObuGaleziach()
    {
        // Document 2 has another type and a number that only starts with ZAM/5; its notes contain
        // 77 among other words.
        Sql("INSERT INTO dok__Dokument (dok_Id, dok_Typ, dok_NrPelnyOryg, dok_Uwagi) VALUES (1, 2, 'ZAM/5', '77'), (2, 16, 'ZAM/5(1)', 'sklep 77 zamówienie'), (3, 2, 'INNY', 'inne')");

        // Without a type only the exact number matches, so document 2 (ZAM/5(1)) is not returned.
        Assert.Equal(1, SGTHelper.Dokumenty_ZnajdzWgNrOryg("ZAM/5"));
        // With type 16 the search lands on document 2, so in this branch the number need not match
        // whole; a type with no match gives -1.
        Assert.Equal(2, SGTHelper.Dokumenty_ZnajdzWgNrOryg("ZAM/5", "16"));
        Assert.Equal(-1, SGTHelper.Dokumenty_ZnajdzWgNrOryg("ZAM/5", "3"));
        // Notes are matched by containment, so both the note "77" and the one with 77 inside are
        // found, and the type narrows this to document 2.
        Assert.Equal(new[] { 1, 2 }, SGTHelper.Dokumenty_ZnajdzWgUwag("77"));
        Assert.Equal(new[] { 2 }, SGTHelper.Dokumenty_ZnajdzWgUwag("77", "16"));
        // An empty search text finds nothing rather than every document.
        Assert.Empty(SGTHelper.Dokumenty_ZnajdzWgUwag(""));
    }
}
