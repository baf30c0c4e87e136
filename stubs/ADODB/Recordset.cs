// Stand-in for ADODB.Recordset (the ADODB interop library is not served on NuGet): the rows of a query
// held in a System.Data DataTable, with a current-row cursor (BOF/EOF, Move*) and Fields over the
// current row.
using System;
using System.Data;
using System.Data.Common;

namespace ADODB
{
    public class Recordset : IDisposable
    {
        private DataTable table;
        private int position;

        public Recordset()
        {
            Fields = new Fields(this);
        }

        /// <summary>
        /// A recordset over rows already read.
        /// </summary>
        public Recordset(DataTable rows) : this()
        {
            Load(rows);
        }

        public Fields Fields { get; }

        internal DataTable Table => table;
        internal int Position => position;

        /// <summary>
        /// adStateClosed (0) or adStateOpen (1).
        /// </summary>
        public int State => table != null ? (int)ObjectStateEnum.adStateOpen : (int)ObjectStateEnum.adStateClosed;

        /// <summary>
        /// Runs Source (an SQL text) on ActiveConnection (an open Connection or a connection string)
        /// and holds its rows.
        /// </summary>
        public void Open(object Source, object ActiveConnection, int CursorType = -1, int LockType = -1, int Options = -1)
        {
            Connection conn = ActiveConnection as Connection;
            bool own = false;
            if (conn == null)
            {
                conn = new Connection();
                conn.Open(Convert.ToString(ActiveConnection));
                own = true;
            }
            try
            {
                conn.EnsureOpen();
                using (DbCommand cmd = conn.InnerConnection.CreateCommand())
                {
                    cmd.CommandText = Convert.ToString(Source);
                    var rows = new DataTable();
                    using (DbDataReader reader = cmd.ExecuteReader())
                        rows.Load(reader);
                    Load(rows);
                }
            }
            finally
            {
                if (own) conn.Close();
            }
        }

        internal void Load(DataTable rows)
        {
            table = rows;
            position = 0;
        }

        public int RecordCount
        {
            get { CheckOpen(); return table.Rows.Count; }
        }

        public bool EOF
        {
            get { CheckOpen(); return table.Rows.Count == 0 || position >= table.Rows.Count; }
        }

        public bool BOF
        {
            get { CheckOpen(); return table.Rows.Count == 0 || position < 0; }
        }

        public void MoveFirst() { CheckOpen(); position = 0; }

        public void MoveLast() { CheckOpen(); position = table.Rows.Count - 1; }

        public void MoveNext()
        {
            CheckOpen();
            if (EOF) throw new InvalidOperationException("Either BOF or EOF is True, or the current record has been deleted.");
            position++;
        }

        public void MovePrevious()
        {
            CheckOpen();
            if (BOF) throw new InvalidOperationException("Either BOF or EOF is True, or the current record has been deleted.");
            position--;
        }

        public void Close()
        {
            CheckOpen();
            table = null;
        }

        internal void CheckOpen()
        {
            if (table == null) throw new InvalidOperationException("Operation is not allowed when the object is closed.");
        }

        internal DataRow CurrentRow
        {
            get
            {
                if (EOF || BOF) throw new InvalidOperationException("Either BOF or EOF is True, or the current record has been deleted.");
                return table.Rows[position];
            }
        }

        public void Dispose()
        {
            table = null;
        }
    }
}
