/*
 * Holds one column-to-field pairing of a MappingTable plus the flags that ModelBase reads when it
 * builds statements: Key for WHERE filters, NotNull for INSERT inclusion and the UPDATE null
 * check, and IncField for UPDATE SET, INSERT and key-less loads.
 */
using System;

namespace Persistencia
{
    public class TableField
    {
        public String Field
        {
            get { return _field; }
        }

        public String Atributo
        {
            get { return _atributo; }
        }

        public Boolean Key
        {
            get { return _key; }
        }

        public Boolean NotNull
        {
            get { return _notnull; }
            set { _notnull = value; }
        }

        public Boolean IncField
        {
            get { return _incfield; }
            set { _incfield = value; }
        }
        private String _field = "";
        private String _atributo = "";
        private Boolean _notnull = true;
        private Boolean _key;
        /// <summary>
        /// Starts false, so only the setter turns it on; Field, Atributo and Key are fixed at
        /// construction.
        /// </summary>
        private Boolean _incfield;

        public TableField(String field, String atribute, Boolean key, Boolean notnull)
        {
            _field = field;
            _atributo = atribute;
            _key = key;
            _notnull = notnull;
        }
    }
}
