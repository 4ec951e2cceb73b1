using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flamingo.Common.Facades;
using Flamingo.Common.MessageProcessing;
using Flamingo.Common.Notifications;
using Flamingo.Common.Services.Messaging;
using Flamingo.Common.Settings;
using Flamingo.Data.BL;
using Flamingo.Data.DAL;

namespace Flamingo.Common.Systems
{
	/// <summary>
	/// Keeps the user's key pair, fetches other users' public keys, and downloads, decrypts and
	/// stores the incoming messages.
	/// </summary>
	public class MessagesSystem
	{
		private readonly MessagingService _messagingService;
		private readonly RequestFacade _requestFacade;
		private readonly AppSettings _settings;
		private readonly MessageEncryptionProvider _encryptionProvider;
		private readonly DataProvider _dataProvider;
		private readonly RelationshipSystem _relationshipSystem;
		private readonly ILocalNotificationProvider _notificationProvider;

		public event Action MessagesUpdated = () => { };

		public MessagesSystem(MessagingService messagingService, RequestFacade requestFacade, AppSettings settings,
			MessageEncryptionProvider encryptionProvider, DataProvider dataProvider, RelationshipSystem relationshipSystem,
			ILocalNotificationProvider notificationProvider)
		{
			_messagingService = messagingService;
			_requestFacade = requestFacade;
			_settings = settings;
			_encryptionProvider = encryptionProvider;
			_dataProvider = dataProvider;
			_relationshipSystem = relationshipSystem;
			_notificationProvider = notificationProvider;
		}

		/// <summary>
		/// Makes a new pair (Item1 public, Item2 private key); the private key is kept only once the
		/// server has saved the public one.
		/// </summary>
		public async Task<bool> CreateCryptographicKeyPair(CancellationToken cancellationToken)
		{
			var keyPair = _encryptionProvider.CreateKeyPair();
			var saved = await _requestFacade.Execute(() => _messagingService.SaveEncryptionKey(keyPair.Item1, cancellationToken), cancellationToken);
			if (saved)
			{
				_settings.PrivateCryptographicKey = keyPair.Item2;
			}
			return saved;
		}

		public Task<string> GetEncryptionKey(string e164, CancellationToken cancellationToken)
		{
			return _requestFacade.Execute(() => _messagingService.GetEncryptionKey(e164, cancellationToken), cancellationToken);
		}

		/// <summary>
		/// Stores the pending messages, then removes them from the server up to the timestamp it gave.
		/// </summary>
		public async Task LoadMessages()
		{
			var result = await _requestFacade.Execute(() => _messagingService.GetAllMessagesAsync(), CancellationToken.None);
			if (result == null || result.Item1.Count == 0)
			{
				return;
			}

			var messages = result.Item1
				.Select(m => m.Notification ? m : new IncomingMessage(Decrypt(m.Message), m.From, m.Time, false))
				.ToList();
			_dataProvider.SaveMessages(messages);

			var phones = messages.Select(m => m.From).Distinct().ToList();
			var e164s = phones.Select(p => p.ToString()).ToList();
			_relationshipSystem.CheckUnknownFlamingoFriends(phones);
			_relationshipSystem.UpdateUsageStatistics(e164s);
			_notificationProvider.PresentIncomingMessageNotification(e164s);
			MessagesUpdated();

			await _requestFacade.Execute(() => _messagingService.RemoveMessages(result.Item2), CancellationToken.None);
		}

		/// <summary>
		/// A text that does not decrypt is kept as it was sent.
		/// </summary>
		private string Decrypt(string text)
		{
			try
			{
				return _encryptionProvider.Decrypt(text);
			}
			catch (Exception)
			{
				return text;
			}
		}
	}
}
