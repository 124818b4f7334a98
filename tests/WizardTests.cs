/*
 * Exercises the import wizard against the test database from BazaTestowa: connecting with a
 * licence NIP check, reading the example spreadsheet, and importing rows with and without the demo
 * limit. Both import tests rely on the same six-row workbook, so its contents are a shared
 * assumption.
 */
using GlobalSettings;
using Subiekt_excel_import;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class WizardTests : BazaTestowa
{
    [Fact]
    public void StartSprawdzaNipLicencjiZNipemFirmy()
    {
        // A dashed and an undashed NIP with the same digits both connect, so dashes do not affect
        // the comparison.
        Assert.Null(Wizard.Polacz(plik, "123-456-32-18"));
        Assert.Null(Wizard.Polacz(plik, "1234563218"));
        Assert.Equal("NIP licencji (5260250274) nie jest NIP-em firmy w Subiekcie.", Wizard.Polacz(plik, "5260250274"));
        // A path that cannot be opened returns an error message instead of throwing.
        Assert.StartsWith("Nie udało się połączyć z Subiektem", Wizard.Polacz("/nie/ma/takiego/folderu/baza.db", "demo"));
    }

    [Fact]
    public void WczytanieArkuszaOznaczaZleWiersze()
    {
        List<Rozrachunek> lista = Wizard.Wczytaj("example/rozrachunki.xlsx");

        Assert.Equal(6, lista.Count);
        Assert.All(lista, r => Assert.Equal("Wczytano", r.Status));
        Assert.Equal(new DateTime(2024, 5, 15), lista[0].DataPowstania);
        Assert.Equal(new DateTime(2024, 5, 29), lista[0].TerminPlatnosci);
        Assert.Equal(123.45m, lista[0].Kwota);
        Assert.Equal(new DateTime(2024, 5, 20), lista[1].DataPowstania);
        Assert.Equal("PLN", lista[1].Waluta);
        Assert.Equal("Błędny format daty: 32.05.2024", lista[2].Bledy);
        Assert.Equal("Brak kwoty", lista[3].Bledy);
        Assert.Equal(ERodzajRozrachunku.Zobowiazanie, lista[5].Typ);
        Assert.Equal("EUR", lista[5].Waluta);
        // Only indexes 2 and 3 carry parse errors; the other rows have an empty error string.
        Assert.All(new[] { 0, 1, 4, 5 }, i => Assert.Equal("", lista[i].Bledy));
    }

    [Fact]
    public void ImportDodajeWierszeBezBledowDoIchKontrahentow()
    {
        // Two contractors share one symbol, which makes the appended seventh row ambiguous.
        Sql("INSERT INTO kh__Kontrahent (kh_Id, kh_Symbol) VALUES (3, 'DUBEL'), (4, 'DUBEL')");
        List<Rozrachunek> lista = Wizard.Wczytaj("example/rozrachunki.xlsx");
        lista.Add(new Rozrachunek { SymbolKontrahenta = "DUBEL", Kwota = 1 });

        Wizard.Importuj(lista, false);

        // Indexes 2 and 3 fail on parse errors, index 4 on an unknown symbol, and index 6 on the
        // duplicated symbol.
        Assert.Equal(new[] { "Dodano", "Dodano", "Nie dodano", "Nie dodano", "Nie dodano", "Dodano", "Nie dodano" }, lista.Select(r => r.Status));
        Assert.Equal("Nie znaleziono kontrahenta o symbolu NIEZNANY", lista[4].Bledy);
        Assert.StartsWith("Istnieje kilka kontrahentów (2)", lista[6].Bledy);
        Assert.Single(SGTHelper.PobierzIdRozrachunku(1, 123.45m));
        Assert.Single(SGTHelper.PobierzIdRozrachunku(2, 250m));
        Assert.Equal(40, Sql("SELECT nzf_Typ FROM nz__Finanse WHERE nzf_Wartosc = 500 AND nzf_Waluta = 'EUR' AND nzf_IdObiektu = 2"));
        Assert.Equal(3L, Sql("SELECT count(*) FROM nz__Finanse"));

        // Importing the same list again leaves the count at 3, so rows already added are not added
        // twice.
        Wizard.Importuj(lista, false);
        Assert.Equal(3L, Sql("SELECT count(*) FROM nz__Finanse"));
    }

    [Fact]
    public void DemoDodajeNajwyzejPiecRozrachunkow()
    {
        // Seven rows with amounts 1 to 7, two more than the demo limit.
        List<Rozrachunek> lista = Enumerable.Range(1, 7).Select(i => new Rozrachunek { SymbolKontrahenta = "KLIENT1", Kwota = i }).ToList();

        Wizard.Importuj(lista, true);

        Assert.All(lista.Take(5), r => Assert.Equal("Dodano", r.Status));
        Assert.All(lista.Skip(5), r => Assert.Equal("Pominięto: wersja demo dodaje najwyżej 5 rozrachunków", r.Status));
        Assert.Equal(5, SGTHelper.PobierzNierozliczoneRozrachunki(1).Count);
    }
}
