/*
 * Drives a cyclic PLC function block through Init, Idle, Waiting, Done and Error, mapping REQ to
 * DONE, BUSY and ERROR. Process is called each cycle. Idle announces the block to ServiceThread
 * when a start is requested, and the block then waits until __cb in AsyncServiceConsumerBase flags
 * the service as executed. Subclasses override the check and output hooks, and a change of the DCG
 * counter re-checks initial conditions before resuming.
 */
using Arp.System.Rsc.Diagnostics;
using Eclr;
using Eclr.Pcos;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Variables;

namespace Arp.System.Rsc.Services
{
  public class ServiceFunctionBlockBase : AsyncServiceConsumerBase
  {
    #region Initialization methods are called by PLC user program

    public void Init()
    {
      serviceExecuted = false;

      fbState = State.Init;
    }

    public void Process()
    {
      // Checked before dispatch so that a DCG is handled in the same cycle in which it is noticed.
      if (CheckForDcg())
        InitAfterDcg();

      switch (fbState)
      {
        case State.Init:
          StateInit();
          break;

        case State.Idle:
          StateIdle();
          break;

        case State.Waiting:
          StateWaiting();
          break;

        case State.Done:
          StateDone();
          break;

        case State.Error:
          StateError();
          break;
      }
    }

    #endregion

    #region Construction and Destruction

    public ServiceFunctionBlockBase()
    {}

    #endregion

    [Input]
    [DataType("BOOL")]
    public bool REQ;

    [Output]
    [DataType("BOOL")]
    public bool DONE;

    [Output]
    [DataType("BOOL")]
    public bool BUSY;

    [Output]
    [DataType("BOOL")]
    public bool ERROR;

    private State fbState = State.Init;

    private bool serviceExecuted;

    /// <summary>
    /// Starts at 0, so a nonzero counter on the first Process call counts as a DCG.
    /// </summary>
    private int dcgCounter;

    #region Client methods are called from the sub class

    public void SetNextState(State value)
    {
      fbState = value;
    }

    public void SetServiceExecuted(bool value)
    {
      serviceExecuted = value;
    }

    /// <summary>
    /// ERROR is only ever set here, never cleared, so it stays true until ResetBaseOutputs; e.g.
    /// result 5 gives ERROR true and DONE false, while result 0 with ERROR already false gives DONE
    /// true.
    /// </summary>
    public void SetBaseOutputs()
    {
      BUSY = false;
      var serviceResult = GetServiceResult();
      if (serviceResult != 0)
        ERROR = true;
      DONE = ERROR == false;
    }

    public void ResetBaseOutputs()
    {
      BUSY = false;
      DONE = false;
      ERROR = false;
    }

    #endregion

    #region Interfaces are called from the sub class, if implemented

    public virtual bool CheckInitialConditions()
    {
      return true;
    }

    public virtual bool CheckServiceStart()
    {
      return REQ;
    }

    public virtual bool CheckFBReset()
    {
      return !REQ;
    }

    public virtual void SetOutputs()
    {
      SetBaseOutputs();
    }

    public virtual void ResetOutputs()
    {
      ResetBaseOutputs();
    }

    public virtual int GetServiceResult()
    {
      return 0;
    }

    public override void SubscribeServices(ServiceManager serviceManager)
    {}

    public override void ExecuteAsync()
    {}

    #endregion

    #region class state machine (incl. non-public methods)

    public enum State
    {
      Init,
      Idle,
      Waiting,
      Done,
      Error
    }

    private bool CheckForDcg()
    {
      var dcgOccured = false;
      var currentCounter = Resource.GetDCGCounter();
      if (currentCounter != dcgCounter)
      {
        dcgOccured = true;
        dcgCounter = currentCounter;
      }
      return dcgOccured;
    }

    /// <summary>
    /// Re-runs the initial checks and, if they pass, returns to the earlier state, except that
    /// Error becomes Idle; e.g. Waiting with conditions met goes to Idle through StateInit, then
    /// back to Waiting.
    /// </summary>
    private void InitAfterDcg()
    {
      var lastState = fbState;
      StateInit();
      if (fbState != State.Error)
      {
        if (lastState == State.Error)
          SetNextState(State.Idle);
        else
          SetNextState(lastState);
      }
    }
    
    private void StateInit()
    {
      if (CheckInitialConditions())
        SetNextState(State.Idle);
      else
        SetNextState(State.Error);
    }

    private void StateIdle()
    {
      if (CheckServiceStart())
      {
        BUSY = true;
        // Cleared before announcing so that a flag left from an earlier run cannot end Waiting at
        // once.
        serviceExecuted = false;
        SetNextState(State.Waiting);
        ServiceThread.AnnounceService(this);
      }
    }

    private void StateWaiting()
    {
      if (serviceExecuted)
      {
        SetOutputs();
        SetNextState(State.Done);
      }
    }

    private void StateDone()
    {
      if (CheckFBReset())
      {
        ResetOutputs();
        SetNextState(State.Idle);
      }
    }

    /// <summary>
    /// There is no exit here: Error is left only through Init or through a DCG whose initial checks
    /// pass.
    /// </summary>
    private void StateError()
    {}

    #endregion

  }
}
