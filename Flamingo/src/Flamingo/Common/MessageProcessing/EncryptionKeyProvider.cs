/*
 * Fetches and caches an encryption key for each e164 number, sending one request through the
 * message queue and letting concurrent callers share its result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flamingo.Common.Systems;

namespace Flamingo.Common.MessageProcessing
{
	public class EncryptionKeyProvider
	{
		private readonly MessageQueue _messageQueue;
		private readonly MessagesSystem _messagesSystem;
		private readonly Dictionary<string, TaskCompletionSource<string>> _tasks = new Dictionary<string, TaskCompletionSource<string>>();


		public EncryptionKeyProvider(MessageQueue queue, MessagesSystem messagesSystem)
		{
			_messageQueue = queue;
			_messagesSystem = messagesSystem;
		}


		public async Task<string> Get(string e164)
		{
			TaskCompletionSource<string> task;

			bool hasTask = _tasks.TryGetValue(e164, out task);
			if (!hasTask)
			{
				task = new TaskCompletionSource<string>();
				// Stored before the await so other callers for the same number wait on this
				// request instead of sending another.
				_tasks[e164] = task;

				try
				{
					string key = await _messageQueue.Send(token => _messagesSystem.GetEncryptionKey(e164, token));
					task.SetResult(key);
				}
				catch (OperationCanceledException)
				{
					task.SetCanceled();
					// Failed entries are dropped so a later call retries; successful keys stay
					// cached indefinitely.
					_tasks.Remove(e164);
				}
				catch (Exception ex)
				{
					task.SetException(ex);
					_tasks.Remove(e164);
				}
			}

			return await task.Task;
		}
	}
}
