/*
 * Adds two static helpers to the base envelope class. One unpacks every object of a single
 * envelope file into the layout media folder and then deletes the file. The other scans a folder
 * for .LME files and sends each one to a handler chosen by its type, deleting the ones it cannot
 * use.
 */
using lmmcwrp;
using System;
using System.Landix;

namespace Modelo
{
    public class MDN_Envelope : MDN_Envelope_Base
    {
        public MDN_Envelope(string nomeArquivo)
            : this(nomeArquivo, false)
        { }
        public MDN_Envelope(string nomeArquivo, bool somenteLeitura)
            : base(nomeArquivo, somenteLeitura)
        { }

        public static bool ExtraiSplashesEnvelope(string diretorio)
        {
            LandixLME landixMail = new LandixLME();
            // If the file cannot be opened, the method returns false and the file is kept.
            // Otherwise the objects are extracted, the file is closed, and then it is deleted.
            if (!landixMail.reset(diretorio))
                return false;

            landixMail.obj_extract_all(MDN_Diretorios.DirMidia_Layout);
            landixMail.close();
            Ldx_File.Deleta(diretorio);
            return true;
        }

        public static bool CarregarCabecalhosParaBanco(string diretorio)
        {
            // An empty folder returns true at once. The method also returns true after any batch.
            String[] arquivos = Ldx_Diretorio.GetFiles(diretorio, "*." + "LME");

            if (arquivos.Length == 0)
                return true;

            foreach (var arquivo in arquivos)
            {
                // The file is opened read-only, so a file that is missing or is not an envelope
                // has Failed set and is deleted.
                MDN_Envelope envelope = new MDN_Envelope(arquivo, true);

                if (envelope.Failed)
                {
                    Ldx_File.Deleta(arquivo);
                    continue;
                }

                // Envelopes typed NONE are deleted; message types go to MDN_Mensagem; HTML and
                // FILES_REGRA objects are extracted into the rule folder and the file is deleted.
                // Any other type leaves the file where it is.
                switch (envelope.Tipo)
                {
                    case ENN_TipoEnvelope.NONE:
                        Ldx_File.Deleta(arquivo);
                        break;
                    case ENN_TipoEnvelope.MENSAGEM:
                    case ENN_TipoEnvelope.MENSAGEM_TS:
                        MDN_Mensagem.Envelope_InsereBancoDados(envelope);
                        break;
                    case ENN_TipoEnvelope.HTML:
                    case ENN_TipoEnvelope.FILES_REGRA:
                        {
                            envelope.ExtrairObjetos(MDN_Diretorios.DirMidia_Regra);
                            Ldx_File.Deleta(envelope.NomeArquivo);
                        }

                        break;
                }
            }

            return true;
        }
    }
}
