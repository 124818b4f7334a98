/*
 * Tests the dictionary reads of SGTHelper: bank accounts, payment forms, categories, client
 * groups, warehouses, and VAT and product ids. It also covers the numbering of new product
 * features and groups, the company's own data, closing connections and the settlement lookups in
 * nz__Finanse.
 */
using System;
using System.Linq;
using Xunit;

public class SlownikiTests : BazaTestowa
{
    [Fact]
    public void SlownikiPodmiotu()
    {
        Sql(@"INSERT INTO rb__RachBankowy VALUES (1, 0, 'Główny', 'PLN', 1), (2, 0, 'Walutowy', 'EUR', 0), (3, 1, 'Klienta', 'PLN', 0);
            INSERT INTO sl_FormaPlatnosci VALUES (1, 0, 'Gotówka', 0), (2, 0, 'Przelew', 14), (3, 1, 'Karta', 0);
            INSERT INTO sl_Kategoria VALUES (7, 'Sprzedaż'); INSERT INTO sl_Magazyn VALUES (1, 'MAG'); INSERT INTO sl_GrupaKh VALUES (3, 'Hurt');
            INSERT INTO sl_StawkaVAT VALUES (1, 23, 0), (2, 23, 1), (3, 8, 1); INSERT INTO tw__Towar (tw_Id, tw_Nazwa) VALUES (7, 'Usługa')");

        // Account 3, whose second column is 1, is left out, and the last column sets Podstawowy.
        Assert.Equal(new[] { (1, "Główny", true), (2, "Walutowy", false) }, SGTHelper.PobierzRachunkiPodmiotu().Select(r => (r.ID, r.Nazwa, r.Podstawowy)));
        Assert.Equal(new[] { (1, "Gotówka", 0), (2, "Przelew", 14) }, SGTHelper.PobierzFormyPlatnosci().Select(f => (f.ID, f.Nazwa, f.Termin)));
        // The argument picks rows by that second column, which here leaves only Karta.
        Assert.Equal("Karta", SGTHelper.PobierzFormyPlatnosci(1).Single().Nazwa);
        // The "brak" entry with id -1 comes last among categories but first among client groups.
        Assert.Equal(new[] { (7, "Sprzedaż"), (-1, "brak") }, SGTHelper.PobierzKategorieDokumentow().Select(k => (k.ID, k.Nazwa)));
        Assert.Equal(new[] { (-1, "brak"), (3, "Hurt") }, SGTHelper.PobierzGrupyKontrahentow().Select(g => (g.ID, g.Nazwa)));
        Assert.Equal(("MAG", 1), SGTHelper.PobierzMagazyny().Select(m => (m.Symbol, m.Id)).Single());
        // Of the two 23% rows, id 2, whose last column is 1, is returned; a rate with no row gives
        // -1.
        Assert.Equal((2, -1), (SGTHelper.PobierzIdVat(23m), SGTHelper.PobierzIdVat(5m)));
        Assert.Equal((7, -1), (SGTHelper.PobierzIdTowaru("Usługa"), SGTHelper.PobierzIdTowaru("Brak")));
    }

    [Fact]
    public void CechyIGrupyTowarowDostajaKolejneNumery()
    {
        string dlugaNazwa = new string('G', 60);

        Assert.True(SGTHelper.DodajCecheTw("Kolor"));
        Assert.True(SGTHelper.DodajCecheTw("Rozmiar"));
        Assert.True(SGTHelper.DodajGrupeTw("Śruby"));
        Assert.True(SGTHelper.DodajGrupeTw(dlugaNazwa));

        Assert.Equal((1, 2, -1), (SGTHelper.PobierzIdCechy("Kolor"), SGTHelper.PobierzIdCechy("Rozmiar"), SGTHelper.PobierzIdCechy("Brak")));
        // The 60-character group name is stored cut to 50.
        Assert.Equal((1, 2), (SGTHelper.PobierzIdGrupy("Śruby"), SGTHelper.PobierzIdGrupy(dlugaNazwa.Substring(0, 50))));
        // After ids 1 and 2 have been given out, the feature counter stands at 3.
        Assert.Equal(3, Sql("SELECT ido_wartosc FROM ins_ident WHERE ido_nazwa = 'sl_CechaTw'"));
    }

    [Fact]
    public void DanePodmiotuIZamknieciePolaczen()
    {
        Assert.Equal(("123-456-32-18", "Firma Przykładowa"), (SGTHelper.PobierzNipPodmiotu(), SGTHelper.PobierzNazwaPodmiotu()));
        Assert.True(SGTHelper.CzyPoprawnyNIP("demo"));

        SGTHelper.ZamknijPolaczenia();
        // A second close does not throw.
        SGTHelper.ZamknijPolaczenia();

        // After closing, even the company's own NIP without dashes is refused, and reading the NIP
        // throws.
        Assert.False(SGTHelper.CzyPoprawnyNIP("1234563218"));
        Assert.ThrowsAny<Exception>(() => SGTHelper.PobierzNipPodmiotu());
    }

    [Fact]
    public void RozrachunkiIWplatyDoRozliczenia()
    {
        Sql(@"INSERT INTO nz__Finanse (nzf_Id, nzf_Typ, nzf_IdObiektu, nzf_Wartosc, nzf_Splata, nzf_Data) VALUES
            (1, 39, 1, 100, 0, '2024-05-02'), (2, 39, 1, 50.5, 0, '2024-05-01'), (3, 39, 1, 0, 0, '2024-04-01'), (4, 39, 2, 100, 0, '2024-05-01'),
            (5, 19, 1, 80, 30, '2024-05-03'), (6, 19, 1, 40, 40, '2024-05-01'), (7, 19, 1, 20, 0, '2024-04-30'), (8, 40, 1, 100, 0, '2024-05-01')");

        // Only type 39 rows of object 1 with exactly that value match.
        Assert.Equal(new[] { 1 }, SGTHelper.PobierzIdRozrachunku(1, 100m));
        Assert.Equal(new[] { 2 }, SGTHelper.PobierzIdRozrachunku(1, 50.5m));
        // Row 3, with value 0, is left out, and the rest come by date, 1 May before 2 May.
        Assert.Equal(new[] { 2, 1 }, SGTHelper.PobierzNierozliczoneRozrachunki(1));
        // Among the type 19 rows, row 6 is fully paid (40 of 40) and dropped, and rows 7 and 5
        // come by date.
        Assert.Equal(new[] { 7, 5 }, SGTHelper.PobierzNierozliczoneWplaty(1));
    }
}
