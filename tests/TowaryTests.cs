/*
 * Tests adding and finding products through SGTHelper. A new card is found by each recognition
 * key, each kind of product gets its own stored code, and a card built from a PreTowar is not
 * saved. Keys that are too long, empty or ambiguous either throw or give null. The constructor
 * adds VAT row 5 at 23%, so a product's "23" maps to id 5.
 */
using GlobalSettings;
using PreObjects;
using System;
using Xunit;

public class TowaryTests : BazaTestowa
{
    static PreTowar Sruba() => new PreTowar { Symbol = "TW1", Nazwa = "Śruba", KodKreskowy = "5901234123457", SymbolDostawcy = "D-1", Opis = "opis",
        Uwagi = "uwagi", AdresWWW = "www.sruby.pl", JM = "szt", Vat = "23", Cena = 2.5m };

    public TowaryTests()
    {
        Sql("INSERT INTO sl_StawkaVAT VALUES (5, 23, 1)");
    }

    [Fact]
    public void DodanyTowarJestZnajdowanyPoKazdymKluczu()
    {
        Assert.True(SGTHelper.DodajTowar(Sruba()));
        // tw_Pole3 is filled by hand so that the PwSTD key has a value to find.
        Sql("UPDATE tw__Towar SET tw_Pole3 = 'własne'");
        int id = SGTHelper.PobierzIdTowaru("Śruba");
        // Another product's symbol equal to the barcode must not be found by barcode.
        Sql("INSERT INTO tw__Towar (tw_Id, tw_Symbol, tw_Nazwa) VALUES (" + (id + 1) + ", '5901234123457', 'Inny')");

        // Vat "23" became VAT row 5, and the unit and price were copied.
        Assert.Equal(5, Sql("SELECT tw_IdVatSp FROM tw__Towar WHERE tw_JednMiary = 'szt' AND tw_Cena = 2.5"));
        foreach ((EGTrozpoznajTwPo klucz, string wartosc) in new[] { (EGTrozpoznajTwPo.Symbol, "TW1"), (EGTrozpoznajTwPo.NazwaTowaru, "Śruba"),
            (EGTrozpoznajTwPo.KodKreskowy, "5901234123457"), (EGTrozpoznajTwPo.SymbolDostawcy, "D-1"), (EGTrozpoznajTwPo.OpisTowaru, "opis"),
            (EGTrozpoznajTwPo.UwagiTowaru, "uwagi"), (EGTrozpoznajTwPo.AdresWWWtowaru, "www.sruby.pl"), (EGTrozpoznajTwPo.PwSTD, "własne") })
        {
            Assert.Equal(id, SGTHelper.ZnajdzTowar(wartosc, klucz).Identyfikator);
        }
        Assert.Null(SGTHelper.ZnajdzTowar("brak", EGTrozpoznajTwPo.NazwaTowaru));
        // The PreTowar overload takes its key from the settings, not from its argument.
        foreach (EGTrozpoznajTwPo klucz in new[] { EGTrozpoznajTwPo.Symbol, EGTrozpoznajTwPo.NazwaTowaru, EGTrozpoznajTwPo.KodKreskowy, EGTrozpoznajTwPo.SymbolDostawcy })
        {
            UstawieniaImportu.RozpoznajTwPo_GT = klucz;
            // OpisTowaru is passed each time, yet the key set in the settings decides the search.
            Assert.Equal(id, SGTHelper.ZnajdzTowar(Sruba(), EGTrozpoznajTwPo.OpisTowaru).Identyfikator);
        }
        // RozpoznajTwPo_GT is static and this class does not reset it, so it is put back to
        // Symbol.
        UstawieniaImportu.RozpoznajTwPo_GT = EGTrozpoznajTwPo.Symbol;
    }

    [Fact]
    public void KazdyRodzajDostajeSwojaKartotekeAStawkaSpozaListyZostajeDomyslna()
    {
        foreach (Rodzaj rodzaj in new[] { Rodzaj.Towar, Rodzaj.Usluga, Rodzaj.Komplet })
        {
            SGTHelper.DodajTowar(new PreTowar { Symbol = rodzaj.ToString(), Nazwa = rodzaj.ToString(), Vat = "8", rodzaj = rodzaj });
        }

        // In insertion order, Towar, Usluga and Komplet are stored as kinds 1, 2 and 8.
        Assert.Equal("1,2,8", Sql("SELECT group_concat(tw_Rodzaj) FROM (SELECT tw_Rodzaj FROM tw__Towar ORDER BY tw_Id)"));
        // VAT 8 has no row, so the VAT column stays NULL, and no barcode is written when none is
        // given.
        Assert.Equal(0L, Sql("SELECT count(*) FROM tw__Towar WHERE tw_IdVatSp IS NOT NULL OR tw_PodstKodKresk IS NOT NULL"));
    }

    [Fact]
    public void KartaZPreTowaruNieJestZapisywana()
    {
        InsERT.Towar towar = SGTHelper.getTowarFromPreTowar(Sruba());

        Assert.Equal(5, towar.SprzedazVatId);
        // The card gets VAT id 5, but nothing reaches tw__Towar.
        Assert.Equal(0L, Sql("SELECT count(*) FROM tw__Towar"));
    }

    [Fact]
    public void ZaDlugiSymbolPustyKluczIKilkaTrafienSaOdrzucane()
    {
        Sql("INSERT INTO tw__Towar (tw_Id, tw_Symbol, tw_Nazwa) VALUES (1, 'A', 'Nakrętka'), (2, 'B', 'Nakrętka')");
        PreTowar dlugi = new PreTowar { Symbol = new string('S', 21) };

        // A symbol of 21 characters is over the limit and is refused with its length in the
        // message.
        Assert.Equal("Nie można wyszukać towaru po symbolu - za długi symbol(21)", Assert.Throws<SystemException>(() => SGTHelper.ZnajdzTowar(dlugi, EGTrozpoznajTwPo.Symbol)).Message);
        Assert.Throws<SystemException>(() => SGTHelper.ZnajdzTowar(dlugi.Symbol, EGTrozpoznajTwPo.Symbol));
        Assert.Equal("Puste pole Tw Symbol", Assert.Throws<SystemException>(() => SGTHelper.ZnajdzTowar(new PreTowar(), EGTrozpoznajTwPo.Symbol)).Message);
        Assert.Equal("Puste pole Kod Kreskowy", Assert.Throws<SystemException>(() => SGTHelper.ZnajdzTowar("", EGTrozpoznajTwPo.KodKreskowy)).Message);
        Assert.Equal("Istnieje kilka towarów (2) o nazwie: Nakrętka", Assert.Throws<SystemException>(() => SGTHelper.ZnajdzTowar("Nakrętka", EGTrozpoznajTwPo.NazwaTowaru)).Message);
        // With false as the third argument, several hits or a too-long symbol give null instead of
        // an exception.
        Assert.Null(SGTHelper.ZnajdzTowar("Nakrętka", EGTrozpoznajTwPo.NazwaTowaru, false));
        Assert.Null(SGTHelper.ZnajdzTowar(dlugi.Symbol, EGTrozpoznajTwPo.Symbol, false));
    }
}
