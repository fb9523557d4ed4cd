/*
 * Describes one table column and renders its parts as SQL DDL fragments: type, NOT NULL, default,
 * primary key and auto-increment. _typeconex picks between the SQLite wording and the other
 * wording. The constructor does not set it, so it keeps its enum default until code in this
 * assembly assigns it. The *Exists properties report whether a clause applies, and the matching
 * *Value properties return the clause text, or "" when it does not apply.
 */
using System;

using Persistencia;

namespace System.Landix
{
    public class Ldx_Field
    {
        internal Ldx_DbConnection.TDataBaseType _typeconex;
        private string defaultvalue = null;
        private bool autoincrement = false;
        private string fieldname = "";
        private bool primarykey = false;
        private int size = 0;
        private int precisao = 0;
        private bool notnull = false;
        private Ldx_Enum.DataTypes type = Ldx_Enum.DataTypes.Char;
        public string DefaultValue
        {
            // Returns "" instead of null, so callers cannot tell an empty default from no default
            // through this property; DefaultValueExists tells them apart.
            get { return (defaultvalue == null) ? "" : defaultvalue; }
        }
        public bool DefaultValueExists
        {
            // A null default never counts. For a Char field, any non-null default counts, so ""
            // can still be emitted as an empty default. Other types need non-blank text, so an
            // Integer field with " " returns false.
            get
            {
                if (defaultvalue == null) { return false; }
                if (this.TypeDefValue.Equals("C")) { return true; }
                return (defaultvalue.Trim() != "");
            }
        }
        public bool AutoIncrementExists
        {
            get { return autoincrement; }
        }
        public string AutoIncrementValue
        {
            get
            {
                // SQLite gets the AUTOINCREMENT keyword; every other connection type gets the
                // IDENTITY(1,1) form.
                if( AutoIncrementExists )
                {
                    if( this._typeconex == Ldx_DbConnection.TDataBaseType.SQLITE)
                    {
                        return "AUTOINCREMENT";
                    }
                    return "IDENTITY(1,1)";
                }
                return "";
            }
        }
        public string NameValue
        {
            get { return fieldname; }

        }
        public bool PrimaryKeyExists
        {
            get { return primarykey; }
        }
        public string PrimaryKeyValue
        {
            get
            {
                if (PrimaryKeyExists)
                {
                    return "PRIMARY KEY";
                }
                return "";
            }
        }
        public int SizeValue
        {
            get { return size; }

        }
        public int PrecisaoValue
        {
            get { return precisao; }

        }
        public bool NotNullExists
        {
            get { return notnull; }
        }
        public string NotNullValue
        {
            get
            {
                if (NotNullExists)
                {
                    return "NOT NULL";
                }
                return "";
            }
        }
        public string TypeValue
        {
            // Maps the field type to a SQL type. For a Char field of size 20, this gives
            // "VARCHAR(20)" on SQLite and "NVARCHAR(20)" elsewhere. A Decimal field of size 15
            // with precision 2 gives "NUMERIC(15,2)" outside SQLite and plain "FLOAT" on SQLite,
            // where size and precision are ignored.
            get
            {
                if(type == Ldx_Enum.DataTypes.Integer)
                {
                    return "INTEGER";
                }
                else if (type == Ldx_Enum.DataTypes.Char)
                {
                    if (this._typeconex == Ldx_DbConnection.TDataBaseType.SQLITE)
                    {
                        return "VARCHAR(" + this.SizeValue.ToString() + ")";
                    }
                    else
                    {
                        return "NVARCHAR(" + this.SizeValue.ToString() + ")";
                    }
                }
                else if (type == Ldx_Enum.DataTypes.Decimal)
                {
                    if (this._typeconex == Ldx_DbConnection.TDataBaseType.SQLITE)
                    {
                        return "FLOAT";
                    }
                    else
                    {
                        return "NUMERIC(" + this.SizeValue.ToString() + "," + this.PrecisaoValue.ToString() + ")";
                    }
                }
                else if (type == Ldx_Enum.DataTypes.Boolean)
                {
                    // Booleans are stored as integers, and any type not matched above also falls
                    // back to INTEGER.
                    return "INTEGER";
                }
                return "INTEGER";
            }
        }
        public string TypeDefValue
        {
            // One-letter code for the field type, with "T" for any type not listed.
            // DefaultValueExists uses "C" to accept empty defaults for Char fields.
            get
            {
                if (type == Ldx_Enum.DataTypes.Integer)
                {
                    return "I";
                }
                else if (type == Ldx_Enum.DataTypes.Char)
                {
                    return "C";
                }
                else if (type == Ldx_Enum.DataTypes.Decimal)
                {
                    return "F";
                }
                else if (type == Ldx_Enum.DataTypes.Boolean)
                {
                    return "B";
                }
                return "T";
            }
        }
        /// <summary>
        /// Stores every argument as given, without validation. Size and precision are used only in
        /// the Char and Decimal type text.
        /// </summary>
        public Ldx_Field(string _FieldName, Ldx_Enum.DataTypes _type, int _size, int _precisao, 
            bool _NotNull, string _Default, bool _PrimaryKey, bool _AutoIncrement )
        {
            this.fieldname = _FieldName;
            this.type = _type;
            this.size = _size;
            this.precisao = _precisao;
            this.notnull = _NotNull;
            this.defaultvalue = _Default;
            this.primarykey = _PrimaryKey;
            this.autoincrement = _AutoIncrement;
        }
    }
}
