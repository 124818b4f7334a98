/*
 * Checks that no licence is granted, neither for a NIP with a key entered nor for the demo NIP.
 */
using Subiekt_excel_import;
using Xunit;

public class LicencjaTests
{
    [Fact]
    public void NipZKluczemIDemoNieMajaLicencji()
    {
        UstawieniaGlobalne.PodanyKlucz = "ABCD-1234";
        Assert.False(UstawieniaGlobalne.CzyWaznaLicencja("1234563218"));
        UstawieniaGlobalne.PodanyKlucz = "";
        Assert.False(UstawieniaGlobalne.CzyWaznaLicencja("demo"));
    }
}
