#region Using Directives

using System;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Commons.Types;

#endregion

namespace PLCnextBase.Internals.Iec61131
{
	/// <summary>
	/// Function block that runs a state machine while xActivate is set: a rising xActivate raises
	/// Initialize, then Execute is raised on every cycle while the block is active, and a falling
	/// xActivate raises Terminate. An error state is held until xActivate is dropped.
	/// </summary>
	public abstract class AbstractStatemachinePou : AbstractDiagnosticPou
	{
		public event PLCnextBase.Internals.StateHandler Initialize;
		public event PLCnextBase.Internals.StateHandler Execute;
		public event PLCnextBase.Internals.StateHandler Terminate;

		[Input]
		[DataType("BOOL")]
		public bool xActivate;

		[Output]
		[DataType("BOOL")]
		public bool xActive;

		public AbstractStatemachinePou() { }

		public override void __Process()
		{
			switch (this.State)
			{
			case PBCL_enDiagStatus.Inactive:
				if (this.xActivate)
				{
					// A handler that sets an error state keeps the block from becoming active.
					SetState(PBCL_enDiagStatus.Initializing);
					Raise(Initialize);
					if (!this.IsErrorState)
					{
						SetState(PBCL_enDiagStatus.Active);
					}
				}
				break;
			case PBCL_enDiagStatus.Active:
				if (this.xActivate)
				{
					Raise(Execute);
				}
				else
				{
					Stop();
				}
				break;
			// An error state is held until xActivate is dropped. That forces a falling edge before
			// the block can be started again.
			default:
				if (this.IsErrorState && !this.xActivate)
				{
					Stop();
				}
				break;
			}

			this.xActive = (this.State == PBCL_enDiagStatus.Active);
			base.__Process();
		}

		/// <summary>
		/// Raises Terminate and returns to Inactive.
		/// </summary>
		private void Stop()
		{
			SetState(PBCL_enDiagStatus.Terminating);
			Raise(Terminate);
			Reset();
		}

		/// <summary>
		/// Runs the handlers on the cycle thread. An exception becomes the Exception state, because
		/// it would not reach the control program otherwise.
		/// </summary>
		private void Raise(PLCnextBase.Internals.StateHandler handler)
		{
			if (handler == null)
			{
				return;
			}
			try
			{
				handler(this);
			}
			catch(Exception e)
			{
				Eclr.Log.Error("PLCnextBase.Iec61131.AbstractStatemachinePou: Exception in state handler: " + e.Message, new object[0]);
				SetState(PBCL_enDiagPou.Exception, 0);
			}
		}
	}
}
