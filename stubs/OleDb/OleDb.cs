// Stand-in for the Windows-only Jet and ACE OLE DB providers (Microsoft.Jet.OLEDB.4.0,
// Microsoft.ACE.OLEDB.12.0) behind System.Data.OleDb, which mono does not implement. It is
// compiled into MISSyncCore only when not building on Windows, where the real providers serve.
// It reads what those providers read for this program: the Text driver (Data Source is the folder,
// the table is the file name, first line holds the column names, comma-delimited with quoted
// fields) and Excel 8.0 / Excel 12.0 Xml workbooks (tables are the worksheets as "Sheet1$", the
// first row holds the column names), handing the workbook itself to ExcelDataReader.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;
using ExcelDataReader;

namespace System.Data.OleDb
{
    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    public class OleDbConnection : IDisposable
    {
        private ConnectionState state = ConnectionState.Closed;

        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public ConnectionState State
        {
            get { return state; }
        }

        internal string DataSource
        {
            get { return Property("Data Source"); }
        }

        internal bool IsText
        {
            get { return Property("Extended Properties").StartsWith("Text", StringComparison.OrdinalIgnoreCase); }
        }

        private string Property(string name)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = ConnectionString;
            object value;
            return builder.TryGetValue(name, out value) ? value.ToString() : "";
        }

        public void Open()
        {
            // Opening a connection that is already open just leaves it open in this stub, unlike
            // System.Data.OleDb, which throws InvalidOperationException.
            if (IsText ? !Directory.Exists(DataSource) : !File.Exists(DataSource))
                throw new OleDbException("'" + DataSource + "' is not a valid path.");
            state = ConnectionState.Open;
        }

        public void Close()
        {
            state = ConnectionState.Closed;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// The worksheets of the workbook, one row each with TABLE_NAME.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            DataTable tables = new DataTable("Tables");
            tables.Columns.Add("TABLE_NAME", typeof(string));
            // The schema and restrictions arguments are ignored in this stub and only TABLE_NAME
            // is filled, unlike the OLE DB providers, which answer the schema asked for with more
            // columns such as TABLE_TYPE.
            foreach (DataTable sheet in ReadWorkbook())
                tables.Rows.Add(sheet.TableName);
            return tables;
        }

        internal List<DataTable> ReadWorkbook()
        {
            List<DataTable> sheets = new List<DataTable>();
            using (FileStream stream = File.Open(DataSource, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    DataTable sheet = new DataTable(reader.Name + "$");
                    bool header = true;
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        for (int i = 0; i < values.Length; i++)
                            values[i] = reader.GetValue(i);
                        if (header)
                            AddColumns(sheet, values, typeof(object));
                        else
                            AddRow(sheet, values);
                        header = false;
                    }
                    sheets.Add(sheet);
                } while (reader.NextResult());
            }
            return sheets;
        }

        internal DataTable ReadText(string table)
        {
            string folder = DataSource;
            string path = folder.EndsWith("\\") || folder.EndsWith("/") ? folder + table : folder + "\\" + table;
            if (!File.Exists(path))
                throw new OleDbException("The Microsoft Jet database engine could not find the object '" + table + "'.");
            DataTable result = new DataTable(table);
            bool header = true;
            foreach (string line in File.ReadAllLines(path, Encoding.Default))
            {
                if (line == "" && !header)
                    continue;
                List<string> fields = SplitDelimited(line);
                if (header)
                    AddColumns(result, fields.ToArray(), typeof(string));
                else
                    AddRow(result, fields.ToArray());
                header = false;
            }
            return result;
        }

        /// <summary>
        /// Splits one comma-delimited line; a field in double quotes may hold commas, and "" in it
        /// stands for one quote.
        /// </summary>
        internal static List<string> SplitDelimited(string line)
        {
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                        quoted = false;
                    else
                        field.Append(c);
                }
                else if (c == '"')
                    quoted = true;
                else if (c == ',')
                {
                    fields.Add(field.ToString());
                    field.Length = 0;
                }
                else
                    field.Append(c);
            }
            fields.Add(field.ToString());
            return fields;
        }

        /// <summary>
        /// Column names from the header row; an empty one becomes F1, F2..., a repeated one gets a
        /// number, as Jet names them.
        /// </summary>
        private static void AddColumns(DataTable table, object[] names, Type type)
        {
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i] == null ? "" : names[i].ToString().Trim();
                if (name == "" || table.Columns.Contains(name))
                    name = name + (name == "" ? "F" : "") + (i + 1);
                table.Columns.Add(name, type);
            }
        }

        private static void AddRow(DataTable table, object[] values)
        {
            DataRow row = table.NewRow();
            bool any = false;
            for (int i = 0; i < values.Length && i < table.Columns.Count; i++)
            {
                object value = values[i];
                if (value is string && (string)value == "")
                    value = null;
                row[i] = value ?? DBNull.Value;
                any |= value != null;
            }
            if (any)
                table.Rows.Add(row);
        }
    }

    public class OleDbDataAdapter
    {
        private readonly string selectCommand;
        private readonly OleDbConnection connection;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            selectCommand = selectCommandText;
            connection = selectConnection;
        }

        /// <summary>
        /// Runs "SELECT * FROM [table]" into a table of the data set named srcTable.
        /// </summary>
        public int Fill(DataSet dataSet, string srcTable)
        {
            int open = selectCommand.IndexOf('[');
            int close = selectCommand.LastIndexOf(']');
            // Only SELECT * FROM [table] is understood in this stub, and a new table is always
            // added, so a data set that already holds srcTable throws; the real adapter runs any
            // provider SQL and fills an existing table.
            if (!selectCommand.TrimStart().StartsWith("SELECT * FROM", StringComparison.OrdinalIgnoreCase) || open < 0 || close < open)
                throw new OleDbException("Syntax error in query: " + selectCommand);
            string table = selectCommand.Substring(open + 1, close - open - 1).Replace("]]", "]");

            DataTable result = null;
            if (connection.IsText)
                result = connection.ReadText(table);
            else
            {
                foreach (DataTable sheet in connection.ReadWorkbook())
                {
                    if (string.Equals(sheet.TableName, table, StringComparison.OrdinalIgnoreCase))
                        result = sheet;
                }
                if (result == null)
                    throw new OleDbException("The Microsoft Jet database engine could not find the object '" + table + "'.");
            }
            result.TableName = srcTable;
            dataSet.Tables.Add(result);
            return result.Rows.Count;
        }
    }

    /// <summary>
    /// Derives straight from Exception in this stub, unlike the real OleDbException, which is a
    /// DbException, so a catch of DbException misses it.
    /// </summary>
    public class OleDbException : Exception
    {
        public OleDbException(string message) : base(message)
        {
        }
    }
}
