/*
 * Runs a bool-returning delegate once on a thread-pool thread and reports progress through a state
 * that the caller polls by calling Execute each cycle. The first call moves Inactive to Active,
 * and the next queues the delegate. The worker sets LastError and then Error when the delegate
 * returns false or throws, and sets Done when it returns true.
 */
using System;
using PLCnextBase.Commons.Types;
using System.Threading;

namespace PLCnextBase.Internals.Iec61131
{
	class AsyncMethodCall
	{
		public delegate bool AsyncExecute();

		private PBCL_AsyncMethodState state;
		public PBCL_AsyncMethodState State
		{
			get { return state; }
			private set { state = value; }
		}

		private string lastError;
		public string LastError
		{
			get { return lastError; }
			private set { lastError = value; }
		}

		private AsyncExecute asyncExecuteDelegate;
		private bool running;
		private bool DoneOld;
		private bool ErrorOld;

		public AsyncMethodCall(AsyncExecute handler)
		{
			this.asyncExecuteDelegate = handler;
		}

		public PBCL_AsyncMethodState Execute()
		{
			switch (State)
			{
				case PBCL_AsyncMethodState.Inactive:
					State = PBCL_AsyncMethodState.Active;
					break;

				case PBCL_AsyncMethodState.Active:
					// running stops the delegate from being queued again while it is still
					// executing.
					if (!running)
					{
						running = true;
						ErrorOld = false;
						DoneOld = false;
						ThreadPool.QueueUserWorkItem(CallMethodAsync);
					}
					break;

				case PBCL_AsyncMethodState.Error:
					// The first call that finds Error or Done returns it and sets the flag; the
					// next call returns Inactive, so the result is seen for exactly one call.
					if (ErrorOld)
					{
						State = PBCL_AsyncMethodState.Inactive;
						ErrorOld = false;
					}
					ErrorOld = true;
					break;

				case PBCL_AsyncMethodState.Done:
					if (DoneOld)
					{
						State = PBCL_AsyncMethodState.Inactive;
						DoneOld = false;
					}
					DoneOld = true;
					break;
			}

			return State;
		}

		private void CallMethodAsync(Object threadinfo)
		{
			try
			{
				if (asyncExecuteDelegate())
				{
					State = PBCL_AsyncMethodState.Done;
				}
				else
				{
					LastError = "Asynchronous method `" + asyncExecuteDelegate.ToString() + "` returned false";
					State = PBCL_AsyncMethodState.Error;
				}
			}
			catch (Exception e)
			{
				LastError = e.Message;
				State = PBCL_AsyncMethodState.Error;
			}

			running = false;
		}
	}
}
