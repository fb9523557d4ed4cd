/*
 * Wraps a native shared library through P/Invoke in three classes. LandixLMMC creates one native
 * client handle in its constructor, passes it to every native entry point and releases it in its
 * finalizer. Its transfer and execute methods register a managed progress delegate on that handle
 * just before the native call, so the subclass's Progress_Callback can run while that call is
 * under way. Ldx_LandixUtil offers string and password helpers that need no handle. LandixZFX
 * keeps separate import and export handles, which the Open methods set, the other calls use and
 * the Close methods reset to zero.
 */
using System;
using System.Runtime.InteropServices;

namespace lmmcwrp
{
    /// <summary>
    /// Abstract because each subclass must supply Progress_Callback, which the transfer and execute
    /// wrappers wire into the native progress hook.
    /// </summary>
    abstract class LandixLMMC
    {
        /// <summary>
        /// Resolved by the runtime's native library loader when the first extern in this class is
        /// called, not when the class is constructed.
        /// </summary>
        private const string dllname = "lmmcwrp.so";
        /// <summary>
        /// Remote directory identifiers passed as the RemoteDir argument of the file calls;
        /// StrRemoteDir and IntRemoteDir map ids 1 to 8 to prefix strings, while ID_DIR_SYNC has no
        /// prefix there.
        /// </summary>
        public const int ID_DIR_LOG = 1;
        public const int ID_DIR_UPLOAD = 2;
        public const int ID_DIR_DOWNLOAD = 3;
        public const int ID_DIR_ENVQ = 4;
        public const int ID_DIR_SQL = 5;
        public const int ID_DIR_USER_POBOX = 6;
        public const int ID_DIR_USER_RUN = 7;
        public const int ID_DIR_USER_MAIL = 8;
        public const int ID_DIR_SYNC = 9;
        /// <summary>
        /// Bit flags for the Flags argument of Exec; each is a distinct power of two, so they
        /// combine with bitwise OR, e.g. fe_SendInput | fe_HasOutput gives 1 + 4 = 5.
        /// </summary>
        public const int fe_SendInput = 1;
        public const int fe_ZipedInput = 2;
        public const int fe_HasOutput = 4;
        public const int fe_ZipedOutput = 8;
        public const int fe_InputZipedToUpload = 16;
        public const int fe_InputUnZipToUpload = 32;
        public const int fe_Unset6 = 64;
        public const int fe_Unset7 = 128;
        /// <summary>
        /// Numbered in blocks of one hundred: 2xx for send, 3xx for get, 4xx for exec and 5xx for
        /// SQL, so a value's block tells which kind of step it names.
        /// </summary>
        public const int ps_sendfile_init = 200;
        public const int ps_sendfile_begin = 201;
        public const int ps_sendfile_block = 202;
        public const int ps_sendfile_verify = 203;
        public const int ps_sendfile_end = 204;
        public const int ps_getfile_init = 300;
        public const int ps_getfile_begin = 301;
        public const int ps_getfile_block = 302;
        public const int ps_getfile_verify = 303;
        public const int ps_getfile_end = 304;
        public const int ps_exec_init = 400;
        public const int ps_exec_begin = 401;
        public const int ps_exec_get_pid = 403;
        public const int ps_exec_send_input = 404;
        public const int ps_exec_running = 405;
        public const int ps_exec_get_output = 406;
        public const int ps_exec_end = 407;
        public const int ps_sql_begin = 500;
        public const int ps_sql_end = 500;
        /// <summary>
        /// Values for SetProfile; prf_default is 0 and the numbered profiles run from 1 to 4.
        /// </summary>
        public const int prf_default = 0;
        public const int prf_pegasusiii_9600 = 1;
        public const int prf_pegasusiii_14400 = 2;
        public const int prf_pegasusiii_19200 = 3;
        public const int prf_pegasusiii_28800 = 4;
        /// <summary>
        /// Every extern is private except through the wrappers below, which always pass the
        /// instance's own MClient as the first argument.
        /// </summary>
        [DllImport(dllname, EntryPoint = "MMC_Create", CharSet = CharSet.Ansi)] private static extern IntPtr NI_Create();
        [DllImport(dllname, EntryPoint = "MMC_Destroy", CharSet = CharSet.Ansi)] private static extern void NI_Destroy(IntPtr MClient); 
        [DllImport(dllname, EntryPoint = "MMC_SetProfile", CharSet = CharSet.Ansi)] private static extern void NI_SetProfile(IntPtr MClient, int Profile);
        [DllImport(dllname, EntryPoint = "MMC_SetMessage", CharSet = CharSet.Ansi)] private static extern void NI_SetMessage(IntPtr MClient, IntPtr MHandle, int MNumber);
        /// <summary>
        /// A bool return is marshalled by default as a 4-byte integer, with any nonzero value read
        /// as true.
        /// </summary>
        [DllImport(dllname, EntryPoint = "MMC_Connect", CharSet = CharSet.Ansi)] private static extern bool NI_Connect(IntPtr MClient, string IP_Remote, string Port, string Secret);
        [DllImport(dllname, EntryPoint = "MMC_Disconnect", CharSet = CharSet.Ansi)] private static extern void NI_Disconnect(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_SetTimeout", CharSet = CharSet.Ansi)] private static extern void NI_SetTimeout(IntPtr MClient, int Timeout);
        [DllImport(dllname, EntryPoint = "MMC_ServerVer", CharSet = CharSet.Ansi)] private static extern IntPtr NI_ServerVer(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_Response", CharSet = CharSet.Ansi)] private static extern IntPtr NI_Response(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_ErrorMsg", CharSet = CharSet.Ansi)] private static extern IntPtr NI_ErrorMsg(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_Status", CharSet = CharSet.Ansi)] private static extern int NI_Status(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_Login", CharSet = CharSet.Ansi)] private static extern bool NI_Login(IntPtr MClient, string Username, string Password);
        [DllImport(dllname, EntryPoint = "MMC_Quit", CharSet = CharSet.Ansi)] private static extern bool NI_Quit(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_DateTime", CharSet = CharSet.Ansi)] private static extern bool NI_RemoteDateTime(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_DateTime_UTC", CharSet = CharSet.Ansi)] private static extern bool NI_RemoteDateTimeUTC(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_Uniq", CharSet = CharSet.Ansi)] private static extern bool NI_Uniq(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_FileExists", CharSet = CharSet.Ansi)] private static extern bool NI_FileExists(IntPtr MClient, int RemoteDir, string FileName);
        [DllImport(dllname, EntryPoint = "MMC_FileDelete", CharSet = CharSet.Ansi)] private static extern bool NI_FileDelete(IntPtr MClient, int RemoteDir, string FileName);
        [DllImport(dllname, EntryPoint = "MMC_FileCmp", CharSet = CharSet.Ansi)] private static extern bool NI_FileCmp(IntPtr MClient, string Local, int RemoteDir, string Remote);
        [DllImport(dllname, EntryPoint = "MMC_FindFileName", CharSet = CharSet.Ansi)] private static extern IntPtr NI_FindfFilename(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_FindFileSize", CharSet = CharSet.Ansi)] private static extern int NI_FindFilesize(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_FindFileDate", CharSet = CharSet.Ansi)] private static extern IntPtr NI_FindFileDate(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_FindFileTime", CharSet = CharSet.Ansi)] private static extern IntPtr NI_FindFileTime(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_FindFirst", CharSet = CharSet.Ansi)] private static extern int NI_FindFirst(IntPtr MClient, int RemoteDir, string Path);
        [DllImport(dllname, EntryPoint = "MMC_FindNext", CharSet = CharSet.Ansi)] private static extern int NI_FindNext(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_FindClose", CharSet = CharSet.Ansi)] private static extern void NI_FindClose(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_File_Name", CharSet = CharSet.Ansi)] private static extern IntPtr NI_File_Name(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_File_Size", CharSet = CharSet.Ansi)] private static extern int NI_File_Size(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_File_Date", CharSet = CharSet.Ansi)] private static extern IntPtr NI_File_Date(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_File_Time", CharSet = CharSet.Ansi)] private static extern IntPtr NI_File_Time(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_File_Transf", CharSet = CharSet.Ansi)] private static extern int NI_File_Transf(IntPtr MClient);
        [DllImport(dllname, EntryPoint = "MMC_Proc_State", CharSet = CharSet.Ansi)] private static extern int NI_Proc_State(IntPtr MClient);
        /// <summary>
        /// Shares its name with the public GetFile wrapper; the two differ by their leading IntPtr
        /// parameter, which is how overload resolution tells them apart.
        /// </summary>
        [DllImport(dllname, EntryPoint = "MMC_GetFile", CharSet = CharSet.Ansi)] private static extern bool GetFile(IntPtr MClient, int RemoteDir, string RemoteFile, string LocalName);
        [DllImport(dllname, EntryPoint = "MMC_SliceDownload", CharSet = CharSet.Ansi)] private static extern int NI_SliceDownload(IntPtr MClient, int RemoteDir, string RemoteFile, string LocalName);
        [DllImport(dllname, EntryPoint = "MMC_SendFile", CharSet = CharSet.Ansi)] private static extern bool NI_SendFile(IntPtr MClient, string LocalName, int RemoteDir, string RemoteName);
        /// <summary>
        /// Same overloading as GetFile: the public Exec wrapper reaches this extern because its
        /// first argument is an IntPtr.
        /// </summary>
        [DllImport(dllname, EntryPoint = "MMC_Exec", CharSet = CharSet.Ansi)] private static extern bool Exec(IntPtr MClient, int Flags, string SrvCommand, string LocalInputFile, string LocalOutputFile);
        [DllImport(dllname, EntryPoint = "MMC_SetDebug", CharSet = CharSet.Ansi)] private static extern void NI_SetDebug(IntPtr MClient, string DebugFile);
        [DllImport(dllname, EntryPoint = "MMC_MD5FileSum", CharSet = CharSet.Ansi)] private static extern bool NI_MD5FileSum(IntPtr MClient, int RemoteDir, string RemoteFile);
        [DllImport(dllname, EntryPoint = "MMC_ClientVer", CharSet = CharSet.Ansi)] private static extern IntPtr NI_ClientVer(IntPtr MClient);
        /// <summary>
        /// Registers one callback on the client handle; each later registration replaces the
        /// delegate held in MyCallback.
        /// </summary>
        [DllImport(dllname, EntryPoint = "MMC_SetCSCallback", CharSet = CharSet.Ansi)] private static extern void SetCSCallback(IntPtr MClient, ProgressCallback CallBack);
        /// <summary>
        /// Receives true when progress comes from Exec and false when it comes from GetFile,
        /// SliceDownload or SendFile.
        /// </summary>
        public abstract void Progress_Callback(Boolean bExec);
        /// <summary>
        /// Holds a reference to the delegate registered with native code, so the garbage collector
        /// cannot reclaim it while the native side may still call its function pointer.
        /// </summary>
        ProgressCallback MyCallback;
        /// <summary>
        /// Native client handle created once in the constructor and shared by every wrapper; it
        /// stays IntPtr.Zero only if NI_Create returns zero.
        /// </summary>
        IntPtr MClient = IntPtr.Zero;
        public LandixLMMC()
        {
            // Runs the native create call once per instance; the matching destroy call happens
            // only in the finalizer, at a time the garbage collector chooses.
            MClient = NI_Create();
        }
        //Destroy
        ~LandixLMMC() { NI_Destroy(MClient); }
        //SetProfile
        public void SetProfile(int Profile)    { NI_SetProfile(MClient, Profile); }
        //SetMessage
        public void SetMessage(IntPtr MHandle, int MNumber) { NI_SetMessage(MClient, MHandle, MNumber); }
        //Connect
        public bool Connect(string IP_Remote, string Port, string Secret) { return NI_Connect(MClient,IP_Remote,Port,Secret); }
        //Disconnect
        public void Disconnect() { NI_Disconnect(MClient); }
        //ServerVer
        public string ServerVer()
        {
            // A zero pointer becomes an empty string; otherwise the ANSI text is copied into a
            // managed string, and the native buffer is left alone.
            IntPtr str = NI_ServerVer(MClient);
            return str != IntPtr.Zero ? Marshal.PtrToStringAnsi(str) : "";
        }
        //Response
        public string Response()
        {
            // Takes only the handle, so it returns text the native client keeps from an earlier
            // call, as GetDateTime uses after the remote date request.
            IntPtr str = NI_Response(MClient);
            return str != IntPtr.Zero ? Marshal.PtrToStringAnsi(str) : "";
        }
        public string ErrorMsg()
        {
            // Takes only the handle as well, so it reports whatever error text the native client
            // holds at that moment.
            IntPtr str = NI_ErrorMsg(MClient);
            return str != IntPtr.Zero ? Marshal.PtrToStringAnsi(str) : "";
        }
        //Status
        public int Status() { return NI_Status(MClient); }
        //Login
        public bool Login(string Username, string Password) { return NI_Login(MClient, Username, Password); }
        //Logout
        public bool Quit() { return NI_Quit(MClient); }
        //RemoteDateTime
        public bool RemoteDateTime() { return NI_RemoteDateTime(MClient); }
        /// <summary>
        /// Only the local-time variant is parsed by GetDateTime; this one returns just the native
        /// success flag.
        /// </summary>
        public bool RemoteDateTimeUTC() { return NI_RemoteDateTimeUTC(MClient); }
        //Uniq
        public bool Uniq() { return NI_Uniq(MClient); }
        //FileExists
        public bool FileExists(int RemoteDir, string FileName) { return NI_FileExists(MClient, RemoteDir, FileName); }
        //FileDelete
        public bool FileDelete(int RemoteDir, string FileName) { return NI_FileDelete(MClient, RemoteDir, FileName); }

        //FileCmp
        public bool FileCmp(string Local, int RemoteDir, string Remote) { return NI_FileCmp(MClient, Local, RemoteDir, Remote); }

        //FindFilename
        public string FindFilename()
        {
            // Needs no arguments beyond the handle, so it reads the entry state the native client
            // holds from the FindFirst and FindNext calls.
            IntPtr str = NI_FindfFilename(MClient);
            return str != IntPtr.Zero ? Marshal.PtrToStringAnsi(str) : "";
        }
        //FindFilesize
        public int FindFilesize() { return NI_FindFilesize(MClient); }
        //FindFileDate
        public string FindFileDate()
        {
            // Same null-to-empty conversion as FindFilename, applied to the date text of the
            // current entry.
            IntPtr str = NI_FindFileDate(MClient);
            return str != IntPtr.Zero ? Marshal.PtrToStringAnsi(str) : "";
        }
        //FindFileTime
        public string FindFileTime()
        {
            // Same conversion again, applied to the time text of the current entry.
            IntPtr str = NI_FindFileTime(MClient);
            return str != IntPtr.Zero ? Marshal.PtrToStringAnsi(str) : "";
        }
        //FindFirst
        public int FindFirst(int RemoteDir, string Path) { return NI_FindFirst(MClient, RemoteDir, Path); }
        //FindNext
        public int FindNext() { return NI_FindNext(MClient); }
        //FindClose
        public void FindClose() { NI_FindClose(MClient); }

        //File_Name
        public string File_Name()
        {
            // Like the Find readers, it reads per-handle state and takes no file argument.
            IntPtr str = NI_File_Name(MClient);
            return str != IntPtr.Zero ? Marshal.PtrToStringAnsi(str) : "";
        }
        //File_Size
        public int File_Size() { return NI_File_Size(MClient); }
        //File_Date
        public string File_Date()
        {
            // A zero pointer gives an empty string here as well.
            IntPtr str = NI_File_Date(MClient);
            return str != IntPtr.Zero ? Marshal.PtrToStringAnsi(str) : "";
        }
        //File_Time
        public string File_Time()
        {
            // A zero pointer gives an empty string here as well.
            IntPtr str = NI_File_Time(MClient);
            return str != IntPtr.Zero ? Marshal.PtrToStringAnsi(str) : "";
        }
        //File_Transf
        public int File_Transf() { return NI_File_Transf(MClient); }
        //Proc_State
        public int Proc_State() { return NI_Proc_State(MClient); }
        //GetFile
        public bool GetFile(int RemoteDir, string RemoteFile, string LocalName) {
            // The delegate is built and registered before the transfer starts, so progress reports
            // raised during the native call reach this instance; passing false marks it as a file
            // transfer.
            MyCallback = new ProgressCallback((IntPtr MC) => Progress_Callback(false));
            SetCSCallback(MClient, MyCallback);
            // Calls the private extern overload, not this method again, because MClient makes the
            // first argument an IntPtr.
            return GetFile(MClient, RemoteDir, RemoteFile, LocalName);
        }
        //SliceDownload
        public int SliceDownload(int RemoteDir, string RemoteFile, string LocalName)
        {
            // Same registration order as GetFile, with false passed to Progress_Callback; the
            // integer result comes back from native code unchanged.
            MyCallback = new ProgressCallback((IntPtr MC) => Progress_Callback(false));
            SetCSCallback(MClient, MyCallback);
            return NI_SliceDownload(MClient, RemoteDir, RemoteFile, LocalName);
        }
        //SendFile
        public bool SendFile(string LocalName, int RemoteDir, string RemoteName) {
            // Registers the progress delegate first so an upload reports through
            // Progress_Callback(false).
            MyCallback = new ProgressCallback((IntPtr MC) => Progress_Callback(false));
            SetCSCallback(MClient, MyCallback);
            return NI_SendFile(MClient, LocalName, RemoteDir, RemoteName);
        }
        //Exec
        public bool Exec(int Flags, string SrvCommand, string LocalInputFile, string LocalOutputFile)
        {
            // Passes true so the subclass can tell progress from a remote execution apart from
            // file transfers.
            MyCallback = new ProgressCallback((IntPtr MC) => Progress_Callback(true));
            SetCSCallback(MClient, MyCallback);
            // Resolves to the private extern Exec because the first argument is the IntPtr handle.
            return Exec(MClient, Flags, SrvCommand, LocalInputFile, LocalOutputFile);
        }
 
        //SetDebug
        public void SetDebug(string DebugFile) { NI_SetDebug(MClient, DebugFile); }
        //MD5FileSum
        public bool MD5FileSum(int RemoteDir, string RemoteFile) { return NI_MD5FileSum(MClient, RemoteDir, RemoteFile); }
        //ClientVer
        public string ClientVer()
        {
            IntPtr str = NI_ClientVer(MClient);
            return str != IntPtr.Zero ? Marshal.PtrToStringAnsi(str) : "";
        }

        /// <summary>
        /// Maps ids 1 to 8 to their prefix strings; any other value, including ID_DIR_SYNC (9) and
        /// 0, falls to the default and gives ":".
        /// </summary>
        public string StrRemoteDir(int RemoteDir)
        {
            switch (RemoteDir)
            {
                case ID_DIR_LOG:      return "LOG:";
                case ID_DIR_UPLOAD:   return "UPLOAD:";
                case ID_DIR_DOWNLOAD: return "DOWNLOAD:";
                case ID_DIR_ENVQ:     return "ENV:";
                case ID_DIR_SQL:      return "SQL:";
                case ID_DIR_USER_POBOX: return "POBOX:";
                case ID_DIR_USER_RUN:  return "RUN:";
                case ID_DIR_USER_MAIL: return "MAIL:";
                default:               return ":";
            }
 
        }
        /// <summary>
        /// Inverse of StrRemoteDir using exact, case-sensitive comparisons; any other string
        /// returns 0, which matches none of the ID_DIR constants, so ":" maps back to 0 rather than
        /// to ID_DIR_SYNC.
        /// </summary>
        public int IntRemoteDir(string dir)
        {
            if (dir == "LOG:") return ID_DIR_LOG;
            if (dir == "UPLOAD:") return ID_DIR_UPLOAD;
            if (dir == "DOWNLOAD:") return ID_DIR_DOWNLOAD;
            if (dir == "ENV:") return ID_DIR_ENVQ;
            if (dir == "SQL:") return ID_DIR_SQL;
            if (dir == "POBOX:") return ID_DIR_USER_POBOX;
            if (dir == "RUN:") return ID_DIR_USER_RUN;
            if (dir == "MAIL:") return ID_DIR_USER_MAIL;

            return 0;
        }

        /// <summary>
        /// Fetches the remote local time and parses it into a DateTime, falling back to this
        /// machine's current local time when the native request fails or leaves an empty response.
        /// </summary>
        public System.DateTime GetDateTime()
        {
            DateTime dt;
            // Response is read only after NI_RemoteDateTime returns true; on false the empty
            // string chooses the fallback branch.
            string resp = NI_RemoteDateTime(MClient) ? Response() : "";
            if (resp.Length > 0)
            {
                // Expects at least 14 leading digits laid out as year (4), month, day, hour,
                // minute and second (2 each); a shorter response makes Substring throw, and
                // non-digit text makes Convert.ToInt32 throw.
                int yy = Convert.ToInt32(resp.Substring(0, 4));
                int mm = Convert.ToInt32(resp.Substring(4, 2));
                int dd = Convert.ToInt32(resp.Substring(6, 2));

                int hh = Convert.ToInt32(resp.Substring(8, 2));
                int mn = Convert.ToInt32(resp.Substring(10, 2));
                int ss = Convert.ToInt32(resp.Substring(12, 2));

                // The DateTime constructor throws for out-of-range parts such as month 13, and the
                // result's Kind is Unspecified.
                dt = new DateTime(yy, mm, dd, hh, mn, ss);
            }
            else
            {
                dt = System.DateTime.Now;
            }

            return dt;
        }

        /// <summary>
        /// Cdecl tells the marshaller how native code will call the function pointer made from this
        /// delegate.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void ProgressCallback(IntPtr MClient);
  }
    //////////////////////
    public class Ldx_LandixUtil
    {
        /// <summary>
        /// Points at the same native library as LandixLMMC; none of these helpers needs a client
        /// handle.
        /// </summary>
        private const string dllname = "lmmcwrp.so";
        [DllImport(dllname, EntryPoint = "passwdcrypt", CharSet = CharSet.Ansi)]
        private static extern IntPtr NI_PasswdCrypt(string CleanPassword);
        public string PasswdCrypt(string CleanPassword)
        {
            // The returned pointer is copied and not freed here, unlike StrUTF8ToPC1252 below,
            // which releases its buffer.
            IntPtr str = NI_PasswdCrypt(CleanPassword);
            return str != IntPtr.Zero ? Marshal.PtrToStringAnsi(str) : "";
        }
        [DllImport(dllname, EntryPoint = "passwdcmp", CharSet = CharSet.Ansi)]
        private static extern bool NI_PasswdCryptCmp(string CleanPassword, string CryptPassword);
        public bool PasswdCryptCmp(string CleanPassword, string CryptPassword)
        {
            // Passes both strings straight to native code and returns its result without changes.
            return NI_PasswdCryptCmp(CleanPassword, CryptPassword);
        }

        [DllImport(dllname, EntryPoint = "StrCRC32", CharSet = CharSet.Ansi)]
        private static extern uint NI_StrCRC32(string Str);
        /// <summary>
        /// Returns the native 32-bit unsigned checksum of the string, marshalled to ANSI first.
        /// </summary>
        public uint StrCRC32(string Str)
        {
            return NI_StrCRC32(Str);
        }

 		/// <summary>
 		/// Public extern with no wrapper, so callers reach the native function directly.
 		/// </summary>
 		[DllImport(dllname, EntryPoint = "mystrlen", CharSet = CharSet.Ansi)]
	    public static extern int StrLength (string Str);

        /// <summary>
        /// Releases a string buffer returned by native code; used only by StrUTF8ToPC1252.
        /// </summary>
        [DllImport(dllname, EntryPoint = "StrFree", CharSet = CharSet.Ansi)]
        private static extern void NI_StrFree(IntPtr Str);
        [DllImport(dllname, EntryPoint = "StrUTF8ToPC1252", CharSet = CharSet.Ansi)]
        private static extern IntPtr _StrUTF8ToPC1252(string Str);
        public string StrUTF8ToPC1252(string Str)
        {
            // The input goes through ANSI marshalling on the way in, because the DllImport uses
            // CharSet.Ansi.
            IntPtr myret = _StrUTF8ToPC1252(Str);
            // The text must be copied into a managed string before NI_StrFree, since the pointer
            // is no longer valid after the buffer is freed.
            string RetVal = myret != IntPtr.Zero? Marshal.PtrToStringAnsi(myret) : "";
            // The free runs only for a non-zero pointer, so an empty result never reaches the
            // native free call.
            if (myret != IntPtr.Zero)
                NI_StrFree(myret);
            return RetVal;
        }
        
		/// <summary>
		/// Public extern with no arguments and no wrapper.
		/// </summary>
		[DllImport(dllname, EntryPoint = "syncfs", CharSet = CharSet.Ansi)] public static extern void SyncFS();
    }
//////////////////////

public abstract class LandixZFX
{
        private const string dllname = "lmmcwrp.so";
        /// <summary>
        /// Single-character record identifiers, '0' to '5' for pack and file records and '9' for
        /// the pack end.
        /// </summary>
        public const char LMMRecID_PackStart = '0';
        public const char LMMRecID_FileStart = '1';
        public const char LMMRecID_FileIndexs = '2';
        public const char LMMRecID_FileFields = '3';
        public const char LMMRecID_FileRecord = '4';
        public const char LMMRecID_FileEnd = '5';
        public const char LMMRecID_PackEnd = '9';

        /// <summary>
        /// Import and export handles are independent, so one import and one export can be open at
        /// once on the same instance.
        /// </summary>
        private IntPtr impZFX;
        private IntPtr expZFX;
        
        /// <summary>
        /// The open call takes a callback argument, but Import_Open passes null; Import registers
        /// the real delegate later.
        /// </summary>
        [DllImport(dllname, EntryPoint = "CSZFX_Import_Open", CharSet = CharSet.Ansi)] private static extern IntPtr NI_Import_Open(string DBFileName, string DebugFileName, ProgressCallback FunCallback);
        [DllImport(dllname, EntryPoint = "CSZFX_SetCSCallback", CharSet = CharSet.Ansi)] private static extern void NI_SetCSCallback(IntPtr hwZFX, ProgressCallback FunCallback);
        [DllImport(dllname, EntryPoint = "ZFX_Import", CharSet = CharSet.Ansi)] private static extern bool NI_Import(IntPtr hwZFX, string strZFXFileName);
        [DllImport(dllname, EntryPoint = "CSZFX_Import_Table", CharSet = CharSet.Ansi)] private static extern IntPtr NI_Import_Table(IntPtr hwZFX);
        [DllImport(dllname, EntryPoint = "CSZFX_Import_Records", CharSet = CharSet.Ansi)] private static extern int NI_Import_Records(IntPtr hwZFX);
        [DllImport(dllname, EntryPoint = "CSZFX_Import_Proc_State", CharSet = CharSet.Ansi)] private static extern char NI_Import_Proc_State(IntPtr hwZFX);
        [DllImport(dllname, EntryPoint = "ZFX_Import_Close", CharSet = CharSet.Ansi)] private static extern void NI_Import_Close(IntPtr hwZFX);
        [DllImport(dllname, EntryPoint = "CSZFX_Export_Open", CharSet = CharSet.Ansi)] private static extern IntPtr NI_Export_Open(string ZFXFileName, string DBFileName);
        [DllImport(dllname, EntryPoint = "CSZFX_Export_Attach_Table", CharSet = CharSet.Ansi)] private static extern bool NI_Export_Attach_Table(IntPtr hwZFX, string TableName, string Where, string DictTableName);
        [DllImport(dllname, EntryPoint = "CSZFX_Export_Close", CharSet = CharSet.Ansi)] private static extern void NI_Export_Close(IntPtr hwZFX);
        [DllImport(dllname, EntryPoint = "zfxidentify", CharSet = CharSet.Ansi)] private static extern bool NI_Identify(string FileName);

        /// <summary>
        /// Called with no arguments; the native ZFX handle the callback receives is dropped by the
        /// lambda in Import.
        /// </summary>
        public abstract void Progress_Callback();

 
        /// <summary>
        /// Keeps the registered import delegate reachable for as long as native code might call it.
        /// </summary>
        ProgressCallback MyCallback;
        public LandixZFX()
        {
            // Both handles start at zero, so calls made before the matching Open pass a zero
            // handle to native code.
            impZFX = IntPtr.Zero;
            expZFX = IntPtr.Zero;
        }
        public bool Import_Open(string DBFileName, string DebugFileName)
        {
            // Success is judged only by a non-zero handle; the handle replaces any earlier import
            // handle without closing it.
            impZFX = NI_Import_Open(DBFileName, DebugFileName, null);
            return impZFX != IntPtr.Zero;
        }
        public bool Import(string strZFXFileName)
        {
           	// A new delegate is created on every Import call and kept in MyCallback before being
           	// registered, so the newest one stays alive.
           	MyCallback = new ProgressCallback((IntPtr ZFX) => Progress_Callback());

			// Registration must come before NI_Import, since the import's progress reports go
			// through whatever callback the handle holds.
			NI_SetCSCallback(impZFX, MyCallback);
            return NI_Import(impZFX, strZFXFileName);
        }
        public string Import_Table()
        {
            // A zero pointer becomes an empty string; otherwise the native text is copied without
            // being freed.
            IntPtr str = NI_Import_Table(impZFX);
            return str != IntPtr.Zero ? Marshal.PtrToStringAnsi(str) : "";
        }
        /// <summary>
        /// Both read state from the current import handle and take no other arguments.
        /// </summary>
        public int Import_Records() { return NI_Import_Records(impZFX); }
        public char Import_Proc_State() { return NI_Import_Proc_State(impZFX); }
        public void Import_Close() 
        { 
            // The handle is reset after closing, so later import calls pass zero rather than the
            // closed handle.
            NI_Import_Close(impZFX); 
            impZFX = IntPtr.Zero;
        }
 
        public bool Export_Open(string ZFXFileName, string DBFileName)
        {
            // Like Import_Open, a non-zero handle means success, and any earlier export handle is
            // overwritten without a close.
            expZFX = NI_Export_Open(ZFXFileName, DBFileName);
            return expZFX != IntPtr.Zero;
        }
        /// <summary>
        /// Uses the handle from Export_Open; the three strings are passed to native code as they
        /// are.
        /// </summary>
        public bool Export_Attach_Table(string TableName, string Where, string DictTableName) { return NI_Export_Attach_Table(expZFX, TableName, Where, DictTableName); }
        public void Export_Close() 
        { 
            // Clearing expZFX after the close means a second Export_Close passes zero, not the
            // freed handle.
            NI_Export_Close(expZFX);
            expZFX = IntPtr.Zero;
        }
 
        /// <summary>
        /// Static and handle-free, so it can be called without creating a subclass instance.
        /// </summary>
        public static bool Identify(string FileName) { return NI_Identify(FileName); }

        /// <summary>
        /// The same Cdecl convention as the client's delegate, for the function pointer native ZFX
        /// code calls during import.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void ProgressCallback(IntPtr hwZFX);
    }
}
