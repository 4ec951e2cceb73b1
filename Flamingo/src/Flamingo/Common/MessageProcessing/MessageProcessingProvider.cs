using System.Threading.Tasks;
using Flamingo.Common.Services.Messaging;

namespace Flamingo.Common.MessageProcessing
{
	/// <summary>
	/// Sends through the message queue, so a send that fails is retried in order.
	/// </summary>
	public class MessageProcessingProvider : IMessageProcessingProvider
	{
		private readonly MessageQueue _queue;
		private readonly MessagingService _messagingService;
		private readonly EncryptionKeyProvider _keyProvider;
		private readonly MessageEncryptionProvider _encryptionProvider;

		public MessageProcessingProvider(MessageQueue queue, MessagingService messagingService,
			EncryptionKeyProvider keyProvider, MessageEncryptionProvider encryptionProvider)
		{
			_queue = queue;
			_messagingService = messagingService;
			_keyProvider = keyProvider;
			_encryptionProvider = encryptionProvider;
		}

		public void SendMessage(string phone, string text)
		{
			_queue.Send(token => _messagingService.SendMessageAsync(phone, text, token));
		}

		/// <summary>
		/// The key is fetched before queueing: a queued task that awaits another queued task never
		/// ends. Without a key nothing is sent.
		/// </summary>
		public void SendMessageEncrypted(string phone, string text)
		{
			_keyProvider.Get(phone).ContinueWith(key =>
				SendMessage(phone, _encryptionProvider.Encrypt(key.Result, text)),
				TaskContinuationOptions.OnlyOnRanToCompletion);
		}
	}
}
