using System;
using Xunit;

public class SmokeTests : BazaTestowa
{
    [Fact]
    public void Typy()
    {
        Wykonaj("INSERT INTO sl_StawkaVAT VALUES (5, 23, 1); INSERT INTO rb__RachBankowy VALUES (1, 0, 'Główny', 'PLN', 1)");
        int id = SGTHelper.finManager.DodajRozrachunek(1, 123.45m, "PLN", new DateTime(2024,5,15), new DateTime(2024,5,29), "FS 1", true);
        Assert.Equal(new[] { id }, SGTHelper.PobierzIdRozrachunku(1, 123.45m));
        Assert.Equal(5, SGTHelper.PobierzIdVat(23m));
        var r = SGTHelper.PobierzRachunkiPodmiotu();
        Assert.True(r[0].Podstawowy);
        Assert.Equal("1234563218", SGTHelper.PobierzNipPodmiotu().Replace("-", ""));
    }
}
