/*
 * Holds program-wide settings and checks the license. Pobierz_DaneDodatku fills the shared
 * DaneDodatku with this add-on's symbol, version and name, and CzyWaznaLicencja uses that symbol
 * and a NIP to fetch a license and compare it with PodanyKlucz.
 */
namespace Subiekt_excel_import
{
    public static class UstawieniaGlobalne
    {

        /// <summary>
        /// Wersja programu
        /// </summary>
        public static readonly string Wersja = "1.0.2";
        /// <summary>
        /// Dane o programie
        /// </summary>
        public static string[] InfoOWersji;
        /// <summary>
        /// There is one shared instance, and each Pobierz_DaneDodatku call overwrites its fields
        /// and returns this same object.
        /// </summary>
        private static ApiNexoDodatki.DaneProgramu DaneDodatku = new ApiNexoDodatki.DaneProgramu();
        /// <summary>
        /// This starts empty, and an empty value never equals the required non-empty key, so checks
        /// fail until a matching key is assigned.
        /// </summary>
        public static string PodanyKlucz = "";
        

        public static readonly string LinkPobierz = "https://www.vendor.example/realizacje/programy/subiekt_import_rozrachunkow.html#pobieranie";
        public static readonly string LinkKup = "https://www.vendor.example/realizacje/programy/subiekt_import_rozrachunkow.html#kup";

        public static ApiNexoDodatki.DaneProgramu Pobierz_DaneDodatku()
        {
            DaneDodatku.Symbol = "impRozrach_GT";
            DaneDodatku.Wersja = Wersja;
            DaneDodatku.Nazwa = "Subiekt GT - Importer Rozrachunków";
            return DaneDodatku;
        }

        public static bool CzyWaznaLicencja(string nip)
        {

            bool czyWazna = false;

            try
            {
                // The NIP "demo" skips the lookup, so the result stays false.
                if (nip != "demo")
                {
                    var dod = Pobierz_DaneDodatku();
                    if (dod != null)
                    {
                        var licencja = ApiZenrilor.PobierzLicencje(nip, dod.Symbol);
                        // WaznaDo equal to DataDzis still passes, because both dates come from the
                        // fetched license.
                        if (licencja.Klucz != null && licencja.Klucz != "" && licencja.Klucz == PodanyKlucz && ((licencja.WaznaDo >= licencja.DataDzis)))
                        {
                            // sprawdzamy czy licencja nie została zablokowana
                            if (!licencja.Zablokowana)
                            {
                                czyWazna = true;
                            }
                            else
                            {
                                czyWazna = false;
                            }
                        }

                    }
                }
            }
            catch
            {
            }
            // Any exception from the lookup is swallowed, so it also yields false.
            return czyWazna;
        }
    }
}
