/*
 * Runs submitted asynchronous work one item at a time, in the order it was sent, on a background
 * loop that Start launches. Send wraps the delegate in a MessageTask and returns that task's
 * completion-source task to the caller. The queue and a manual-reset event are shared with the
 * loop under a lock on the queue, and the event stays signalled while items wait. The loop repeats
 * an item until it runs without an exception, logging in through the auth facade after a
 * SessionLostException and waiting one second after other failures. Stop cancels the loop's token
 * and cancels every waiting caller task.
 */
using Flamingo.Common.Facades;
using Flamingo.Common.Services.Auth;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;


namespace Flamingo.Common.MessageProcessing
{
	public class MessageQueue
	{
		#region Internal Classes


		/// <summary>
		/// Lets one queue hold tasks with different result types.
		/// </summary>
		private interface IMessageTask
		{
			Task Execute(CancellationToken cancellationToken);
			void Cancel();
		}

		private class MessageTask<T> : IMessageTask
		{
			private readonly Func<CancellationToken, Task<T>> _func;
			private readonly TaskCompletionSource<T> _completionSource = new TaskCompletionSource<T>();

			public Task<T> Task { get { return _completionSource.Task; } }

			public MessageTask(Func<CancellationToken, Task<T>> func)
			{
				_func = func;
			}

			/// <summary>
			/// Any exception other than cancellation leaves the caller's task pending and reaches
			/// Run, which calls Execute again, so the delegate is invoked anew on each retry.
			/// </summary>
			public async Task Execute(CancellationToken cancellationToken)
			{
				var task = _func(cancellationToken);
				try
				{
					var result = await task;
					_completionSource.SetResult(result);
				}
				catch (OperationCanceledException)
				{
					_completionSource.SetCanceled();
				}
			}

			public void Cancel()
			{
				_completionSource.SetCanceled();
			}
		}


		#endregion

		/// <summary>
		/// Milliseconds to wait before a retry.
		/// </summary>
		private const int RetryingTimeout = 1000;

		private readonly AuthFacade _authFacade;
		private CancellationTokenSource _stopRequest;

		/// <summary>
		/// Run blocks on this event. Send sets it, and Run and Stop reset it once the queue is
		/// empty.
		/// </summary>
		private readonly ManualResetEvent _event = new ManualResetEvent(false);
		private readonly Queue<IMessageTask> _queue = new Queue<IMessageTask>();


		public MessageQueue(AuthFacade authFacade)
		{
			_authFacade = authFacade;
		}

		public void Start()
		{
			_stopRequest = new CancellationTokenSource();
			Task.Run(() => Run(_stopRequest.Token));
		}

		public void Stop()
		{
			// Cancelling before taking the lock means the loop's check under the same lock sees
			// the request and exits instead of dequeuing from the emptied queue.
			_stopRequest.Cancel();

			lock (_queue)
			{
				while (_queue.Count > 0)
				{
					var messageTask = _queue.Dequeue();
					messageTask.Cancel();
				}

				_event.Reset();
			}
		}

		public Task<T> Send<T>(Func<CancellationToken, Task<T>> func)
		{
			var messageTask = new MessageTask<T>(func);

			lock (_queue)
			{
				_queue.Enqueue(messageTask);
				// Setting the event inside the lock keeps it in step with the count that Run
				// checks before resetting it.
				_event.Set();
			}

			return messageTask.Task;
		}

		private async void Run(CancellationToken cancellationToken)
		{
			while (!cancellationToken.IsCancellationRequested)
			{
				_event.WaitOne();

				IMessageTask messageTask;
				lock (_queue)
				{
					// Checked under the lock, as Stop empties the queue after cancelling.
					if (cancellationToken.IsCancellationRequested)
					{
						break;
					}

					messageTask = _queue.Dequeue();

					// The event is reset only after the last item is taken, so the next WaitOne
					// returns at once while more items remain.
					if (_queue.Count == 0)
					{
						_event.Reset();
					}
				}

				bool completed;

				// Later items wait behind this one until it succeeds.
				do
				{
					completed = true;

					try
					{
						await messageTask.Execute(cancellationToken);
					}
					catch (OperationCanceledException)
					{
						throw;
					}
					catch (SessionLostException)
					{
						// After a fresh login, the request runs again. A failed login is retried
						// with it after the delay.
						completed = false;
						try
						{
							await _authFacade.Login(CancellationToken.None);
						}
						catch (Exception)
						{
							await Task.Delay(RetryingTimeout);
						}
					}
					catch (Exception)
					{
						completed = false;
						await Task.Delay(RetryingTimeout);
					}
				}
				while (!completed);
			}
		}

	}
}
