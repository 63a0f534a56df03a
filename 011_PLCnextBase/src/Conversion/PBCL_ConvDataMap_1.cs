//------------------------------------------------------------------------------
using System;
using System.Iec61131Lib;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Internals.Iec61131;
using PLCnextBase.Commons.Types;
using PLCnextBase.Commons.Util;
using PLCnextBase.Internals;
using Eclr;
using System.IO;
//------------------------------------------------------------------------------

namespace PLCnextBase.Conversion
{

/// <F>
/// Copies data from one array to another; supports end paddings, beginning paddings, and offsetting of structure members within the dst array
/// <F>
[FunctionBlock]
public class PBCL_ConvDataMap_1 : AbstractStatemachinePou
{
	/// <summary>
	/// Built from the source and destination in Statemachine_Initialize, filled by DataMapAligned
	/// or DataMapFile depending on the mode, saved by SaveAsyncDelegate and cleared in
	/// Statemachine_Terminate.
	/// </summary>
	private DataMap datamap;
	/// <summary>
	/// Created from the datamap in the finally block of Statemachine_Initialize, used by
	/// Statemachine_Execute to copy each cycle, and set to null on terminate.
	/// </summary>
	private PointerMap pointerMap;

	/// <IO>
	/// Mode of the datamap; Map: the dst array is mapped without changes; Align1..8: the struct members are aligned to 1,2,4,8 bytes; MapFile -- the mapping is read from the map file
	/// <IO>
	[Input]
	[DataType("PBCL_enDataMapMode")]
	public PBCL_enDataMapMode enMode;

	/// <IO>
	/// Absolute path of map file
	/// <IO>
	[Input]
	[DataType("STRING")]
	public IecString80 strMapFilePath;

	/// <IO>
	/// Bytes of the source array
	/// <IO>
	[Output, DataType("UDINT")]
	public uint udiSrcLength;

	/// <IO>
	/// Bytes of the destination array
	/// <IO>
	[Output, DataType("UDINT")]
	public uint udiDstLength;

	/// <IO>
	/// Length of the destination array using the datamap technique
	/// <IO>
	[Output, DataType("UDINT")]
	public uint udiDstLengthRequired;

	/// <IO>
	/// Source array
	/// <IO>
	[InOut, DataType("ANY")]
	public Any anySrc;

	/// <IO>
	/// Destination array
	/// <IO>
	[InOut, DataType("ANY")]
	public Any anyDst;
	
	public PBCL_ConvDataMap_1() 
	{
		// The state machine handlers and the async save wrapper are attached only when this
		// instance is in the primary domain; otherwise none of them are wired.
		if (Eclr.Environment.IsPrimaryDomain(this)) 
		{
			Initialize += this.Statemachine_Initialize;
			Execute += this.Statemachine_Execute;
			Terminate += this.Statemachine_Terminate;
			
			// asyncSave runs SaveAsyncDelegate, which reads savePath and saveSwap, so SaveAsync
			// must set those fields before it starts the call.
			asyncSave = new AsyncMethodCall(this.SaveAsyncDelegate);
		}
	}

	public override void __Init() 
	{
		base.__Init();
		strMapFilePath.ctor();
	}

	public override void __Process() 
	{
		base.__Process();	
	}
	
	private string path = "";
	private string savePath = "";
	private bool saveSwap;
	
	AsyncMethodCall asyncSave;
	
	[User]
	public unsafe PBCL_AsyncMethodState SaveAsync(

			[Input]
			[DataType("STRING")]
			ref IecStringEx strPath,

			[Input]
			[DataType("BOOL")]
			bool xSwap) {
		  savePath = new string((sbyte*)strPath.GetIecString());
		  saveSwap = xSwap;
		
		  return asyncSave.Execute();
	}
	
	protected virtual bool SaveAsyncDelegate() 
	{
		bool retval = true;
		
		// A save happens only while the block is Active, meaning the datamap has been built; in
		// any other state the delegate returns false and writes nothing.
		if (State == PBCL_enDiagStatus.Active) 
		{
			DataMapFile dmf = new DataMapFile(datamap);
			dmf.Save(savePath, saveSwap);	
		}
		else 
		{
			retval = false;
		}
		
		return retval;
	}
	

	[User]
	[DataType("DWORD")]
	public uint GetLastError(

			ref IecStringEx strErrMessage)
	{
		// Passes the async wrapper's last error text back through strErrMessage; the return value
		// is always 0.
		strErrMessage.Init(asyncSave.LastError);
		return 0;
	}

	protected virtual unsafe void Statemachine_Initialize(object sender)
	{
		try 
		{
			PBCL_enDataMapMode mode = enMode;
			SymbolAccess src = (SymbolAccess)anySrc;
			SymbolAccess dst = (SymbolAccess)anyDst;
			
			// This check sets InputError 1 but does not stop the method: the path is still read
			// and a datamap is still built afterwards.
			if (src.IsArray && dst.IsArray && mode != PBCL_enDataMapMode.MapFile) 
			{
				Log.Error("PBCL_enDataMapMode must be set to `MapFile`, if source and destination are arrays");
				SetState(PBCL_enDiagPou.InputError, 1);
			}
			path = new string((sbyte*)strMapFilePath.s.GetIecString());
			datamap = new DataMap(src, dst);
			
			// Naturally uses DataMapAligned's default alignment, Align1 to Align8 pass Zp1 to Zp8,
			// and MapFile loads the layout from path; any other mode sets InputError 0.
			if(mode == PBCL_enDataMapMode.Naturally) 
			{
				DataMapAligned dm = new DataMapAligned(datamap);
				dm.Create();
			}
			else if(mode == PBCL_enDataMapMode.Align1) 
			{
				DataMapAligned dm = new DataMapAligned(datamap, Alignment.Zp1);
				dm.Create();
			}
			else if(mode == PBCL_enDataMapMode.Align2) 
			{
				DataMapAligned dm = new DataMapAligned(datamap, Alignment.Zp2);
				dm.Create();
			}
			else if(mode == PBCL_enDataMapMode.Align4) 
			{
				DataMapAligned dm = new DataMapAligned(datamap, Alignment.Zp4);
				dm.Create();
			}
			else if(mode == PBCL_enDataMapMode.Align8) 
			{
				DataMapAligned dm = new DataMapAligned(datamap, Alignment.Zp8);
				dm.Create();
			}
			else if(mode == PBCL_enDataMapMode.MapFile) 
			{
				DataMapFile dm = new DataMapFile(datamap);
				dm.Load(path);
			}
			else 
			{
				SetState(PBCL_enDiagPou.InputError, 0);
			}
			
		}
		catch(FileNotFoundException e) 
		{
			Log.Error("{0}: {1}", this.ToString(), e.Message); 
			// Each exception type maps to its own diagnosis: a missing file gives FileOpen, size
			// mismatch and format errors give FileRead, index overflow gives OutputError 1, entry
			// errors give InputError 2, and anything else gives InternalError.
			SetState(PBCL_enDiagFirmware.FileOpen, 0);
		}
		catch(DataMapEntrySizeMismatchException e) 
		{
			Log.Error("{0}: {1}", this.ToString(), e.Message); 
			SetState(PBCL_enDiagFirmware.FileRead, 0);
		}
		catch(IndexOutOfRangeException e) 
		{
			Log.Error("{0}: {1}", this.ToString(), e.Message); 
			SetState(PBCL_enDiagPou.OutputError, 1);
		}	
		catch(DataMapEntryException e) 
		{
			Log.Error("{0}: {1}", this.ToString(), e.Message); 
			SetState(PBCL_enDiagPou.InputError, 2);
		}
		catch(DataMapFileFormatException e) 
		{
			Log.Error("{0}: {1}", this.ToString(), e.Message); 
			SetState(PBCL_enDiagFirmware.FileRead, 0);
		}
		catch(Exception e) 
		{
			Log.Error("{0}: {1}", this.ToString(), e.Message); 
			SetState(PBCL_enDiagPou.InternalError, 0);
		}
		finally 
		{
			// This block runs after both success and failure, so the length outputs and pointerMap
			// are set either way; for example, 10 data bytes with 2 end padding bytes give a
			// required length of 12.
			udiSrcLength = anySrc.nLength;
			udiDstLength = anyDst.nLength;
			udiDstLengthRequired = datamap.DataLength + datamap.EndPaddingSize;
			pointerMap = new PointerMap(datamap);
		}

		
		return;
	}
	
	protected virtual void Statemachine_Execute(object sender)
	{
		PBCL_ConvDataMap_1 instance = (PBCL_ConvDataMap_1)sender;
		// Copies through the pointer map prepared at initialization; there is no per-cycle
		// remapping here.
		pointerMap.Copy();

	}
	
	protected virtual void Statemachine_Terminate(object sender)
	{
		// Frees the mapping and drops the pointer map before Reset clears the outputs, so running
		// Execute again needs a new initialization.
		datamap.Clear();
		pointerMap = null;
		Reset();
		

	}
	
	protected override void Reset()
	{
		base.Reset();
		
		// The three length outputs go back to 0 after the base reset.
		udiSrcLength = 0;
		udiDstLength = 0;
		udiDstLengthRequired = 0;
	}

}
}
//------------------------------------------------------------------------------
