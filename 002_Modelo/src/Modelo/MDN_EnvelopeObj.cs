using lmmcwrp;
using System;
using System.IO;

namespace Modelo
{
    /// <summary>
    /// Um objeto (arquivo anexo) do envelope. Posicao é o número do objeto lido do arquivo, ou -1
    /// para um objeto incluído em memória, cujo NomeObjeto é o caminho do arquivo a anexar.
    /// </summary>
    public class MDN_EnvelopeObj
    {
        private MDN_Envelope_Base envelope = null;

        private LandixLME landixLme { get { return envelope.LandixLme; } }

        #region Atributos
        private int _posicao = 0;

        public int Posicao
        {
            get { return _posicao; }
        }

        private string _nomeObjeto;

        public string NomeObjeto
        {
            get { return _nomeObjeto; }
        }

        private string _mimeType;

        public string MimeType
        {
            get { return _mimeType; }
        }

        private long _tamanhoArquivo;

        public long TamanhoArquivo
        {
            get { return _tamanhoArquivo; }
        }
        #endregion

        /// <summary>
        /// O envelope já deve estar aberto, pois os dados são lidos do seu handle.
        /// </summary>
        public MDN_EnvelopeObj(MDN_Envelope_Base envelope, int posicaoObjeto)
        {
            this.envelope = envelope;

            _posicao = posicaoObjeto;
            _nomeObjeto = landixLme.obj_get_filename(posicaoObjeto);
            _mimeType = landixLme.obj_get_mimetype(posicaoObjeto);
            _tamanhoArquivo = landixLme.obj_get_size(posicaoObjeto);
        }

        public MDN_EnvelopeObj(MDN_Envelope_Base envelope, string nomeObjeto, string mimeType)
        {
            this.envelope = envelope;

            _posicao = -1;
            _nomeObjeto = nomeObjeto;
            _mimeType = mimeType;
            _tamanhoArquivo = File.Exists(nomeObjeto) ? new FileInfo(nomeObjeto).Length : 0;
        }

        public static int ObtemNumeroObjetos(LandixLME landixLme)
        {
            return landixLme.obj_count();
        }

        public static bool ExtrairTodosArquivos(MDN_Envelope_Base envelope, string diretorioDestino)
        {
            // Fora de uma gravação o envelope fica fechado; é aberto só para extrair.
            bool ehTemporario = !envelope.EnvelopeAberto;

            if (!envelope.AbreEnvelope())
                return false;

            bool retorno = envelope.LandixLme.obj_extract_all(diretorioDestino);

            if (ehTemporario)
                envelope.FechaEnvelope();

            return retorno;
        }

        public bool ExtrairArquivo(string diretorioDestino)
        {
            bool ehTemporario = !envelope.EnvelopeAberto;

            if (!envelope.AbreEnvelope())
                return false;

            bool retorno = landixLme.obj_extract(_posicao, diretorioDestino);

            if (ehTemporario)
                envelope.FechaEnvelope();

            return retorno;
        }

        public void AdicionaObjetoNoEnvelope()
        {
            bool ehTemporario = !envelope.EnvelopeAberto;

            if (!envelope.AbreEnvelope())
                return;

            envelope.LandixLme.obj_add(_nomeObjeto, _mimeType);

            if (ehTemporario)
                envelope.FechaEnvelope();
        }
    }
}
