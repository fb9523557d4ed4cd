/*
 * Reads the information board table TMVSMUR. BuscaInformacoes returns title/info pairs ordered by
 * title, and ExisteMensagemMural checks whether any entry is currently due for display on the home
 * page.
 */
using System;
using System.Linq;
using Persistencia;
using System.Landix;

namespace Modelo
{
    /// <summary>
    /// 
    /// Classe com os métodos para trabalhar com as informações do tipo Mural de informações (TMVSMUR)
    /// 
    /// </summary>
    public static class MDN_MuralDeInformacoes
    {
        public static string[][] BuscaInformacoes()
        {
            string strSlectMural = " SELECT " +
                                    "  DSTITU, " +
                                    "  DSINFO " +
                                    "  FROM TMVSMUR " +
                                    "    ORDER BY DSTITU ";

            Ldx_DbDataTable dt_mural_informacoes = Conexao.Connection.SelectTable(strSlectMural);

            string[][] mural;

            // With rows, the array is sized by RecordCount and filled row by row starting from
            // First, each entry being {DSTITU, DSINFO}.
            if (!dt_mural_informacoes.IsEmpty)
            {
                int i = 0;
                mural = new string[dt_mural_informacoes.RecordCount][];

                if (dt_mural_informacoes.First())
                {
                    do
                    {

                        mural[i] = new string[] { "", "" };
                        mural[i][0] = dt_mural_informacoes.FieldByName("DSTITU").AsString;
                        mural[i][1] = dt_mural_informacoes.FieldByName("DSINFO").AsString;
                        i++;


                    } while (dt_mural_informacoes.Next());
                }
            }
            else
            {
                // With no rows, a single pair with an empty title and a fixed notice text is
                // returned, so the caller gets one entry instead of an empty array.
                mural = new string[1][];

                mural[0] = new string[] { "", "" };
                mural[0][0] = "";
                mural[0][1] = "Não há informações cadastradas!";
            }
            return mural;
        }

        /// <summary>
        /// Método para validar se existe mensagem de mural para ser mostrada na home
        /// </summary>
        public static bool ExisteMensagemMural()
        {
            // Counts entries with IDENV = 0, or with IDENV = 1 and an end date DTFIM on or after
            // today, compared as the Unix timestamp that MDN_GlobalVars gives for DateTime.Today.
            string strSQL = " SELECT COUNT(1) AS QTD " +
                           " FROM TMVSMUR " +
                           " WHERE IDENV = 0 OR " +
                           " (IDENV = 1 AND DTFIM >= " + MDN_GlobalVars.ConvertDateTimeToUnixTimestamp(DateTime.Today) + " )";

            Ldx_DbDataReader dr = Conexao.Connection.SelectReader(strSQL);
            // Returns true only when the reader has a row and its QTD count is above zero.
            if (!dr.IsEmpty)
            {
                if (dr.FieldByName("QTD").AsInteger > 0)
                {
                    return true;
                }
            }

            return false;
        }




    }
}
