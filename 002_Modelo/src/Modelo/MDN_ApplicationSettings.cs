/*
 * Wraps an ISharedPreferences store and exposes typed properties for login state. Each getter
 * reads directly from the store. Each setter writes one key and commits at once. The two flag
 * setters and the user-name setter remove the key instead of storing false, null or empty. The
 * password property round-trips through Crypt and Decrypt, which use DES and Base64.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using Android.Content;
using Android.Content.Res;

namespace Modelo {
	public class MDN_ApplicationSettings {
		private ISharedPreferences settings;
		/// <summary>
		/// Stored false and an absent key read the same, since the getter defaults to false and the
		/// setter removes the key on false.
		/// </summary>
		public bool IdfAutoLogin {
			get { return settings.GetBoolean("IdfAutoLogin", false); }
			set {
				ISharedPreferencesEditor editor = settings.Edit();
				if(value == false) editor.Remove("IdfAutoLogin");
				else editor.PutBoolean("IdfAutoLogin", value);
				editor.Commit();
			}
		}
		public bool IdfRecuperada {
			get { return settings.GetBoolean("IdfRecuperada", false); }
			set {
				ISharedPreferencesEditor editor = settings.Edit();
				if(value == false) editor.Remove("IdfRecuperada");
				else editor.PutBoolean("IdfRecuperada", value);
				editor.Commit();
			}
		}
		/// <summary>
		/// Setting "" removes the key, so reading it back gives null rather than an empty string.
		/// </summary>
		public string LastLoginUserName {
			get { return settings.GetString("LastLoginUserName", null); }
			set {
				ISharedPreferencesEditor editor = settings.Edit();
				if(String.IsNullOrEmpty(value)) editor.Remove("LastLoginUserName");
				else editor.PutString("LastLoginUserName", value);
				editor.Commit();
			}
		}
		public string LastLoginPassword {
			// An absent key gives null, because Decrypt returns null for null or empty input.
			get { return Decrypt(settings.GetString("LastLoginPassword", null), "CHANGEME"); }
			set {
				ISharedPreferencesEditor editor = settings.Edit();
				if(String.IsNullOrEmpty(value)) editor.Remove("LastLoginPassword");
				else editor.PutString("LastLoginPassword", Crypt(value, "CHANGEME"));
				editor.Commit();
			}
		}
		
		public MDN_ApplicationSettings(ISharedPreferences appSettings) {
			settings = appSettings;
		}
		
		/// <summary>
		/// Encrypts the UTF-8 text with DES, using the password's ASCII bytes as both key and IV.
		/// The password must give exactly 8 bytes, or the Key setter throws. Null or empty text
		/// returns null.
		/// </summary>
		public static string Crypt(string text, string password) {
			string result = null;
			if(!String.IsNullOrEmpty(text)) {
				byte[] input = Encoding.UTF8.GetBytes(text);
				SymmetricAlgorithm sa = DES.Create();
				sa.Key = Encoding.ASCII.GetBytes(password);
				sa.IV = sa.Key;
				using(MemoryStream memoryStream = new MemoryStream()) { // to mem
					// The CryptoStream is disposed before ToArray so its final padded block is
					// flushed; ToArray still works on the closed MemoryStream.
					using(CryptoStream cryptoStream = new CryptoStream(memoryStream, sa.CreateEncryptor(), CryptoStreamMode.Write)) {
						cryptoStream.Write(input, 0, input.Length);
					}
					result = Convert.ToBase64String(memoryStream.ToArray());
				}
			}
			return result;
		}
		
		public static string Decrypt(string text, string password) {
			string result = null;
			if(!String.IsNullOrEmpty(text)) {
				// Malformed Base64 throws FormatException and a mismatched key or padding throws
				// CryptographicException; neither is caught here, so LastLoginPassword's getter
				// passes them on.
				byte[] input = Convert.FromBase64String(text);
				SymmetricAlgorithm sa = DES.Create();
				sa.Key = Encoding.ASCII.GetBytes(password);
				sa.IV = sa.Key;
				using(MemoryStream memoryStream = new MemoryStream(input)) {
					using (CryptoStream cryptoStream = new CryptoStream(memoryStream, sa.CreateDecryptor(), CryptoStreamMode.Read)) {
						using(StreamReader reader = new StreamReader(cryptoStream, Encoding.UTF8)) {
							result = reader.ReadToEnd();
						}
					}
				}
			}
			return result;
		}
	}
}
