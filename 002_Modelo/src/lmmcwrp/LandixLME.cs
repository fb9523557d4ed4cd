using System;
using System.Runtime.InteropServices;
using System.Text;

namespace lmmcwrp
{
    public class LandixLME
    {
        /// <summary>
        /// The native library is resolved by this file name at the first P/Invoke call. A missing
        /// library surfaces then as DllNotFoundException, not when the class is constructed.
        /// </summary>
        const string dllname = "lmmcwrp.so";

        /// <summary>
        /// Without a MarshalAs attribute, the bool return is marshalled as a 4-byte integer, where
        /// any non-zero value means true.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_islme")]
		private static extern bool NI_islme(string FileName);
        
		/// <summary>
		/// The returned handle is owned by this instance and must be released through NI_close.
		/// </summary>
		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "CSNLME_rewrite")]
		private static extern IntPtr NI_rewrite(string FileName);

		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "CSNLME_reset")]
		private static extern IntPtr NI_reset(string FileName);
		
		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "CSNLME_lme_close")]
		private static extern void NI_close(IntPtr hwLME);

		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_set_from")]
		private static extern void NI_set_from(IntPtr hwLME, string From);

		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_set_to")]
		private static extern void NI_set_to(IntPtr hwLME, string To);
		
		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_set_position")]
		private static extern void NI_set_position(IntPtr hwLME, string Position);

		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_set_create_date")]
		private static extern void NI_set_create_date(IntPtr hwLME, string Date);

		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_set_ttl_date")]
		private static extern void NI_set_ttl_date(IntPtr hwLME, string Dtae);
		
		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_set_subject")]
		private static extern void NI_set_subject(IntPtr hwLME, string Subject);

		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_set_slot")]		
		private static extern void NI_set_slot(IntPtr hwLME, string Slot, string Value);
		
		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_obj_add")]		
		private static extern bool NI_obj_add(IntPtr hwLME, string FileName, string MimeType);

		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_get_from")]
		private static extern IntPtr NI_get_from(IntPtr hwLME);

		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_get_to")]
		private static extern IntPtr NI_get_to(IntPtr hwLME);

		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_get_position")]
		private static extern IntPtr NI_get_position(IntPtr hwLME);

		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_get_create_date")]
		private static extern IntPtr NI_get_create_date(IntPtr hwLME);

		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_get_ttl_date")]
		private static extern IntPtr NI_get_ttl_date(IntPtr hwLME);

		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_get_subject")]
		private static extern IntPtr NI_get_subject(IntPtr hwLME);

		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_slot_get_count")]		
		private static extern int NI_slot_get_count(IntPtr hwLME);

		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_slot_get_key_bynum")]				
		private static extern IntPtr NI_slot_get_key_bynum(IntPtr hwLME, int Slot);
				
		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_slot_get_value_bynum")]				
		private static extern IntPtr NI_slot_get_value_bynum(IntPtr hwLME, int Slot);
		
		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_slot_get_value_bykey")]						
		private static extern IntPtr NI_slot_get_value_bykey(IntPtr hwLME, string Key);
				
		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_obj_count")]								
		private static extern int NI_obj_count(IntPtr hwLME);
		
		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_obj_get_filename")]										
		private static extern IntPtr NI_obj_get_filename(IntPtr hwLME, int objNum);
		
		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_obj_get_mimetype")]	
		private static extern IntPtr NI_obj_get_mimetype(IntPtr hwLME, int objNum);
		
		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_obj_get_size")]
		private static extern int NI_obj_get_size(IntPtr hwLME, int objNum);

		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_obj_extract")]
		private static extern bool NI_obj_extract(IntPtr hwLME, int objNum, string OutPath);
		
		[DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "lme_obj_extract_all")]				
		private static extern bool NI_obj_extract_all(IntPtr hwLME, string OutPath);
		
		/// <summary>
		/// Native handle for the open file. It stays IntPtr.Zero until rewrite or reset succeeds. A
		/// second rewrite or reset overwrites it without closing the previous one, and close does
		/// not set it back to zero.
		/// </summary>
		private IntPtr hwLME = IntPtr.Zero;
		
		/// <summary>
		/// Indica se o arquivo .lme informado é válido
		/// </summary>
		/// <returns><c>true</c> Se for válido, caso contrario <c>false</c>.</returns>
		/// <param name="FileName">Nome do arquivo</param>
		public static bool islme (string FileName){
			return NI_islme (FileName);
		}
		
		/// <summary>
		/// Abre einicializa para escrita um arquivo .lme. Se o arquivo existir ele será apagado
		/// </summary>
		/// <returns><c>true</c> Se a inicialização foi bem sucedida caso contrario <c>false</c></returns>
		/// <param name="FileName">O nome do arquivo a ser criado.</param>
		public bool  rewrite(string FileName){
			hwLME = NI_rewrite(FileName);
			// Success is judged only by a non-zero handle. The other methods pass hwLME on without
			// checking it, so they should be called only after this returns true.
			return hwLME != IntPtr.Zero;
		}
		
		/// <summary>
		/// Abre e inicializa para leitura um arquivo .lme.
		/// </summary>
		/// <returns><c>true</c> Se o arquivo foi aberto com sucesso, caso contrario<c>false</c></returns>
		/// <param name="FileName">O nome do arquivo</param>
		public bool reset(string FileName){
			hwLME = NI_reset(FileName);
			// Success is judged only by a non-zero handle. Reads made after a false return pass
			// IntPtr.Zero to the library.
			return hwLME != IntPtr.Zero;
		}
		
		/// <summary>
		/// Fecha o arquivo aberto
		/// </summary>
		public void close(){
			// The handle is not cleared afterwards, so any further call on this instance still
			// passes the closed handle.
			NI_close(hwLME);
		}

		/// <summary>
		/// Define o texto para o campo From
		/// </summary>
		/// <param name="From">O texto</param>
		public void set_from (string From){
			NI_set_from(hwLME, From);
		}
				
		/// <summary>
		/// Define o texto para campo To
		/// </summary>
		/// <param name="To">O texto</param>
		public void set_to (string To){
			NI_set_to(hwLME, To);
		}
		
		/// <summary>
		/// Define o texto para o campo Position
		/// </summary>
		/// <param name="Position">O texto</param>
		public void set_position (string Position){
			NI_set_position(hwLME, Position);
		}

		/// <summary>
		/// Define o campo CreateDate
		/// </summary>
		/// <param name="Date">A data</param>
		public void set_create_date (DateTime Date){
			// This layout must match the substring offsets in StringParaData, or dates will not
			// read back. Kind and time zone are dropped, so the value is written exactly as the
			// caller passed it.
			string Data = Date.ToString("yyyyMMddHHmmss");
			NI_set_create_date(hwLME, Data);
		}

		/// <summary>
		/// Define o campo TtlDate
		/// </summary>
		/// <param name="Date">A data</param>
		public void set_ttl_date (DateTime Date){
			// Same 14-character layout as the create date, for the same round trip.
			string Data = Date.ToString("yyyyMMddHHmmss");
			NI_set_ttl_date(hwLME, Data);
		}
		
		/// <summary>
		/// Define o texto para o campo Subject
		/// </summary>
		/// <param name="Subject">O texto</param>
		public void set_subject (string Subject){
			// The subject is stored as Base64 of its UTF-8 bytes, so non-ASCII text survives the
			// ANSI marshalling. For example, "Olá" is 4F 6C C3 A1 and is stored as "T2zDoQ==".
			// get_subject returns the stored text as it is, without decoding it.
			string str64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Subject));
			NI_set_subject (hwLME, str64);
		}
		
		/// <summary>
		/// Define o texto para um campo generico
		/// </summary>
		/// <param name="Slot">Nome do campo</param>
		/// <param name="Value">O texto</param>
		public void set_slot (string Slot, string Value){
			// Key and value are passed as ANSI without encoding, unlike the subject.
			NI_set_slot(hwLME, Slot, Value);
		}
		
		/// <summary>
		/// Adiciona um anexo nos campos do pact
		/// </summary>
		/// <param name="FileName">Nome do arquivo anexo</param>
		/// <param name="MimeType">Mime.type do arquivo</param>
		public bool obj_add(string FileName, string MimeType){
			// Returns the library's result unchanged. Nothing is checked on the managed side.
			return NI_obj_add(hwLME, FileName, MimeType);
		}
		
		/// <summary>
		/// Lê a informação de From
		/// </summary>
		/// <returns>O valor de From</returns>
		public string get_from (){
			IntPtr rt = NI_get_from(hwLME);
			
			// A null pointer from the library is mapped to "". Because of this, an absent field
			// and an empty field look the same to callers. The text is copied into a managed
			// string; the native buffer is left to the library.
			if (rt != IntPtr.Zero)
				return Marshal.PtrToStringAnsi(rt);
			else
				return "";
		}

		/// <summary>
		/// Lê a informação de To
		/// </summary>
		/// <returns>O valor de To</returns>
		public string get_to (){
			IntPtr rt = NI_get_to(hwLME);
			
			if (rt != IntPtr.Zero)
				return Marshal.PtrToStringAnsi(rt);
			else
				return "";
		}

		/// <summary>
		/// Lê a informação de Position
		/// </summary>
		/// <returns>O valor da Position</returns>
		public string get_position (){
			IntPtr rt = NI_get_position(hwLME);
			
			if (rt != IntPtr.Zero)
				return Marshal.PtrToStringAnsi(rt);
			else
				return "";
		}		

		/// <summary>
		/// Lê a informação de CreateDate
		/// </summary>
		/// <returns>O valor da CreateDate</returns>
		public DateTime get_create_date (){
			IntPtr rt = NI_get_create_date(hwLME);
			
			// A null pointer becomes "", which StringParaData turns into the 1970 sentinel rather
			// than throwing.
			string strDate = rt == IntPtr.Zero ? "" : Marshal.PtrToStringAnsi(rt);
			return StringParaData(strDate);
		}	

		/// <summary>
		/// Lê a informação de TtlDaqte
		/// </summary>
		/// <returns>O valor da TtlDaqte</returns>
		public DateTime get_ttl_date (){
			IntPtr rt = NI_get_ttl_date(hwLME);
			// A null pointer becomes "", which StringParaData turns into the 1970 sentinel rather
			// than throwing.
			string strDate = rt == IntPtr.Zero ? "" : Marshal.PtrToStringAnsi(rt); 
			return StringParaData(strDate);
		}			

		/// <summary>
		/// Lê a informação de Subject
		/// </summary>
		/// <returns>O valor do Subject</returns>
		public string get_subject (){
			// The stored text is returned unchanged. A subject written by set_subject therefore
			// reads back in Base64.
			IntPtr rt = NI_get_subject(hwLME);
			
			if (rt != IntPtr.Zero)
				return Marshal.PtrToStringAnsi(rt);
			else
				return "";
		}			
		
		/// <summary>
		/// Obtem o número de campos em um pact
		/// </summary>
		/// <returns>O total de campos</returns>
		public int slot_get_count(){
			return NI_slot_get_count(hwLME);
		}
		
		/// <summary>
		/// Obtém o campo pela posição
		/// </summary>
		/// <returns>O valor do campo</returns>
		/// <param name="Slot">A posição no pact que deve ser obtida</param>
		public string slot_get_key_bynum (int Slot){
			IntPtr rt = NI_slot_get_key_bynum(hwLME, Slot);
			
			// A null pointer, for example for a position the library does not resolve, comes back
			// as "" and not as an error.
			if (rt != IntPtr.Zero)
				return Marshal.PtrToStringAnsi(rt);
			else
				return "";
		}
		
		/// <summary>
		/// Obtém o valor do campo pela posição
		/// </summary>
		/// <returns>O valor do conteúdo</returns>
		/// <param name="Slot">A posição do conteúdo a ser informada</param>
		public string slot_get_value_bynum (int Slot){
			IntPtr rt = NI_slot_get_value_bynum(hwLME, Slot);
			
			if (rt != IntPtr.Zero)
				return Marshal.PtrToStringAnsi(rt);
			else
				return "";
		}

		/// <summary>
		/// Obtém o campo pela chave
		/// </summary>
		/// <returns>O valor do campo</returns>
		/// <param name="Key">Nome do campo a ser lido</param>
		public string slot_get_value_bykey (string Key){
			IntPtr rt = NI_slot_get_value_bykey (hwLME, Key);
			
			// An unknown key gives "" when the library returns null, the same as a key holding an
			// empty value.
			if (rt != IntPtr.Zero)
				return Marshal.PtrToStringAnsi(rt);
			else
				return "";
		}
		
		/// <summary>
		/// Obtém o número de objetos em um PACT
		/// </summary>
		/// <returns>O total de objetos em um PACT</returns>
		public int obj_count(){
			return NI_obj_count(hwLME);
		}
		
		/// <summary>
		/// Obtém o nome de um objeto
		/// </summary>
		/// <returns>O nome do objeto</returns>
		/// <param name="objNum">O número do objeto</param>
		public string obj_get_filename (int objNum){
			IntPtr rt = NI_obj_get_filename(hwLME, objNum);
			
			if (rt != IntPtr.Zero)
				return Marshal.PtrToStringAnsi(rt);
			else
				return "";
		}

		/// <summary>
		/// Obtém o MimeType de um objeto
		/// </summary>
		/// <returns>o MimeType do objeto</returns>
		/// <param name="objNum">O número do objeto</param>
		public string obj_get_mimetype (int objNum){
			IntPtr rt = NI_obj_get_mimetype(hwLME, objNum);
			
			if (rt != IntPtr.Zero)
				return Marshal.PtrToStringAnsi(rt);
			else
				return "";
		}
		
		/// <summary>
		/// Obtém o tamanho de um objeto
		/// </summary>
		/// <returns>O tamanho objeto</returns>
		/// <param name="objNum">O número do objeto</param>
		public int obj_get_size (int objNum){
			return NI_obj_get_size(hwLME, objNum);
		}
		
		/// <summary>
		/// Extrai um objeto de um PACT para um arquivo específico
		/// </summary>
		/// <param name="objNum">O número do objeto a ser extraído</param>
		/// <param name="OutPath">O local aonde o arquivo será salvo</param>
		public bool obj_extract(int objNum, string OutPath){
			return NI_obj_extract(hwLME, objNum, OutPath);
		}
		
		/// <summary>
		/// Extrai todos os arquivos salvo no PACT para a pasta informada
		/// </summary>
		/// <param name="OutPath">A pasta de destino </param>
		public bool obj_extract_all (string OutPath){
			return NI_obj_extract_all(hwLME, OutPath);
		}
		
		/// <summary>
		/// Expects the 14-character yyyyMMddHHmmss layout written by set_create_date and
		/// set_ttl_date. An empty string yields 1970-01-01 00:00:00, which callers see in place of
		/// a missing date. Any other length under 14 throws ArgumentOutOfRangeException. Non-digits
		/// throw FormatException, and out-of-range parts throw from the DateTime constructor.
		/// </summary>
		private DateTime StringParaData (string strData){
			DateTime data = new DateTime(1970, 1, 1,0,0,0);
			if (strData.Length > 0){
				int ano = int.Parse(strData.Substring(0, 4));
				int mes = int.Parse(strData.Substring(4, 2));
				int dia = int.Parse(strData.Substring(6, 2));
				int hora = int.Parse(strData.Substring(8, 2));
				int minuto = int.Parse(strData.Substring(10, 2));
				int segundo = int.Parse(strData .Substring(12, 2));

				// The result has DateTimeKind.Unspecified. No time zone is carried through the
				// file.
				data = new DateTime(ano, mes, dia, hora, minuto, segundo);
			}
			
			return data;
		}
    }
}
