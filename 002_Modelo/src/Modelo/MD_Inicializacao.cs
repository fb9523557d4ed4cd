/*
 * Creates the local database tables at startup and lists the tables to export on upload. The two
 * creation methods call each table creator in a fixed sequence and return false at the first one
 * that fails. At that point nomeTabela holds the name that step reported, so the caller can show
 * which table failed; true means every step succeeded. MontaDicionarioDescarga instead registers
 * table names with an Ldx_PckEd dictionary on the shared connection and returns the outcome of
 * processing it.
 */
using Persistencia;
using System;
using System.Landix;

namespace Modelo
{
    public static class MD_Inicializacao
    {
        // Método para criação das tabelas iniciais do banco na inicialização do sistema
        public static bool CriaTabelasIniciais(out String nomeTabela)
        {
            // Each creator assigns nomeTabela through its out parameter, which meets the out rule
            // on every return path; after success it holds the name from the last call,
            // MD_SaldoSpot's.
            if (!MD_Equipe.CriaTabela(out nomeTabela))
            {
                return false;
            }

            // MDN_Conexao.CriaTabelasConexao, MD_SaldoDebitoCredito and MD_SaldoSpot appear both
            // here and in CriaTabelasFixas, so running both methods calls them twice.
            if (!MDN_Conexao.CriaTabelasConexao(out nomeTabela))
            {
                return false;
            }

            if (!MD_SaldoDebitoCredito.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MD_SaldoSpot.CriaTabela(out nomeTabela))
            {
                return false;
            }

            return true;
        }

        public static bool CriaTabelasFixas(out String nomeTabela)
        { 
            if (!MDN_Conexao.CriaTabelasConexao(out nomeTabela))
            {
                return false;
            }

            if (!MDN_Generator.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MDN_Mensagem.CriaTabela(out nomeTabela))
            {
                return false;
            }
            
            if (!MDN_MensagemFile.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MDN_MensagemModulo.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MDN_MensagemCliente.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MDN_MensagemUsuario.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MDN_Retorno.CriaTabelaStsRetorno(out nomeTabela))
            {
                return false;
            }

            if (!MDN_Retorno.CreateTableStsRetornoFix(out nomeTabela))
            {
                return false;
            }

            if (!MDN_Retorno.CriaTabelaCabRetorno(out nomeTabela))
            {
                return false;
            }

            if (!MDN_Retorno.CriaTabelaIteRetorno(out nomeTabela))
            {
                return false;
            }
            if (!MDN_ConfiguraColunaGrid.CriaTabela(out nomeTabela))
            {
                return false;
            }
            
            if (!MD_MotivoNaoVenda.CriaTabela(out nomeTabela))
            {
                return false;
            }
            
            // MD_Pedido and MD_PedidoItem take the table name as input rather than returning it,
            // so nomeTabela is set before each call to keep the failure report right. The same
            // creators are reused for TMVSCABAPRPED and TMVSITEAPRPED further down.
            nomeTabela = "TMVSCAB";

            if (!MD_Pedido.CriaTabela(nomeTabela))
            {
                return false;
            }

            nomeTabela = "TMVSITE";

            if (!MD_PedidoItem.CriaTabela(nomeTabela))
            {
                return false;
            }

            if (!MD_LevantamentoEstoque.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MD_CoordenadasGeograficas.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MD_SaldoDebitoCredito.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MD_MotivoExclusaoCliente.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MD_EstatisticaEquipe.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MD_ClientesNaoCompraram.CriaTabela(out nomeTabela))
            {
                return false;
            }

            // MD_ItemPesquisaPrecos.CriaTabela assigns its name before trying, so a failure there
            // still reports TMVSCLPESQ.
            if (!MD_ItemPesquisaPrecos.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MD_SaldoSpot.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MD_PrazosPedido.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MD_CombosPromocionaisPedido.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MDN_Descarga.CriaTabela(out nomeTabela))
            {
                return false;
            }
            // Cria tabela catálogo de item
            if (!MDN_CatalogoItem.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MDS_PesquisaResposta.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MDS_PesquisaMotivoNaoPesquisa.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MDS_GPSPesquisa.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MD_TabelaPrecosAtualizacao.CriaTabela(out nomeTabela))
            {
                return false;
            }

            if (!MDN_VersaoBeta.CriaTabela(out nomeTabela))
            {
                return false;
            }

            nomeTabela = "TMVSCABAPRPED";
            if (!MD_Pedido.CriaTabela(nomeTabela))
            {
                return false;
            }

            nomeTabela = "TMVSITEAPRPED";
            if (!MD_PedidoItem.CriaTabela(nomeTabela))
            {
                return false;
            }   

            // Criadas as tabelas no SQLITE para o resumo da carga 
            if (!MD_Equipe.CriaTabelaResumoCab())
            {
                // CriaTabelaResumoCab takes no out name, so this failure reports nomeTabela still
                // at TMVSITEAPRPED from the step above; the same holds for CriaTabelaResumoIte
                // below.
                return false;
            }

            if (!MD_Equipe.CriaTabelaResumoIte())
            {
                return false;
            }


            // Reached only when every creator above returned true.
            return true;
        }

        /// <summary>
        /// Lists the tables to export. Before the system has been loaded, only TMVSEQP is included,
        /// with the package dictionary (PCK). After that, the tables that also come in the load use
        /// the load's dictionary (MW) and the rest PCK. Any new table that must be uploaded has to be added here.
        /// </summary>
        public static bool MontaDicionarioDescarga()
        {
            // Every table is registered on this one dictionary before ProcessaDicionario runs once
            // at the end; its result is the method's result.
            Ldx_PckEd pckDicionario = new Ldx_PckEd(Conexao.Connection);

            // SistemaCarregado is read once, so the whole list follows a single state; TMVSEQP is
            // the only table in both branches, and its dictionary type differs between them.
            if (!MDN_GlobalVars.SistemaCarregado())
            {
                pckDicionario.AddTable("TMVSEQP", TPDIC.PCK);
            }
            else
            {
                pckDicionario.AddTable("TMVSEQP", TPDIC.MW);
                pckDicionario.AddTable("TMVOCLI", TPDIC.MW);
                pckDicionario.AddTable("TMVSLOG", TPDIC.MW);
                pckDicionario.AddTable("TMVOVIS", TPDIC.MW);
                pckDicionario.AddTable("TMVSDESCARGA", TPDIC.PCK);
                // TMVSCAB and TMVSITE here, and TMVSCABAPRPED and TMVSITEAPRPED below, are the
                // names CriaTabelasFixas passes to MD_Pedido and MD_PedidoItem; TMVSCLPESQ is the
                // table MD_ItemPesquisaPrecos creates and exports.
                pckDicionario.AddTable("TMVSCAB", TPDIC.PCK);
                pckDicionario.AddTable("TMVSITE", TPDIC.PCK);
                pckDicionario.AddTable("TMVSMNVCL", TPDIC.PCK);
                pckDicionario.AddTable("TMVSLVCL", TPDIC.PCK);
                pckDicionario.AddTable("TMVSEQPGPS", TPDIC.PCK);
                pckDicionario.AddTable("TMVSMECL", TPDIC.PCK);
                pckDicionario.AddTable("TMVSESTATISTICA", TPDIC.PCK);
                pckDicionario.AddTable("TMVSCLNCP", TPDIC.PCK);
                pckDicionario.AddTable("TMVSCLPESQ", TPDIC.PCK);
				pckDicionario.AddTable("TMVSSALDOSPOT", TPDIC.PCK);
                pckDicionario.AddTable("TMVSPRAZOS", TPDIC.PCK);
                pckDicionario.AddTable("TMVSCOMBPROMPED", TPDIC.PCK);
                pckDicionario.AddTable("TMVOCONTATO", TPDIC.MW);
                pckDicionario.AddTable("TMVOENDCLI", TPDIC.MW);

                pckDicionario.AddTable("TPMNPPESQ", TPDIC.PCK);
                pckDicionario.AddTable("TPRESPPERG", TPDIC.PCK);
                pckDicionario.AddTable("TPGPSPESQ", TPDIC.PCK);

                pckDicionario.AddTable("TMVOPROSPEC", TPDIC.MW);
                pckDicionario.AddTable("TMVOTABPRECOATUA", TPDIC.PCK);
                pckDicionario.AddTable("TMVOHERC", TPDIC.MW);

                pckDicionario.AddTable("TMVSCABAPRPED", TPDIC.PCK);
                pckDicionario.AddTable("TMVSITEAPRPED", TPDIC.PCK);
            }

            // The method's only result is ProcessaDicionario's; none of the AddTable calls above
            // is checked.
            return pckDicionario.ProcessaDicionario();
        }
    }
}
