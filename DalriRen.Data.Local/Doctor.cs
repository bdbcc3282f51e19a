using System;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto;
using DalriRen.Common.Helpers;

namespace DalriRen.Data.Local
{
	/// <summary>
	/// Singleton that encrypts and decrypts text with AES-GCM under a key and nonce fixed at
	/// construction. Creation is not locked, so two threads on first use can each build an
	/// instance.
	/// </summary>
	internal class Doctor
	{

		private static Doctor instance;
		private readonly string keyText = "<KEY_PLACEHOLDER>";
		private readonly string nonceText = "<NONCE_PLACEHOLDER>";

		private Doctor()
		{
			Key = HexToByte(keyText.ToHex(32));
			Nonce = HexToByte(nonceText.ToHex(32));
		}

		internal static Doctor Instance
		{
			get
			{
				if (instance == null) { instance = new Doctor(); }
				return instance;
			}
		}

		private byte[] Key { get; set; }
		private byte[] Nonce { get; set; }

		public string Decrypt(string text)
		{
			try
			{
				byte[] bytes = Convert.FromBase64String(text);
				byte[] output = GetOutputBytes(bytes, false);

				// Trailing CR, LF and NUL characters are stripped from the decrypted text, so a
				// value that really ends in them does not round-trip exactly.
				return Encoding.UTF8.GetString(output).TrimEnd("\r\n\0".ToCharArray());
			}
			catch { }

			// Null or invalid Base64 input, or a failed tag check, all end here as an empty
			// string.
			return "";
		}

		public string Encrypt(string text)
		{
			try
			{
				var bytes = Encoding.UTF8.GetBytes(text);
				// The output is the ciphertext followed by the 16-byte tag, Base64-encoded. Any
				// failure returns an empty string instead of throwing.
				return Convert.ToBase64String(GetOutputBytes(bytes, true), Base64FormattingOptions.None);
			}
			catch { }

			return "";
		}

		private static byte[] HexToByte(string hexStr)
		{
			byte[] fBytes = new byte[hexStr.Length / 2];
			for (int i = 0; i < hexStr.Length / 2; i++)
			{
				byte firstNibble = byte.Parse(hexStr.Substring(2 * i, 1), System.Globalization.NumberStyles.HexNumber);
				byte secondNibble = byte.Parse(hexStr.Substring(2 * i + 1, 1), System.Globalization.NumberStyles.HexNumber);
				// Each pair of hex digits becomes one byte: "a1" gives (10 << 4) | 1 = 161. An odd
				// trailing digit is ignored.
				fBytes[i] = (byte)(secondNibble | (firstNibble << 4));
			}
			return fBytes;
		}

		/// <summary>
		/// A new cipher is built for every call because GCM state cannot be reused after DoFinal.
		/// </summary>
		private byte[] GetOutputBytes(byte[] bytes, bool forEncryption)
		{
			var gcm = new GcmBlockCipher(new AesEngine());
			var parameters = new AeadParameters(new KeyParameter(Key), 128, Nonce);
			gcm.Init(forEncryption, parameters); // true = encrypt, false = decrypt
			// With a 128-bit tag the buffer is 16 bytes longer than the input when encrypting and
			// 16 bytes shorter when decrypting.
			var buffer = new byte[gcm.GetOutputSize(bytes.Length)];
			int len = gcm.ProcessBytes(bytes, 0, bytes.Length, buffer, 0);
			// When decrypting, this verifies the tag and throws if the data or tag was altered;
			// callers turn that into an empty string.
			gcm.DoFinal(buffer, len);

			return buffer;
		}
	}
}
