using System;
using lmmcwrp;

namespace Modelo {
	/// <summary>
	/// Pacote de dados (ZFX): exporta as tabelas de descarga e importa a carga, repassando o
	/// andamento da importação (tabela atual e registros lidos) a quem o acompanha.
	/// </summary>
	public class MDN_LdxZFX: LandixZFX {
		public DEN_AtualizaCallbackTabela AtualizaCallbackTabela;
		public DEN_AtualizaCallbackRegistro AtualizaCallbackRegistro;

		public override void Progress_Callback() {
			try {
				switch(Import_Proc_State()) {
					case LMMRecID_FileStart:
						if(AtualizaCallbackTabela != null) AtualizaCallbackTabela(Import_Table());
					break;
					case LMMRecID_FileRecord:
						if(AtualizaCallbackRegistro != null) AtualizaCallbackRegistro(Import_Records().ToString());
					break;
				}
			} catch {}
		}
	}
}
