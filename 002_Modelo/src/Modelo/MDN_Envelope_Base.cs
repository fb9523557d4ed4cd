/*
 * Models an envelope file as a header (dates, sender, recipient, subject), a list of key/value
 * slots and a list of objects. Everything is loaded through one library object when the instance
 * is built and written back only by SalvarArquivo. The library object has to be opened with
 * AbreEnvelope before any read or write and closed with FechaEnvelope. EnvelopeAberto tracks this
 * state so that nested callers neither reopen the file nor close it early. Saving deletes the old
 * file, rewrites an empty one, writes the header, slots and objects in that order, and then closes
 * it.
 */
using lmmcwrp;
using System;
using System.Collections.Generic;
using System.Landix;

namespace Modelo
{
    /// <summary>
    /// Represents one key/value pair. It is either read from the open file by position or built in
    /// memory, in which case its position is -1.
    /// </summary>
    public class MDN_EnvelopeSlot_Base
    {
        private MDN_Envelope_Base envelope = null;

        /// <summary>
        /// Reads through the owning envelope, so every slot shares that envelope's single library
        /// object.
        /// </summary>
        private LandixLME landixLme { get { return envelope.LandixLme; } }

        #region Atributos
        private int _posicao = 0;

        public int Posicao
        {
            get { return _posicao; }
        }

        private string _chave;

        public string Chave
        {
            get { return _chave; }
            set { _chave = value; }
        }

        private string _valor;

        public string Valor
        {
            get { return _valor; }
            set { _valor = value; }
        }
        #endregion

        /// <summary>
        /// The position is 1-based, as CarregaSlots passes it, and the envelope must already be
        /// open.
        /// </summary>
        public MDN_EnvelopeSlot_Base(MDN_Envelope_Base envelope, int posicaoSlot)
        {
            this.envelope = envelope;

            _posicao = posicaoSlot;
            _chave = landixLme.slot_get_key_bynum(posicaoSlot);
            _valor = landixLme.slot_get_value_bynum(posicaoSlot);
        }

        public MDN_EnvelopeSlot_Base(MDN_Envelope_Base envelope, string chave, string valor)
        {
            this.envelope = envelope;

            _posicao = -1;
            _chave = chave;
            _valor = valor;
        }

        public void AdicionaSlotNoEnvelope()
        {
            // The envelope is closed again only if this call opened it. During SalvarArquivo it is
            // already open, so it stays open for the next slot. If opening fails, the slot is not
            // written and no error is reported.
            bool ehTemporario = !envelope.EnvelopeAberto;

            if (!envelope.AbreEnvelope())
                return;

            envelope.LandixLme.set_slot(_chave, _valor);

            if (ehTemporario)
                envelope.FechaEnvelope();
        }
    }

    public class MDN_Envelope_Base
    {
        private LandixLME landixLme = new LandixLME();
        public LandixLME LandixLme { get { return landixLme; } }

        #region Atributos
        private string _nomeArquivo = "";
        public string NomeArquivo { get { return _nomeArquivo; } }

        private DateTime _criacao;

        public DateTime Criacao
        {
            get { return _criacao; }
            set { _criacao = value; }
        }

        private DateTime _vencimento;

        public DateTime Vencimento
        {
            get { return _vencimento; }
            set { _vencimento = value; }
        }

        private string _remetente;

        public string Remetente
        {
            get { return _remetente; }
            set { _remetente = value; }
        }

        private string _para;

        public string Para
        {
            get { return _para; }
            set { _para = value; }
        }

        private string _assunto;

        public string Assunto
        {
            get { return _assunto; }
            set { _assunto = value; }
        }

        private List<MDN_EnvelopeSlot_Base> _slots = new List<MDN_EnvelopeSlot_Base>();

        public List<MDN_EnvelopeSlot_Base> Slots
        {
            get { return _slots; }
            set { _slots = value; }
        }

        private List<MDN_EnvelopeObj> _objs = new List<MDN_EnvelopeObj>();

        public List<MDN_EnvelopeObj> Objs
        {
            get { return _objs; }
            set { _objs = value; }
        }

        private bool _somenteLeitura = true;

        public bool SomenteLeitura
        {
            get { return _somenteLeitura; }
        }
        /// <summary>
        /// The slot with this key is kept out of Slots, and its value becomes Tipo. SalvarArquivo
        /// writes only Slots, so Tipo reaches the file only if a TYPE slot is added.
        /// </summary>
        private const string CHAVE_TYPE = "TYPE";
        private ENN_TipoEnvelope _tipo;

        public ENN_TipoEnvelope Tipo
        {
            get { return _tipo; }
            set { _tipo = value; }
        }

        private bool _failed;

        public bool Failed
        {
            get { return _failed; }
        }

        #endregion

        private bool _envelopeAberto = false;
        public bool EnvelopeAberto { get { return _envelopeAberto; } }

        public MDN_Envelope_Base(string nomeArquivo)
            : this(nomeArquivo, false)
        { }

        public MDN_Envelope_Base(string nomeArquivo, bool somenteLeitura)
        {
            _nomeArquivo = nomeArquivo;
            _somenteLeitura = somenteLeitura;
            // The constructor loads the file immediately, and Failed records whether that load
            // succeeded.
            _failed = !LoadEnvelope();
        }

        public bool AbreEnvelope()
        {
            // Calling this again while open does nothing and returns true, so nested callers can
            // share one open handle.
            if (_envelopeAberto)
                return true;

            _envelopeAberto = landixLme.reset(_nomeArquivo);
            return _envelopeAberto;
        }

        private void CarregaDadosEnvelope()
        {
            _criacao = landixLme.get_create_date();
            _vencimento = landixLme.get_ttl_date();
            _remetente = landixLme.get_from();
            _para = landixLme.get_to();
            _assunto = landixLme.get_subject();
        }

        private int NumeroSlotsEnvelope()
        {
            return landixLme.slot_get_count();
        }

        public void FechaEnvelope()
        {
            if (!_envelopeAberto)
                return;

            landixLme.close();
            _envelopeAberto = false;
        }

        /// <summary>
        /// Creates or overwrites the file through rewrite and marks it open on success. The error
        /// text is not filled here.
        /// </summary>
        private bool CriaEnvelopeVazio(ref string mensagemErro)
        {
            _envelopeAberto = landixLme.rewrite(_nomeArquivo);

            return _envelopeAberto;
        }

        private void GravaDadosCabecalho()
        {
            landixLme.set_create_date(_criacao);
            landixLme.set_ttl_date(_vencimento);
            landixLme.set_from(_remetente);
            landixLme.set_to(_para);
            landixLme.set_subject(_assunto);
        }

        public bool ExtrairObjetos(string diretorioDestino)
        {
            return MDN_EnvelopeObj.ExtrairTodosArquivos(this, diretorioDestino);
        }

        public bool ExtrairObjeto(string diretorioDestino, string nomeObjeto)
        {
            // Extracts only the first object whose name matches, and returns false when none does.
            foreach (MDN_EnvelopeObj objeto in _objs)
                if (objeto.NomeObjeto == nomeObjeto)
                    return objeto.ExtrairArquivo(diretorioDestino);
            return false;
        }

        public static bool EhEnvelope(string nomeArquivo)
        {
            return LandixLME.islme(nomeArquivo);
        }

        private bool LoadEnvelope()
        {
            // A missing file fails only in read-only mode. A writable instance starts empty so it
            // can be saved as a new file.
            if (!Ldx_File.Existe(_nomeArquivo))
            {
                if (_somenteLeitura)
                    return false;
                return true;
            }

            // An existing file fails if it is not an envelope or cannot be opened. Otherwise the
            // header, slots and objects are read and the file is closed.
            if (!EhEnvelope(_nomeArquivo))
                return false;

            if (!AbreEnvelope())
                return false;

            CarregaDadosEnvelope();
            CarregaSlots();
            CarregaObjetos();

            FechaEnvelope();
            return true;
        }

        private void CarregaSlots()
        {
            int qtdeSlots = NumeroSlotsEnvelope();

            // Slot indices run from 1 to the count. A TYPE value such as "3" becomes type 3, while
            // a non-numeric value makes Convert.ToInt32 throw FormatException out of the
            // constructor.
            for (int idx = 1; idx <= qtdeSlots; idx++)
            {
                MDN_EnvelopeSlot_Base slot = new MDN_EnvelopeSlot_Base(this, idx);
                if (slot.Chave != CHAVE_TYPE)
                    _slots.Add(slot);
                else
                    _tipo = (ENN_TipoEnvelope)Convert.ToInt32(slot.Valor);
            }
        }

        private void CarregaObjetos()
        {
            int qtdeObjs = MDN_EnvelopeObj.ObtemNumeroObjetos(landixLme);

            for (int idx = 1; idx <= qtdeObjs; idx++)
            {
                _objs.Add(new MDN_EnvelopeObj(this, idx));
            }
        }

        public bool SalvarArquivo(ref string mensagemErro)
        {
            // The old file is deleted before the rewrite, so if creation then fails, no file is
            // left at that path. Failures return false with text such as "Não foi possível criar o
            // arquivo de mensagem. \nErro: ...".
            if (_somenteLeitura)
            {
                mensagemErro = "MDN_Envelope aberto em modo de leitura!";
                return false;
            }

            if (Ldx_File.Existe(_nomeArquivo))
                Ldx_File.Deleta(_nomeArquivo);

            if (!CriaEnvelopeVazio(ref mensagemErro))
            {
                mensagemErro = "Não foi possível criar o arquivo de mensagem. \nErro: " + mensagemErro;
                return false;
            }

            GravaDadosCabecalho();
            GravaSlotsEmArquivo();
            GravaObjetosEmArquivo();

            FechaEnvelope();

            return true;
        }

        private void GravaSlotsEmArquivo()
        {
            foreach (MDN_EnvelopeSlot_Base slot in _slots)
                slot.AdicionaSlotNoEnvelope();
        }

        private void GravaObjetosEmArquivo()
        {
            foreach (MDN_EnvelopeObj objeto in _objs)
                objeto.AdicionaObjetoNoEnvelope();
        }

        /// <summary>
        /// Added slots and objects stay in memory until SalvarArquivo writes them.
        /// </summary>
        public void AdicionarSlot(string chave, string valor)
        {
            _slots.Add(new MDN_EnvelopeSlot_Base(this, chave, valor));
        }

        public void AdicionarObjeto(string nomeObjeto, string mimeType)
        {
            _objs.Add(new MDN_EnvelopeObj(this, nomeObjeto, mimeType));
        }

        public long TamanhoEnvelope()
        {
            // Sums only the objects' TamanhoArquivo; slots and the header are not counted. An
            // envelope with no objects gives 0.
            long tamnhoTotal = 0;

            foreach (MDN_EnvelopeObj objeto in _objs)
                tamnhoTotal += objeto.TamanhoArquivo;

            return tamnhoTotal;
        }
    }
}
