using System;
using System.Globalization;
using System.IO;
using System.Landix;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Net.Wifi;
using Android.Telephony;
using DORTATIX.Modelo;
using Persistencia;

namespace Modelo
{
    /// <summary>
    /// Variáveis globais da parte Android. Deriva de MDN_GlobalVars, de modo que
    /// MD_GlobalVars.X e MDN_GlobalVars.X nomeiam o mesmo membro (latitude, longitude,
    /// SubstituiVazio, TrataFilterLike, RemoveCaracteresFilter, ConvertUnixTimestampToDateTime...).
    /// Aqui ficam só os membros que não existem em MDN_GlobalVars.
    /// </summary>
    public class MD_GlobalVars : MDN_GlobalVars
    {
        //--> Enumeradores
        public enum EN_TipoMascaraImagem
        {
            LISTA = 1,
            CATALOGO = 2,
            PAINEL_IMAGENS = 3
        }

        //--> Campos
        public static MD_CoordenadasGeograficasColeta coletaGPS = null;
        public static LocationManager LocalizacaoGPS = null;

        public static bool IdfUtilizaActionBar = true;
        public static bool IdfSplashProprio = false;
        public static bool IdfInfoRepresentante = false;
        public static bool IdfExcluirCarga = true;
        public static bool IdfUtilizaComandosPadraoLdxProc = true;
        public static bool IdfCargaCompleta = false;
        public static bool IdfSelecionandoProdutosInicializacao = false;

        public static int WidthInDp = 0;
        public static int HeightInDp = 0;

        public static Ldx_DbDataTable _DTITENSGLOBAL = null;

        public const string NomeArqUpgAndroid = "DORTATIX.apk.zip";

        //--> Propriedades
        public static DateTime DataDiaVisita
        {
            get
            {
                return DateTime.Today;
            }
        }

        //--> Metodos
        /// <summary>
        /// Semana do ano da data (a semana começa no domingo); ímpar ou par escolhe a semana 1 ou 2 da visita
        /// </summary>
        public static int NumeroSemana(DateTime data)
        {
            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(data, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
        }

        public static bool StringIsNumeric(string texto)
        {
            if (String.IsNullOrEmpty(texto))
            {
                return false;
            }
            foreach (char c in texto)
            {
                if (!char.IsDigit(c))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Máscara das imagens do produto: prefixo do tipo + código (ou SKU, conforme o perfil) [+ "!" + derivação]
        /// </summary>
        public static string ObtemMascaraImagem(string codProduto, EN_TipoMascaraImagem tipo, string codSKU)
        {
            string prefixo = "pp";
            if (tipo == EN_TipoMascaraImagem.LISTA)
            {
                prefixo = "pl";
            }
            else if (tipo == EN_TipoMascaraImagem.CATALOGO)
            {
                prefixo = "pc";
            }
            return prefixo + (ParametrosPerfil.idfExibeImagensCodigoSku ? codSKU : codProduto);
        }

        public static string ObtemMascaraImagem(string codProduto, string codDerivacao, EN_TipoMascaraImagem tipo, string codSKU)
        {
            return ObtemMascaraImagem(codProduto, tipo, codSKU) + "!" + codDerivacao;
        }

        public static string ObtemImeiEquipamento()
        {
            TelephonyManager telefonia = (TelephonyManager)Application.Context.GetSystemService(Context.TelephonyService);
            if (telefonia == null || telefonia.DeviceId == null)
            {
                return "";
            }
            return telefonia.DeviceId;
        }

        public static string ObtemMacEquipamento()
        {
            WifiManager wifi = (WifiManager)Application.Context.GetSystemService(Context.WifiService);
            if (wifi == null || wifi.ConnectionInfo == null || wifi.ConnectionInfo.MacAddress == null)
            {
                return "";
            }
            return wifi.ConnectionInfo.MacAddress.ToUpper();
        }

        /// <summary>
        /// Verifica se o pedido possui item com quantidade zerada
        /// </summary>
        public static bool ValidaItemQuantidadeZero(string codPedido)
        {
            using (var cmd = Conexao.Connection.Connection.CreateCommand())
            {
                cmd.CommandText = "SELECT COUNT(*) FROM TMVSITE WHERE CDPED = @CDPED AND QTDVND <= 0";
                cmd.Transaction = Conexao.Connection.Transaction;
                var parametro = cmd.CreateParameter();
                parametro.ParameterName = "@CDPED";
                parametro.Value = codPedido;
                cmd.Parameters.Add(parametro);
                return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Remove os arquivos gerados pelo sistema (relatórios HTML, temporários e mapas)
        /// </summary>
        public static void RemoveMidiasNaoUtilizadas(bool idfSistemaCarregado)
        {
            Ldx_Diretorio.DeletaFiles(MDN_Diretorios.DirMidia_Html);
            Ldx_Diretorio.DeletaFiles(MDN_Diretorios.DirMidia_Geolocalizacao);
            Ldx_Diretorio.DeletaFiles(MDN_Diretorios.DirMidia_Temp);
            if (idfSistemaCarregado)
            {
                MDN_Diretorios.RemoveArquivosPastaAudioVideo();
            }
        }

        /// <summary>
        /// Depois da carga, relê os parâmetros globais que vieram nela e atualiza o saldo débito/crédito das equipes
        /// </summary>
        public static void ExecutaRotinasPosCarga()
        {
            if (SistemaCarregado())
            {
                ParametrosGlobais = new MD_ParametrosGlobais();
                MD_SaldoDebitoCredito.AtualizarTabelaSaldoDebitoCredito(IdfCargaCompleta);
            }
        }

        /// <summary>
        /// Lê o arquivo CSV (uma linha por item: código do produto;quantidade) e inclui os itens no pedido.
        /// itensInvalidos conta as linhas de produto inexistente ou quantidade que não é número maior que zero;
        /// ao atingir a quantidade máxima de itens do pedido a leitura para com qtdeMaxExcedida.
        /// </summary>
        public static bool LerArquivoCsvImportaPedido(string arquivo, MD_PedidoMD1 pedido, ref string msgErro, ref int itensInvalidos, ref bool qtdeMaxExcedida)
        {
            string[] linhas;
            try
            {
                linhas = File.ReadAllLines(arquivo);
            }
            catch (Exception ex)
            {
                msgErro = ex.Message;
                return false;
            }

            foreach (string linha in linhas)
            {
                if (linha.Trim() == "")
                {
                    continue;
                }

                string[] colunas = linha.Split(';');
                decimal quantidade;
                if (colunas.Length < 2 || !decimal.TryParse(colunas[1].Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out quantidade) || quantidade <= 0 ||
                    new MD_Produto(colunas[0].Trim()).IsEmpty)
                {
                    itensInvalidos++;
                    continue;
                }

                if (ParametrosGlobais.QtdMaxItensPedido > 0 && pedido.QtdItensNegociados() >= ParametrosGlobais.QtdMaxItensPedido)
                {
                    qtdeMaxExcedida = true;
                    break;
                }

                MD_PedidoItemMD1 item = new MD_PedidoItemMD1(pedido, colunas[0].Trim(), "0", false, pedido.CondicaoPagamento.Codigo);
                item.AtualizaQuantidade(quantidade, true);
                if ((item.IsEmpty ? item.Insert() : item.Update()) <= 0)
                {
                    msgErro = " Não foi possível gravar o item " + colunas[0].Trim() + ".";
                    return false;
                }
            }
            return true;
        }

        public static void SetaDelegateQuantidadeDadosDescarregarLog()
        {
            _GravaTotaisDadosBanco = GravaTotaisDadosBanco;
        }

        private static void GravaTotaisDadosBanco()
        {
            if (Usuario == null || !SistemaCarregado())
            {
                return;
            }
            EscreveLogGeral("Pedidos a descarregar: " + Usuario.Equipe.QuantidadePedidoDescarga(false, true) +
                            "; Motivos de não venda: " + Usuario.Equipe.QuantidadeMotivosNaoVenda() +
                            "; Pesquisas: " + Usuario.Equipe.QuantidadePesquisaDescarga(), Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
        }
    }
}
