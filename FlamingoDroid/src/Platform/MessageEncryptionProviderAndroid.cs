/*
 * RSA with PKCS#1 v1.5 padding. CreateKeyPair returns both keys as base64 of their PKCS#1
 * encodings. Encrypt cuts the UTF-8 text into chunks of MAX_MESSAGE_SIZE bytes and joins each
 * chunk's ciphertext. Decrypt cuts the data into ENCRYPTED_BLOCK_SIZE blocks and decrypts them
 * with the private key stored in settings.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using Flamingo.Common.MessageProcessing;
using Flamingo.Common.Settings;

namespace Flamingo.Droid.Platform
{
	/// <summary>
	/// Keys are base64 PKCS#1 blobs; a message is the base64 of its encrypted blocks.
	/// </summary>
	public class MessageEncryptionProviderAndroid : MessageEncryptionProvider
	{
		public MessageEncryptionProviderAndroid (AppSettings settings) : base (settings)
		{
		}

		/// <summary>
		/// Item1 is the public key, Item2 the private one.
		/// </summary>
		public override Tuple<string, string> CreateKeyPair ()
		{
			using (var rsa = RSA.Create (KEY_SIZE))
			{
				return Tuple.Create (Convert.ToBase64String (rsa.ExportRSAPublicKey ()), Convert.ToBase64String (rsa.ExportRSAPrivateKey ()));
			}
		}

		public override string Encrypt (string publicKey, string message)
		{
			using (var rsa = RSA.Create ())
			{
				rsa.ImportRSAPublicKey (Convert.FromBase64String (publicKey), out _);
				// The input is chunked because PKCS#1 v1.5 limits plaintext to the key length in
				// bytes minus 11. A chunk may end inside a multi-byte character, because the
				// decrypted bytes are joined before decoding.
				var parts = ByteUtils.DevideByteArray (Encoding.UTF8.GetBytes (message), MAX_MESSAGE_SIZE);
				return Convert.ToBase64String (parts.SelectMany (p => rsa.Encrypt (p, RSAEncryptionPadding.Pkcs1)).ToArray ());
			}
		}

		public override string Decrypt (string encodedMessage)
		{
			using (var rsa = RSA.Create ())
			{
				rsa.ImportRSAPrivateKey (Convert.FromBase64String (Settings.PrivateCryptographicKey), out _);
				var data = Convert.FromBase64String (encodedMessage);
				// Each ciphertext block is as long as the key in bytes, so ENCRYPTED_BLOCK_SIZE
				// has to equal KEY_SIZE / 8.
				var parts = ByteUtils.DevideByteArray (data, ENCRYPTED_BLOCK_SIZE);
				return Encoding.UTF8.GetString (parts.SelectMany (p => rsa.Decrypt (p, RSAEncryptionPadding.Pkcs1)).ToArray ());
			}
		}
	}
}
