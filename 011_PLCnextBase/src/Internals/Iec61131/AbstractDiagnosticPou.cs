/*
 * Tracks a block's diagnostic status and the additional code that goes with it, and copies both to
 * the IEC 61131 outputs every cycle. Every SetState overload ends in SetState(ushort, ushort).
 * That stores the code and then the status. The State setter raises StateChanged, and Error for
 * error states, only when the value actually changes. __Process then publishes xError, wDiagCode
 * and wAddDiagCode.
 */
#region Using Directives

using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Commons.Types;
using Iec61131.Engineering.Prototypes.Common;

#endregion

namespace PLCnextBase.Internals.Iec61131
{
	public delegate void StateHandler(AbstractDiagnosticPou pou);

	public abstract class AbstractDiagnosticPou
	{
		public event StateHandler StateChanged;
		public event StateHandler Error;

		private PBCL_enDiagStatus enDiagState;
		protected PBCL_enDiagStatus State
		{
			get
			{
				return this.enDiagState;
			}
			private set
			{
				// Setting the same status again raises no event, but SetState has still
				// overwritten DiagnosticCode.
				if (this.enDiagState != value)
				{
					this.enDiagState = value;
					if (StateChanged != null)
					{
						StateChanged(this);
					}

					if (IsErrorState)
					{
						if (Error != null)
						{
							Error(this);
						}
					}
				}
			}
		}

		[Output]
		[DataType("BOOL")]
		public bool xError;

		[Output]
		[DataType("WORD")]
		public ushort wDiagCode;

		[Output]
		[DataType("WORD")]
		public ushort wAddDiagCode;

		private ushort diagnosticCode;
		protected ushort DiagnosticCode
		{
			get
			{
				return diagnosticCode;
			}
			private set
			{
				diagnosticCode = value;
			}
		}

		protected bool IsErrorState
		{
			get
			{
				// Both top bits must be set: 0xC110 & 0xC000 gives 0xC000, so it is an error,
				// while 0x8000 gives 0x8000 and is not.
				return (0xC000 == ((uint)State & 0xC000));
			}
		}

		[Initialization]
		public virtual void __Init() { }

		[Execution]
		public virtual void __Process()
		{
			xError = IsErrorState;
			wDiagCode = (ushort)State;
			wAddDiagCode = DiagnosticCode;
		}

		protected virtual void Reset()
		{
			SetState(PBCL_enDiagStatus.Inactive);
		}

		protected virtual void Done()
		{
			SetState(PBCL_enDiagStatus.Active);
		}

		protected void SetState(PBCL_enDiagStatus state)
		{
			SetState((ushort)state, 0);
		}

		protected void SetState(PBCL_enDiagHardware state)
		{
			SetState(state, 0, 0);
		}

		protected void SetState(PBCL_enDiagHardware state, byte channel)
		{
			SetState(state, channel, 0);
		}

		protected void SetState(PBCL_enDiagHardware state, byte channel, byte command)
		{
			// Channel goes to the high byte and command to the low byte: channel 3, command 5
			// gives 0x0305.
			uint arg = (uint)(channel << 8) | command;
			SetState((ushort)state, (ushort)arg);
		}

		protected void SetState(PBCL_enDiagFirmware state, ushort code)
		{
			SetState((ushort)state, code);
		}

		protected void SetState(PBCL_enDiagPou state, ushort code)
		{
			SetState((ushort)state, code);
		}

		protected void SetState(ushort state, ushort code)
		{
			// The code is stored first so StateChanged and Error handlers already see the matching
			// additional code.
			this.DiagnosticCode = code;
			this.State = (PBCL_enDiagStatus)state;
		}
	}
}
