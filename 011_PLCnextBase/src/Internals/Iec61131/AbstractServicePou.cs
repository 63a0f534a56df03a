/*
 * Runs a derived block's AsyncExecute on a thread-pool thread when xExecute is set, and steps the
 * inherited status through a per-cycle state machine in __Process. From Inactive, a true xExecute
 * moves the block to WriteConfig and queues AsyncExecuteInternal. The worker ends in Done, which
 * sets xDone and status Active, or in a status taken from the exception it caught. Active and
 * every other held status return to Inactive through TryReset once xExecute is false. The status
 * is written both by the cycle thread and by the worker.
 */
#region Using Directives

using System;
using System.Threading;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Commons.Types;
using PLCnextBase.Services.CommandLine;

#endregion

namespace PLCnextBase.Internals.Iec61131
{
	public abstract class AbstractServicePou : AbstractDiagnosticPou
	{
		[Input]
		[DataType("BOOL")]
		public bool xExecute;

		[Output]
		[DataType("BOOL")]
		public bool xDone;

		private PBCL_enDiagStatus tmpState;

		public AbstractServicePou() { }

		public override void __Process()
		{
			// A new status is only recorded on the cycle it is first seen, so base.__Process
			// publishes it for at least one cycle before any transition out of it.
			if (this.State != this.tmpState)
			{
				tmpState = State;
			}
			else
			{
				switch (this.State)
				{
				// The worker is still running; nothing changes here until it sets a new status.
				case PBCL_enDiagStatus.WriteConfig:
					break;
				case PBCL_enDiagStatus.Inactive:
					// Runs on every cycle spent in Inactive, so Reset is repeated for each idle
					// cycle.
					TryReset();
					try
					{
						if (this.xExecute)
						{
							SetState(PBCL_enDiagStatus.WriteConfig);
							ThreadPool.QueueUserWorkItem(new WaitCallback(this.AsyncExecuteInternal), this);
						}
					}
					catch(Exception e)
					{
						Eclr.Log.Error("PLCnextBase.Iec61131.AbstractServicePou: Exception during scheduling of asynchronous execution: " + e.Message, new object[0]);
						SetState(PBCL_enDiagPou.Exception, 0);
					}
					break;
				case PBCL_enDiagStatus.Active:
					if (!this.xExecute)
					{
						TryReset();
						SetState(PBCL_enDiagStatus.Inactive);
					}
					break;
				// An error or warning state is held until xExecute is dropped. That forces a falling edge
				// before the block can be retried.
				default:
					if (!this.xExecute)
					{
						TryReset();
						SetState(PBCL_enDiagStatus.Inactive);
					}
					break;
				}
			}

			base.__Process();
		}

		protected abstract void AsyncExecute(object threadInfo);

		private void AsyncExecuteInternal(object threadInfo)
		{
			try
			{
				this.AsyncExecute(threadInfo);

				// A status that AsyncExecute set itself is kept if it is an error; any other
				// status is replaced by Active through Done.
				if (!this.IsErrorState)
				{
					this.Done();
				}
			}
			catch(ShellInterfaceException e)
			{
				// The shell failure's own additional code becomes wAddDiagCode.
				this.SetState(PBCL_enDiagPou.ProcessExecution, (ushort)e.AddDiagCode);
			}

			catch(OutOfMemoryException)
			{
				// Out of memory is reported with the fixed additional code 8.
				this.SetState(PBCL_enDiagPou.ProcessExecution, 8);
			}

			catch(PouException e)
			{
				this.SetState(e.DiagCode, e.AddDiagCode);
				// A PouException may carry a non-error status, which is then logged and recorded
				// as a warning instead.
				if (IsErrorState)
				{
					Eclr.Log.Error(e.Message, new object[0]);
					Eclr.ErrorLog.SetError(e.Message);
				}
				else
				{
					Eclr.Log.Warning(e.Message, new object[0]);
					Eclr.ErrorLog.SetWarning(e.Message);
				}
			}

			catch(Exception e)
			{
				Eclr.Log.Error("PLCnextBase.Iec61131.AbstractServicePou: Exception during asynchronous execution: " + e.Message.ToString(), new object[0]);
				Eclr.Log.Error(e.StackTrace.ToString(), new object[0]);
				SetState(PBCL_enDiagPou.Exception, 0);
			}
		}

		/// <summary>
		/// xDone is set before the status becomes Active.
		/// </summary>
		protected override void Done()
		{
			this.xDone = true;
			base.Done();
		}

		private void TryReset()
		{
			try
			{
				Reset();
			}
			catch(Exception e)
			{
				Eclr.Log.Error("PLCnextBase.Iec61131.AbstractServicePou: Exception during reset: " + e.Message.ToString(), new object[0]);
				SetState(PBCL_enDiagPou.Exception,0);
			}
		}

		protected override void Reset()
		{
			base.Reset();
			this.xDone = false;
		}
	}
}
