/*
 * Models rows of TMVSTIPFILE, each linking a type code (CDTIPO) to a description (DSNOME) and an
 * extension (DSEXT), on top of ModelBase and a MappingTable. InstanciaTipo finds a code by
 * normalized extension and loads it through the code constructor. That constructor runs Load and
 * then classifies the extension into ENN_TipoFile. GetTipoPorMimeType does the same lookup by
 * DSNOME. FilterList and FilterString build file-dialog filters, and ExtensaoPermitida checks a
 * file name's last dot segment against stored extensions. Every query uses the shared
 * Persistencia.Conexao.Connection and doubles single quotes in the values it inserts.
 */
using System;
using System.Collections.Generic;
using Persistencia;
using System.Landix;
using System.Globalization;


namespace Modelo
{
    public class MDN_FileTipo : ModelBase
    {

        #region Atributo (Campos DB)
        //--------------------------------------------------------------------

        private string _codigo;
        public string Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                // The string must equal the attribute name given to AddField; otherwise Find
                // returns null and setting IncField throws NullReferenceException.
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        private string _descricao;
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                _descricao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }

        private string _extensao;
        public string Extensao
        {
            get { return _extensao; }
            set
            {
                _extensao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_extensao").IncField = true;
            }
        }

        /// <summary>
        /// Not mapped to a column; IdentificaTipo derives it from _extensao after a load.
        /// </summary>
        private ENN_TipoFile _tipo = ENN_TipoFile.DESCONHECIDO;
        public ENN_TipoFile Tipo
        {
            get { return _tipo; }
            set { _tipo = value; }
        }


        #endregion
        
        #region CRUD 
        /// <summary>
        /// Construtor
        /// </summary>
        public MDN_FileTipo()
            : base(Persistencia.Conexao.Connection)
        {
            this.MappingTable = new MappingTable("TMVSTIPFILE");
            this.MappingTable.AddField("CDTIPO", "_codigo", true, true);
            this.MappingTable.AddField("DSNOME", "_descricao", false, false);
            this.MappingTable.AddField("DSEXT", "_extensao", false, false);
        }

        /// <summary>
        /// Construtor
        /// </summary>
        public MDN_FileTipo(string codigo)
            : this()
        {
            // Codigo must be set before Load, and IdentificaTipo must come after it, because it
            // reads the _extensao that Load fills.
            this.Codigo = codigo;
            this.Load();
            IdentificaTipo();
        }
        #endregion

        public static MDN_FileTipo InstanciaTipo(string extensao)
        {
            MDN_FileTipo tipo = new MDN_FileTipo();
            tipo._descricao = "Tipo Desconhecido";
            tipo._tipo = ENN_TipoFile.DESCONHECIDO;

            string cod = "";
            if (extensao != "")
            {
                // Normalization removes every dot and lowercases, so ".PNG" becomes "png" and
                // ".tar.gz" becomes "targz".
                string sql = " SELECT CDTIPO, " +
                             "        DSEXT , " +
                             "        DSNOME " +
                             " FROM TMVSTIPFILE " +
                             " WHERE DSEXT = '" + extensao.Replace(".", "").Replace("'", "''").ToLower(CultureInfo.InvariantCulture) + "'";

                Ldx_DbDataReader reader = Persistencia.Conexao.Connection.SelectReader(sql);

                if (!reader.IsEmpty)
                {
                    // Only the first matching row's code is used.
                    cod = reader.FieldByName("CDTIPO").AsString;
                }

                reader.Close();
                reader.Dispose();

            }
            if (cod != "")
            {
                tipo = new MDN_FileTipo(cod);
            }
            else
            {
                // With no matching code the record is loaded with code "-1", so the method always
                // returns an object, never null.
                tipo = new MDN_FileTipo("-1");
            }
            
            return tipo;
        }

        /// <summary>
        /// Returns null when no row's DSNOME equals mimeType exactly; a match is reloaded by code,
        /// which also classifies it.
        /// </summary>
        public static MDN_FileTipo GetTipoPorMimeType(string mimeType)
        {
            MDN_FileTipo fileTipo = null;

            string sql = " SELECT CDTIPO, " +
                         "        DSEXT , " +
                         "        DSNOME " +
                         " FROM TMVSTIPFILE " +
                         " WHERE DSNOME = '" + mimeType.Replace("'", "''") + "'";
            Ldx_DbDataReader reader = Persistencia.Conexao.Connection.SelectReader(sql);

            if (!reader.IsEmpty)
            {
                fileTipo = new MDN_FileTipo(reader.FieldByName("CDTIPO").AsString);
            }

            reader.Close();
            reader.Dispose();

            return fileTipo;
        }

        public static List<string> FilterList()
        {
            List<string> lista = new List<string>();

            string sql = " SELECT DSNOME, " +
                         "        DSEXT " +
                         " FROM TMVSTIPFILE " +
                         " WHERE DSEXT IS NOT NULL " +
                         " ORDER BY DSNOME";

            Ldx_DbDataReader reader = Persistencia.Conexao.Connection.SelectReader(sql);

            if (!reader.IsEmpty)
            {
                // do/while handles the row the reader is on before advancing, so the first row is
                // not skipped.
                do
                {
                    string tipo = reader.FieldByName("DSNOME").AsString;
                    string ext = reader.FieldByName("DSEXT").AsString;

                    // Example: DSNOME "Imagem PNG" and DSEXT "png" give "Imagem PNG
                    // (*.png)|*.png".
                    lista.Add(tipo + " (*." + ext + ")|*." + ext);

                } while (reader.Next());
            }

            reader.Close();
            reader.Dispose();

            return lista;
        }

        public static string FilterString()
        {

            string retorno = "|";
            List<string> lista = FilterList();

            if (lista.Count > 0)
            {
                retorno = "";
                foreach (string ext in lista)
                {
                    // Example: two entries "A (*.a)|*.a" and "B (*.b)|*.b" build "|A (*.a)|*.a|B
                    // (*.b)|*.b", and the Substring below drops the leading bar. With no entries
                    // the initial "|" loses its only character.
                    retorno += "|" + ext;
                }
            }

            //Remover o primeiro " | "
            return retorno.Substring(1);
        }

        private void IdentificaTipo()
        {
            _tipo = ENN_TipoFile.DESCONHECIDO;

            string extBase = String.Empty;

            if (_extensao != null) 
            {
                // Lowercasing makes the match case-insensitive; stored extensions carry no dot, so
                // a value like ".png" would fall to the default case.
                extBase = _extensao.ToLower();
            }

            switch (extBase)
            {
                    /*Extensões de Imagem*/
                case "png":
                case "gif":
                case "jpg":
                case "jpeg":
                    _tipo = ENN_TipoFile.IMAGEM;
                    break;

                case "3gp":                    
                    _tipo = ENN_TipoFile.VIDEO;
                    break;

                case "mp3":
                    _tipo = ENN_TipoFile.AUDIO;
                    break;

                case "html":
                    _tipo = ENN_TipoFile.HTML;
                    break;

                default:                    
                    break;
            }
        }


        #region Validadção de Banco de Dados de Arquivos

        /// <summary>
        /// The loop keeps only the last dot-separated segment: "foto.JPG" gives "jpg", and a name
        /// with no dot is compared as a whole.
        /// </summary>
        public static bool ExtensaoPermitida(string nomeArquivo)
        {
            string sql = "";
            string extensao = "";

            foreach (string item in nomeArquivo.Split('.'))
            {
                extensao = item.ToLower();
            }

            sql = " SELECT * " +
                  " FROM TMVSTIPFILE " +
                  " WHERE LOWER(DSEXT) = '" + extensao.Replace("'", "''") + "' ";

            // True when at least one row has that extension; DSEXT is lowercased in SQL to match
            // the lowercased input.
            if (Persistencia.Conexao.Connection.SelectTable(sql).RecordCount > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
}
