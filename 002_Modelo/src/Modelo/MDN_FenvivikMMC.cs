/*
 * Subclasses LandixLMMC to turn its progress callbacks into status text and progress-bar updates
 * for the UI. Progress_Callback branches on Proc_State(). It keeps the current message, total size
 * and timing in fields between calls, then pushes them through AtualizaStatusBarra to the two
 * optional delegates.
 */
using System;
using lmmcwrp;

namespace Modelo {
	internal class MDN_LdxMMC: LandixLMMC {
		/// <summary>
		/// Either delegate may stay null; SetMsgStatus and SetBarraStatus then skip the call.
		/// </summary>
		public DEN_AtualizaMsgStatusLMMC AtualizaMsgStatus;
		public DEN_AtualizaBarraStatusLMMC AtualizaBarraStatus;

		private void SetMsgStatus(string msg) {
			if(AtualizaMsgStatus != null) AtualizaMsgStatus(msg);
		}
		
		private void SetBarraStatus(int max, int progress) {
			if(AtualizaBarraStatus != null) AtualizaBarraStatus(max, progress);
		}
		
		/// <summary>
		/// Start time of the current transfer, reset by states 200, 300 and 400.
		/// </summary>
		internal DateTime NowTimeUT;
		private string msgTemp = "";
		private long intTamanho;
		private TimeSpan tempoDecorrido;
		
		/// <summary>
		/// Elapsed time is formatted by turning its ticks into a DateTime, so 83.5 s shows as
		/// 00:01:23:50; spans of 24 hours or more wrap around.
		/// </summary>
		private void AtualizaStatusBarra() {
			SetMsgStatus(msgTemp + "\n\nTempo decorrido: " + (new DateTime(tempoDecorrido.Ticks)).ToString("HH:mm:ss:ff") + 
				"\n\nBytes transferidos/total: " + File_Transf() + "/" + intTamanho);
			SetBarraStatus((int)intTamanho, File_Transf());
		}

		/// <summary>
		/// idfExec picks "input"/"output" wording instead of "arquivo". States with no case do
		/// nothing, and any exception is swallowed so a UI failure never escapes the callback.
		/// </summary>
		public override void Progress_Callback(bool idfExec) {
			try {
				switch(Proc_State()) {
					case 300:
					case 400:
						if(idfExec) msgTemp = "Recebendo input: " + File_Name();
						else msgTemp = "Recebendo arquivo: " + File_Name();
						intTamanho = 0;
						NowTimeUT = DateTime.Now;
						AtualizaStatusBarra();
					break;
					case 200:
						if(idfExec) msgTemp = "Enviando input: " + File_Name();
						else msgTemp = "Enviando arquivo: " + File_Name();
						intTamanho = 0;
						NowTimeUT = DateTime.Now;
						AtualizaStatusBarra();
					break;
					case 201:
						if(idfExec) msgTemp = "Enviando input: " + File_Name();
						else msgTemp = "Enviando arquivo: " + File_Name();
						intTamanho = File_Size();
						AtualizaStatusBarra();
					break;
					case 301:
						if(idfExec) msgTemp = "Recebendo output: " + File_Name();
						else msgTemp = "Recebendo arquivo: " + File_Name();
						intTamanho = File_Size();
						AtualizaStatusBarra();
					break;
					case 202:
					case 302:
						if(idfExec) msgTemp = "Recebendo input: " + File_Name();
						else msgTemp = "Recebendo arquivo: " + File_Name();
						// tempoDecorrido is only recomputed in states 202 and 302, so other
						// updates show the last computed value.
						tempoDecorrido = DateTime.Now.Subtract(NowTimeUT);
						intTamanho = File_Size();
						AtualizaStatusBarra();
					break;
					case 203:
					case 303:
						SetMsgStatus("Certificando conteúdo transferido...");
					break;
					case 204:
					case 304:
					case 407:
						SetMsgStatus("Procedimento finalizado");
					break;
					case 403:
						SetMsgStatus("Obtento identificador de processo...");
					break;
					case 405:
						SetMsgStatus("Processando remotamente...");
					break;
				}
			} catch {}
		}
	}
}
