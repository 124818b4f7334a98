// Stand-in for the maker's licence API and its licence server: it always refuses, no key ever matches.
using System;

namespace ApiNexoDodatki
{
    public class DaneProgramu
    {
        public string Symbol { get; set; }
        public string Wersja { get; set; }
        public string Nazwa { get; set; }
    }
}

public static class ApiZenrilor
{
    public class Licencja
    {
        public string Klucz { get; set; }
        public DateTime WaznaDo { get; set; }
        public DateTime DataDzis { get; set; }
        public bool Zablokowana { get; set; }
    }

    /// <summary>
    /// No licence is issued here: the answer has no key and is blocked.
    /// </summary>
    public static Licencja PobierzLicencje(string nip, string symbolProgramu)
    {
        return new Licencja { Klucz = "", WaznaDo = DateTime.MinValue, DataDzis = DateTime.Today, Zablokowana = true };
    }
}
