// Stand-in for ADODB, the data access library that reaches the Subiekt database: the members that
// SGTHelper and the Wizard call, over the SQLite stand-in database (Baza). A NULL reads as DBNull.
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ADODB
{
    public enum CursorLocationEnum { adUseClient }
    public enum CursorTypeEnum { adOpenForwardOnly }
    public enum LockTypeEnum { adLockReadOnly }
    public enum CommandTypeEnum { adCmdText }
    public enum DataTypeEnum { adInteger, adVarChar }
    public enum ParameterDirectionEnum { adParamInput }
    public enum ExecuteOptionEnum { adExecuteNoRecords }

    public class Connection
    {
        internal SqliteConnection polaczenie;

        /// <summary>
        /// connectionString names the SQLite file: "Data Source=path".
        /// </summary>
        public void Open(string connectionString)
        {
            polaczenie = Baza.Otworz(connectionString);
        }

        public void Close()
        {
            polaczenie.Close();
        }
    }

    /// <summary>
    /// A client cursor: Open reads every row of the query at once.
    /// </summary>
    public class Recordset
    {
        List<Dictionary<string, Field>> wiersze;
        int pozycja;

        public CursorLocationEnum CursorLocation { get; set; }
        public int State { get; private set; }
        public bool EOF => pozycja >= wiersze.Count;
        public Dictionary<string, Field> Fields => wiersze[pozycja];

        public void Open(string source, Connection activeConnection, CursorTypeEnum cursorType, LockTypeEnum lockType, int options)
        {
            wiersze = Baza.Wiersze(activeConnection.polaczenie, source).Select(w => w.ToDictionary(p => p.Key, p => new Field { Value = p.Value }, StringComparer.OrdinalIgnoreCase)).ToList();
            pozycja = 0;
            State = 1;
        }

        public void MoveNext()
        {
            pozycja++;
        }

        public void Close()
        {
            State = 0;
        }
    }

    public class Field
    {
        public dynamic Value { get; internal set; }
    }

    public class Parameter
    {
        internal object Value;
    }

    public class Parameters : List<Parameter>
    {
        public void Append(Parameter parameter)
        {
            Add(parameter);
        }
    }

    /// <summary>
    /// The parameters fill the ? marks of CommandText in the order they were appended.
    /// </summary>
    public class Command
    {
        public Connection ActiveConnection { get; set; }
        public string CommandText { get; set; }
        public CommandTypeEnum CommandType { get; set; }
        public Parameters Parameters { get; } = new Parameters();

        public Parameter CreateParameter(string name, DataTypeEnum type, ParameterDirectionEnum direction, int size, object value)
        {
            return new Parameter { Value = value };
        }

        public void Execute(out object recordsAffected, ref object parameters, int options)
        {
            recordsAffected = Baza.Polecenie(ActiveConnection.polaczenie, CommandText, Parameters.Select(p => p.Value).ToArray()).ExecuteNonQuery();
        }
    }
}
