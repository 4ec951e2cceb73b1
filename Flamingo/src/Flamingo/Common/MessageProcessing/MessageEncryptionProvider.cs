/*
 * Abstract base for message encryption: each subclass creates a key pair, encrypts a message with
 * a given public key and decrypts, with the app settings held for its use.
 */
using Flamingo.Common.Settings;
using System;

namespace Flamingo.Common.MessageProcessing
{
    public abstract class MessageEncryptionProvider
    {
        public const int KEY_SIZE = 1024;
        public const int MAX_MESSAGE_SIZE = 116;
        public const int ENCRYPTED_BLOCK_SIZE = 128;
        protected readonly AppSettings Settings;

        public MessageEncryptionProvider(AppSettings settings)
        {
            Settings = settings;
        }

        public abstract Tuple<string, string> CreateKeyPair();

        public abstract string Decrypt(string encodedMessage);

        /// <summary>
        /// The public key is passed on each call, so one instance can encrypt for many recipients.
        /// </summary>
        public abstract string Encrypt(string publicKey, string message);
    }
}
