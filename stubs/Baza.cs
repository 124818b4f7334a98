// Stand-in: the SQLite file that stands for the Subiekt company database, shared by the ADODB and
// InsERT stand-ins. A database with no tables gets schema.sql.
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal static class Baza
{
    internal static SqliteConnection Otworz(string polaczenie)
    {
        SqliteConnection conn = new SqliteConnection(polaczenie);
        conn.Open();
        if (Convert.ToInt32(Polecenie(conn, "SELECT count(*) FROM sqlite_master WHERE type = 'table'").ExecuteScalar()) == 0)
        {
            using (StreamReader schemat = new StreamReader(typeof(Baza).Assembly.GetManifestResourceStream("schema.sql")))
            {
                Polecenie(conn, schemat.ReadToEnd()).ExecuteNonQuery();
            }
        }
        return conn;
    }

    /// <summary>
    /// The values are bound in order to the ? marks of the SQL.
    /// </summary>
    internal static SqliteCommand Polecenie(SqliteConnection conn, string sql, params object[] wartosci)
    {
        SqliteCommand cmd = new SqliteCommand(sql, conn);
        foreach (object wartosc in wartosci)
        {
            cmd.Parameters.Add(new SqliteParameter { Value = wartosc ?? DBNull.Value });
        }
        return cmd;
    }

    internal static List<Dictionary<string, object>> Wiersze(SqliteConnection conn, string sql, params object[] wartosci)
    {
        List<Dictionary<string, object>> wiersze = new List<Dictionary<string, object>>();
        using (SqliteDataReader reader = Polecenie(conn, sql, wartosci).ExecuteReader())
        {
            while (reader.Read())
            {
                wiersze.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, reader.GetValue, StringComparer.OrdinalIgnoreCase));
            }
        }
        return wiersze;
    }

    /// <summary>
    /// Writes the whole row, replacing the one with the same key.
    /// </summary>
    internal static void Zapisz(SqliteConnection conn, string tabela, Dictionary<string, object> wiersz)
    {
        string sql = "INSERT OR REPLACE INTO " + tabela + " (" + string.Join(", ", wiersz.Keys) + ") VALUES (" + string.Join(", ", wiersz.Keys.Select(k => "?")) + ")";
        Polecenie(conn, sql, wiersz.Values.ToArray()).ExecuteNonQuery();
    }

    /// <summary>
    /// The first column of the first row as an id, or null when no row matches.
    /// </summary>
    internal static int? Id(SqliteConnection conn, string sql, params object[] wartosci)
    {
        object id = Polecenie(conn, sql, wartosci).ExecuteScalar();
        return (id == null || id is DBNull) ? (int?)null : Convert.ToInt32(id);
    }

    internal static int NoweId(SqliteConnection conn, string tabela, string kolumna)
    {
        return Convert.ToInt32(Polecenie(conn, "SELECT COALESCE(MAX(" + kolumna + "), 0) + 1 FROM " + tabela).ExecuteScalar());
    }
}
