/*
 * Tests adding, finding and updating clients through SGTHelper on a fresh example database. A
 * client can be looked up by symbol, name, street, NIP or email, with the key given as a string or
 * taken from a PreKontrahent. The tests also cover cutting values to column lengths, the phone and
 * delivery-address rows, and the messages for empty keys, several hits and unknown ids. GrupaKhId
 * is static, so a test that changes it resets it by hand.
 */
using GlobalSettings;
using PreObjects;
using System;
using Xunit;

public class KontrahenciTests : BazaTestowa
{
    /// <summary>
    /// A full client with a dashed NIP and a phone, used as the shape to add, to update with and to
    /// search for.
    /// </summary>
    static PreKontrahent Firma() => new PreKontrahent { Symbol = "FIRMA1", Nazwa = "Firma Testowa", NIP = "111-222-33-44", Ulica = "Polna",
        NrDomu = "1", NrLokalu = "", KodPocztowy = "00-001", Miejscowosc = "Warszawa", Telefon = "123456789", Email = "biuro@firma.pl" };

    [Fact]
    public void DodanyKontrahentJestZnajdowanyPoKazdymKluczu()
    {
        Assert.True(SGTHelper.DodajKontrahenta(Firma()));
        int id = SGTHelper.ZnajdzKontrahentaID("FIRMA1", EGTrozpoznajKhPo.Symbol);

        // The new client takes id 3, after the example's clients 1 and 2.
        Assert.Equal(3, id);
        Assert.Equal(id, SGTHelper.ZnajdzKontrahentaID("Firma Testowa", EGTrozpoznajKhPo.Nazwa));
        Assert.Equal(id, SGTHelper.ZnajdzKontrahentaID("Polna", EGTrozpoznajKhPo.Ulica));
        Assert.Equal(id, SGTHelper.ZnajdzKontrahentaID("111-222-33-44", EGTrozpoznajKhPo.NIP));
        Assert.Equal(id, SGTHelper.ZnajdzKontrahentaID("biuro@firma.pl", EGTrozpoznajKhPo.Email));
        // A string key that matches nothing gives -1, while the search that returns the object
        // gives null.
        Assert.Equal(-1, SGTHelper.ZnajdzKontrahentaID("NIEMA", EGTrozpoznajKhPo.Symbol));
        foreach (EGTrozpoznajKhPo klucz in new[] { EGTrozpoznajKhPo.Symbol, EGTrozpoznajKhPo.Nazwa, EGTrozpoznajKhPo.Ulica, EGTrozpoznajKhPo.NIP })
        {
            Assert.Equal(id, SGTHelper.ZnajdzKontrahentaID(Firma(), klucz));
            Assert.Equal(id, SGTHelper.ZnajdzKontrahenta(Firma(), klucz).Identyfikator);
        }
        Assert.Equal(id, SGTHelper.ZnajdzKontrahenta("111-222-33-44", EGTrozpoznajKhPo.NIP).Identyfikator);
        Assert.Equal(id, SGTHelper.ZnajdzKontrahenta("Polna", EGTrozpoznajKhPo.Ulica).Identyfikator);
        Assert.Null(SGTHelper.ZnajdzKontrahenta("NIEMA", EGTrozpoznajKhPo.Symbol));
        // The NIP stored without dashes is found on the retry without them.
        Assert.Equal(1, SGTHelper.ZnajdzKontrahentaID(new PreKontrahent { NIP = "526-025-02-74" }, EGTrozpoznajKhPo.NIP));
        // The phone is written once into tel__Ewid for the new client, and with no group chosen
        // the group column stays NULL.
        Assert.Equal(1L, Sql("SELECT count(*) FROM tel__Ewid WHERE tel_IdObiektu = 3 AND tel_Numer = '123456789'"));
        Assert.Equal(DBNull.Value, Sql("SELECT kh_IdGrupa FROM kh__Kontrahent WHERE kh_Id = 3"));
    }

    [Fact]
    public void KontrahentBezNipuZNazwiskiemJestOsobaAPustePolaStajaSiePuste()
    {
        UstawieniaImportu.GrupaKhId = 4;
        // The 30-character symbol is cut to its first 20, and a client with a surname but no NIP
        // is stored as a person.
        SGTHelper.DodajKontrahenta(new PreKontrahent { Symbol = "OSOBA-KTORA-MA-ZA-DLUGI-SYMBOL", OsobaImie = "Jan", OsobaNazwisko = "Kowalski" });
        // The base constructor does not reset this static setting, so -1, meaning no group, is put
        // back at once.
        UstawieniaImportu.GrupaKhId = -1;

        Assert.Equal(true, Sql("SELECT kh_Osoba FROM kh__Kontrahent WHERE kh_Symbol = 'OSOBA-KTORA-MA-ZA-DL' AND kh_Nazwisko = 'Kowalski' AND kh_IdGrupa = 4"));
        // A client without a phone gets no tel__Ewid row.
        Assert.Equal(0L, Sql("SELECT count(*) FROM tel__Ewid"));
    }

    [Fact]
    public void AktualizacjaNadpisujeDaneINieDublujeTelefonu()
    {
        PreKontrahent nowy = Firma();
        nowy.Symbol = "KLIENT1";
        // A 60-character name is accepted on update, and the second update then overwrites it with
        // Firma Testowa.
        nowy.Nazwa = new string('N', 60);

        Assert.True(SGTHelper.AktualizujKontrahenta(nowy, 1));
        Assert.True(SGTHelper.AktualizujKontrahenta(Firma(), 1));

        Assert.Equal(1, SGTHelper.ZnajdzKontrahentaID("Firma Testowa", EGTrozpoznajKhPo.Nazwa));
        // Two updates with the same phone leave one phone row for client 1.
        Assert.Equal(1L, Sql("SELECT count(*) FROM tel__Ewid WHERE tel_IdObiektu = 1"));
        // An unknown id throws a plain Exception, and Assert.Throws checks the exact type.
        Assert.Equal("Błąd aktualizacji kontrahenta - Nie ma kontrahenta o takim ID", Assert.Throws<Exception>(() => SGTHelper.AktualizujKontrahenta(Firma(), 99)).Message);
    }

    [Fact]
    public void AdresDostawyJestPrzycinanyDoDlugosciPol()
    {
        PreKontrahent adres = Firma();
        // These values are too long on purpose: the name is cut to 50 characters and the postal
        // code to 8, so 00-001-XYZ becomes 00-001-X.
        adres.Nazwa = new string('A', 55);
        adres.KodPocztowy = "00-001-XYZ";

        Assert.True(SGTHelper.DodajAdresDoKlienta(2, adres));

        Assert.Equal(1L, Sql("SELECT count(*) FROM adr__Ewid WHERE adr_TypAdresu = 2 AND adr_IdObiektu = 2 AND adr_Nazwa = '" + new string('A', 50) + "' AND adr_Kod = '00-001-X' AND adr_Ulica = 'Polna'"));
        // Adding the address also sets the client's delivery-address flag.
        Assert.Equal(true, Sql("SELECT kh_AdresDostawy FROM kh__Kontrahent WHERE kh_Id = 2"));
        Assert.Equal("Nie ma kontrahenta o takim ID", Assert.Throws<Exception>(() => SGTHelper.DodajAdresDoKlienta(99, adres)).Message);
    }

    [Fact]
    public void PustyKluczIKilkaTrafienRzucajaSwojKomunikat()
    {
        Assert.Equal("Puste pole Kh Symbol", Assert.Throws<SystemException>(() => SGTHelper.ZnajdzKontrahentaID("", EGTrozpoznajKhPo.Symbol)).Message);
        Assert.Equal("Puste pole Email", Assert.Throws<SystemException>(() => SGTHelper.ZnajdzKontrahentaID((string)null, EGTrozpoznajKhPo.Email)).Message);
        Assert.Equal("Puste pole Kh Nazwa", Assert.Throws<SystemException>(() => SGTHelper.ZnajdzKontrahenta(new PreKontrahent(), EGTrozpoznajKhPo.Nazwa)).Message);
        // A missing NIP says so, rather than failing on the dash-stripping.
        Assert.Equal("Puste pole Kh NIP", Assert.Throws<SystemException>(() => SGTHelper.ZnajdzKontrahentaID(new PreKontrahent(), EGTrozpoznajKhPo.NIP)).Message);

        // Both example clients' main addresses get the same street, so a search by that street has
        // two hits.
        Sql("UPDATE adr__Ewid SET adr_Ulica = 'Długa' WHERE adr_TypAdresu = 1");
        Assert.Equal("Istnieje kilka kontrahentów (2) z taką samą ulicą", Assert.Throws<SystemException>(() => SGTHelper.ZnajdzKontrahentaID("Długa", EGTrozpoznajKhPo.Ulica)).Message);
        // The PreKontrahent overload reports the same count.
        Assert.Equal("Istnieje kilka kontrahentów (2) z taką samą ulicą", Assert.Throws<SystemException>(() => SGTHelper.ZnajdzKontrahenta(new PreKontrahent { Ulica = "Długa" }, EGTrozpoznajKhPo.Ulica)).Message);
    }

    [Fact]
    public void OdbiorcaFakturyJestSzukanyPoUwadzeDacieIKwocie()
    {
        Sql("INSERT INTO dok__Dokument (dok_Id, dok_Typ, dok_OdbiorcaId, dok_WartBrutto, dok_Uwagi, dok_DataWyst) VALUES (1, 2, 2, 100.5, 'zamówienie 77', '2024-05-15')");

        // The dates go into the SQL as yyyy-MM-dd, so the Polish short date does not hide the invoice.
        Assert.Equal(2, SGTHelper.IdKontrahentaNaFsZUwaga("77", new DateTime(2024, 5, 16), 100.5m));
        // The invoice of 15 May is found from 16 May; a wrong amount gives a message that
        // documents were found, and from 20 May none is found.
        Assert.StartsWith("Znaleziono dokumenty(1), ale", Assert.Throws<SystemException>(() => SGTHelper.IdKontrahentaNaFsZUwaga("77", new DateTime(2024, 5, 16), 99m)).Message);
        Assert.StartsWith("Nie znaleziono faktury", Assert.Throws<SystemException>(() => SGTHelper.IdKontrahentaNaFsZUwaga("77", new DateTime(2024, 5, 20), 100.5m)).Message);
    }
}
