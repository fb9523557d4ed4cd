/*
 * Round trip of an envelope file: MDN_Envelope is filled with sender, receiver, subject, creation
 * time, two slots and one text attachment, saved, read back with the two-argument constructor and
 * its attachment extracted to another folder. Only files in a new temp folder are used, so no
 * database connection is touched.
 */
using System;
using System.IO;
using Modelo;
using Xunit;

namespace Tests.Modelo
{
    public class LmmcwrpTests
    {
        [Fact]
        public void EnvelopeGravadoVoltaComCabecalhoSlotsEAnexo()
        {
            string pasta = Path.Combine(Path.GetTempPath(), "lmm_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            string anexo = Path.Combine(pasta, "corpo.txt");
            File.WriteAllText(anexo, "Bom dia!");
            string arquivo = Path.Combine(pasta, "00001.LME");

            MDN_Envelope envelope = new MDN_Envelope(arquivo);
            envelope.Remetente = "ana";
            envelope.Para = "rui";
            envelope.Assunto = "Pedido";
            envelope.Criacao = new DateTime(2024, 1, 15, 9, 30, 5);
            envelope.AdicionarSlot("TYPE", ((int)ENN_TipoEnvelope.MENSAGEM).ToString());
            envelope.AdicionarSlot("CLIENTE", "123");
            // The attachment is stored under its file name; after extraction it must be found as
            // corpo.txt with the same text.
            envelope.AdicionarObjeto(anexo, "txt/plain");
            string erro = "";
            // SalvarArquivo fills erro by reference, and it becomes the assert message on failure.
            Assert.True(envelope.SalvarArquivo(ref erro), erro);

            // The plain text attachment is not taken for an envelope.
            Assert.False(MDN_Envelope_Base.EhEnvelope(anexo));
            // With true the constructor reads the file just saved; Failed must stay false.
            MDN_Envelope lido = new MDN_Envelope(arquivo, true);
            Assert.False(lido.Failed);
            Assert.Equal("ana", lido.Remetente);
            Assert.Equal("rui", lido.Para);
            Assert.Equal(new DateTime(2024, 1, 15, 9, 30, 5), lido.Criacao);
            // O slot TYPE vira o tipo do envelope e não fica entre os slots.
            Assert.Equal(ENN_TipoEnvelope.MENSAGEM, lido.Tipo);
            // Assert.Single also checks that exactly one slot is left after TYPE became the
            // envelope type.
            Assert.Equal("CLIENTE=123", Assert.Single(lido.Slots).Chave + "=" + lido.Slots[0].Valor);
            Assert.Equal("corpo.txt", Assert.Single(lido.Objs).NomeObjeto);

            string destino = Path.Combine(pasta, "saida");
            Directory.CreateDirectory(destino);
            Assert.True(lido.ExtrairObjetos(destino));
            Assert.Equal("Bom dia!", File.ReadAllText(Path.Combine(destino, "corpo.txt")));
        }
    }
}
