/*
 * Sends the current session's messaging requests to the messaging API and turns the replies into
 * plain results. Each method builds a request stamped with the SessionId read from the shared
 * ISession at call time. It awaits the matching MessagingApiService call through
 * ServiceUtils.WrapException. GetAllMessagesAsync flattens the per-phone message groups into one
 * list and returns it with the server's timestamp string. The other methods either return
 * Unit.Nothing once the call completes or pull one field from the response.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Flamingo.Common.Utils;
using Tango.API.Messaging.Data;

namespace Flamingo.Common.Services.Messaging
{
	/// <summary>
	/// This class responsible for handling messages
	/// </summary>
	public class MessagingService
	{
		/// <summary>
		/// SessionId is read from this object on every call, so each request carries the session's
		/// value at that moment.
		/// </summary>
		private readonly ISession _session;
		private readonly Network.Services.MessagingApiService _messagingService;

		public MessagingService(ISession session, Network.Services.MessagingApiService messagingService)
		{
			_session = session;
			_messagingService = messagingService;
		}

		/// <summary>
		/// Send message
		/// </summary>
		public async Task<Unit> SendMessageAsync(string phone, string text, CancellationToken cancellationToken = new CancellationToken())
		{
			var request = new SendMessagesRequest
			{
				Session = _session.SessionId,
				MessageText = text,
				PhoneNumber = phone
			};

			// Awaiting here means a failed send surfaces before Unit.Nothing is returned.
			// ConfigureAwait(false) lets the rest of the method run without returning to the
			// caller's context.
			await _messagingService.SendMessage(request)
				.WrapException(ServiceUtils.WrapException)
				.ConfigureAwait(continueOnCapturedContext: false);
			
			return Unit.Nothing;
		}

		/// <summary>
		/// Saves encryption key to server
		/// </summary>
		public async Task<bool> SaveEncryptionKey(string key, CancellationToken cancellationToken = new CancellationToken())
		{
			var request = new SaveMessageEncryptionKeyRequest
			{
				Session = _session.SessionId,
				Key = key
			};

			var result = await _messagingService.SaveEncryptionKey(request)
				.WrapException(ServiceUtils.WrapException)
				.ConfigureAwait(continueOnCapturedContext: false);

			// Success is nullable, so a response without a value is reported as false.
			return result.Success ?? false;
		}

		/// <summary>
		/// Gets encryption key for the given phone
		/// </summary>
		public async Task<string> GetEncryptionKey(string phone, CancellationToken cancellationToken = new CancellationToken())
		{
			var request = new GetMessageEncryptionKeyRequest
			{
				Session = _session.SessionId,
				Phone = phone
			};

			var result = await _messagingService.GetEncryptionKey(request)
				.WrapException(ServiceUtils.WrapException)
				.ConfigureAwait(continueOnCapturedContext: false);

			// The key is passed back exactly as received, including null if the response has none.
			return result.Key;
		}

		/// <summary>
		/// Gets all messages
		/// </summary>
		public async Task<Tuple<List<Data.BL.IncomingMessage>,string>> GetAllMessagesAsync(CancellationToken cancellationToken = new CancellationToken())
		{
			BaseRequest request = new BaseRequest() { Session = _session.SessionId, };
			var result =
				await
					_messagingService.GetAllMessages(request)
						.WrapException(ServiceUtils.WrapException)
						.ConfigureAwait(continueOnCapturedContext: false);

			// Callers must handle a null result here, which differs from an empty list.
			if (result.Messages == null)
			{
				return null;
			}

			var messages = new List<Data.BL.IncomingMessage>();
			// The groups are flattened in server order; two phones with 3 and 2 messages give one
			// list of 5 entries.
			for (int i = 0; i < result.Messages.Count; i++)
			{
				var messagesFromPhone = result.Messages[i];
				for (var j = 0; j < messagesFromPhone.Messages.Count; j++)
				{

					var tangoMessage = messagesFromPhone.Messages[j];
					// long.Parse throws on a non-numeric phone, and nothing catches it here, so
					// one bad entry aborts the whole batch.
					var phone = long.Parse(messagesFromPhone.Phone);
					// The Datetime string must parse as a long before StringUtils.FromUnixTime
					// converts it.
					var date = StringUtils.FromUnixTime(long.Parse(tangoMessage.Datetime));
					// Any non-empty Type marks the message as a notification; a null or empty Type
					// means a plain message.
					bool isNotification = !string.IsNullOrEmpty(tangoMessage.Type);

					messages.Add(new Data.BL.IncomingMessage(tangoMessage.Text, phone, date, isNotification));
				}
			}

			// The server timestamp string is returned unchanged next to the list.
			return new Tuple<List<Data.BL.IncomingMessage>, string>(messages, result.Timestamp);
		}


		/// <summary>
		/// Remove old messages
		/// </summary>
		public async Task<Unit> RemoveMessages(string timestamp)
		{	
			// Unlike the other methods, this one takes no cancellation token.
			var request = new RemoveMessagesRequest
			{
				Session = _session.SessionId,
				Timestamp = timestamp
			};

			await _messagingService.RemoveMessages(request)
				.WrapException(ServiceUtils.WrapException)
				.ConfigureAwait(continueOnCapturedContext: false);

			return Unit.Nothing;
		}
	}
}
