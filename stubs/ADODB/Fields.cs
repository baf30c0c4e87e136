// Stand-in for ADODB.Fields / ADODB.Field (the ADODB interop library is not served on NuGet): the columns
// of a Recordset, by name or position, read from its current row.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace ADODB
{
    public class Fields : IEnumerable<Field>
    {
        private readonly Recordset owner;

        internal Fields(Recordset owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { owner.CheckOpen(); return owner.Table.Columns.Count; }
        }

        public Field this[string name]
        {
            get
            {
                owner.CheckOpen();
                DataColumn col = owner.Table.Columns[name];
                if (col == null) throw new IndexOutOfRangeException("Item cannot be found in the collection corresponding to the requested name or ordinal: " + name);
                return new Field(owner, col);
            }
        }

        public Field this[int index]
        {
            get
            {
                owner.CheckOpen();
                if (index < 0 || index >= owner.Table.Columns.Count)
                    throw new IndexOutOfRangeException("Item cannot be found in the collection corresponding to the requested name or ordinal: " + index);
                return new Field(owner, owner.Table.Columns[index]);
            }
        }

        public IEnumerator<Field> GetEnumerator()
        {
            owner.CheckOpen();
            foreach (DataColumn col in owner.Table.Columns)
                yield return new Field(owner, col);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Field
    {
        private readonly Recordset owner;
        private readonly DataColumn column;

        internal Field(Recordset owner, DataColumn column)
        {
            this.owner = owner;
            this.column = column;
        }

        public string Name => column.ColumnName;

        /// <summary>
        /// The column's value in the current row; a database NULL reads as DBNull.Value, as in ADO.
        /// </summary>
        public object Value
        {
            get { return owner.CurrentRow[column]; }
            set { owner.CurrentRow[column] = value ?? DBNull.Value; }
        }
    }
}
