using Mono.Data.Sqlite;
using Subiekt_excel_import;
using System;
using System.Globalization;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a new stand-in database, joined to SGTHelper as the Wizard joins it, with the
/// example's rows (the company, KLIENT1 and KLIENT2). Numbers and dates are read as the users do, in
/// the Polish culture.
/// </summary>
public abstract class BazaTestowa
{
    protected readonly string plik = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

    protected BazaTestowa()
    {
        CultureInfo.CurrentCulture = new CultureInfo("pl-PL");
        Assert.Null(Wizard.Polacz(plik, "demo"));
        Sql(File.ReadAllText("example/dane.sql"));
    }

    /// <summary>
    /// Runs the SQL on the test's database and gives the first value it selects.
    /// </summary>
    protected object Sql(string sql)
    {
        using (SqliteConnection conn = new SqliteConnection("Data Source=" + plik))
        {
            conn.Open();
            return new SqliteCommand(sql, conn).ExecuteScalar();
        }
    }
}
