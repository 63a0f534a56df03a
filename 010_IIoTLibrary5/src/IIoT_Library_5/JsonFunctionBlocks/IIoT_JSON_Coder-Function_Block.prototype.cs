/*
 * Defines the value and status structures used by two JSON function blocks. IIoT_JSON_Coder_2
 * holds a JsonObject that its methods fill, and IIoT_JSON_Decoder_2 holds a document parsed from
 * anyJsonData that its methods read. Both blocks act on the edges of EN. A rising edge sets up the
 * document, and a FALSE EN drops it and clears the block status. Every method first checks its own
 * xEN. It then hands the shared document to an IIoT_JSON_Natives helper and passes the resulting
 * error code through SetStatus into its own status structure. A method therefore only has a
 * document to work on after __Process has run with EN TRUE.
 */
using Eclr;
using Iec61131.Engineering;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using Iec61131.Engineering.Prototypes.Custom;
using System;
using System.Iec61131Lib;
using System.Text.Json;
using System.Text.Json.Nodes;
using Pcos;
using ctypes = System.Iec61131Lib;
using DotnetTypes = System;

#region Types

namespace IIoT_Library_5.JsonFunctionBlocks
{
	/// <summary>
	/// Result of the decoder's Get_value. enType tells which of the other fields holds the value,
	/// and Get_value writes only that field.
	/// </summary>
	[NativeAttribute()]
	[Structure()]
	public unsafe struct JSON_UDT_VALUE
	{
		public IecString80 strValue;	// STRING[80] #LOCATION_PARAMETER
		
		public bool xValue;	// BOOL #LOCATION_PARAMETER
		
		public long liValue;	// LINT #LOCATION_PARAMETER
		
		public ulong uliValue;	// ULINT #LOCATION_PARAMETER
		
		public double lrValue;	// LREAL #LOCATION_PARAMETER
		
		/// <summary>
		/// Get_value presets this to ERR_KEY_VALUE, so it keeps that value whenever the key lookup
		/// fails.
		/// </summary>
		public JSON_EN_DATA_TYPE enType;	// JSON_EN_DATA_TYPE #LOCATION_PARAMETER
		
		
		#region VBFA-compatible Arrays // #KEEP
		#endregion // #KEEP
		
		
		#region Initialization // #KEEP #LOCATION_NONE 
		/// <summary>
		/// Sets up the embedded STRING[80] so that Get_value can later write text into it.
		/// </summary>
		[InitializationAttribute()]
		public void Init()
		{
			#region Automatic code generation // #KEEP

			#endregion // #KEEP
			strValue.ctor();
		}
		#endregion // #KEEP
		
	}
} // JSON_UDT_VALUE

namespace IIoT_Library_5.JsonFunctionBlocks
{
	/// <summary>
	/// Status record written only through IIoT_JSON_Natives.SetStatus and ClearStatus. Each block
	/// has one in udtStatusFB for its EN edges, and each method call fills the one it is passed.
	/// </summary>
	[NativeAttribute()]
	[Structure()]
	public unsafe struct JSON_UDT_STATUS
	{
		[DataType("BOOL")]
		public bool xExecuted;	// BOOL #LOCATION_PARAMETER
		
		[DataType("BOOL")]
		public bool xDone;	// BOOL #LOCATION_PARAMETER
		
		[DataType("BOOL")]
		public bool xError;	// BOOL #LOCATION_PARAMETER
		
		[DataType("WORD")]
		public UInt16 wDiagCode;	// WORD #LOCATION_PARAMETER
		
		[DataType("WORD")]
		public UInt16 wAddDiagCode;	// WORD #LOCATION_PARAMETER
		
		public IecString80 strDiagMsg;	// STRING[80] #LOCATION_PARAMETER
		
		
		#region VBFA-compatible Arrays // #KEEP
		#endregion // #KEEP
		
		
		#region Initialization // #KEEP #LOCATION_NONE 
		/// <summary>
		/// Sets up the embedded STRING[80] message before the first SetStatus writes to it.
		/// </summary>
		[InitializationAttribute()]
		public void Init()
		{
			#region Automatic code generation // #KEEP

			#endregion // #KEEP
			strDiagMsg.ctor();
		}
		#endregion // #KEEP
		
	}
} // JSON_UDT_STATUS
#endregion

#region Function Block IIoT_JSON_Coder

namespace IIoT_Library_5.JsonFunctionBlocks
{
	[NativeAttribute()]
	[FunctionBlock()]
	public partial class IIoT_JSON_Coder_2: DcgNonGeneric	// DcgNonGeneric #LOCATION_DCG
	{

		// Overriding prolog method
		public override bool Prolog(object o) 
		{
			return false;
		}

		// Overriding change method
		public override void Change(object o) 
		{
		}

		// Overriding epilog method
		public override void Epilog(object o) 
		{
		}

		// Destructor
		~IIoT_JSON_Coder_2()
		{
		}


		#region Variables // #LOCATION_VARIABLES
		

		// Input variables

		[InputAttribute()]
		[DataType("BOOL")]
		public bool EN;	// BOOL #LOCATION_VARIABLES

		// Output variables
		
		[OutputAttribute()]
		[DataType("BOOL")]
		public bool ENO;	// BOOL #LOCATION_VARIABLES
		
		/// <summary>
		/// Set to NoError on each rising EN and cleared while EN is FALSE; the methods report into
		/// their own status argument instead.
		/// </summary>
		[OutputAttribute()]
		[DataType("JSON_UDT_STATUS")]
		public JSON_UDT_STATUS udtStatusFB;	// JSON_UDT_STATUS #LOCATION_VARIABLES

		#endregion


		#region VBFA-compatible Arrays // #KEEP
		#endregion // #KEEP

		#region Initialization // #KEEP
		// Function block initialization
		[InitializationAttribute()]
		public void __Init()
		{
			#region Automatic code generation // #KEEP

			#endregion // #KEEP
			// The status must be initialised here because its string member needs its constructor
			// before first use.
			udtStatusFB.Init();
		}
		#endregion // #KEEP

		#region Execution // #KEEP
		// Function block execution
		[ExecutionAttribute()]
		public void __Process()
		{
			// A rising EN starts a new, empty document; the methods add to it while ENO is TRUE.
			if (EN && !ENO)
			{
				// ENO is set to EN at the end of every call, so it holds last cycle's EN. A new
				// document is created only when EN goes from FALSE to TRUE; for example, with EN
				// TRUE over three cycles, the one document created in the first cycle keeps
				// collecting what the methods add.
				jsonDocument = new JsonObject();
				IIoT_JSON_Natives.SetStatus(ref udtStatusFB, JSON_EN_ERROR.NoError);
			}
			else if (!EN)
			{
				// Dropping the reference discards everything added, and methods called afterwards
				// pass a null document to the natives.
				jsonDocument = null;
				IIoT_JSON_Natives.ClearStatus(ref udtStatusFB);
			}
			ENO = EN;
		}
		#endregion // #KEEP

		#region Methods // #KEEP
		#region Methods // #LOCATION_METHOD
		#region Automatic code generation // #KEEP

		#endregion // #KEEP
		#endregion // #KEEP
		#endregion // #KEEP
	}
}
#endregion

#region Function Block IIoT_JSON_Decoder

namespace IIoT_Library_5.JsonFunctionBlocks
{
	/// <summary>
	/// Reads JSON. On a rising EN it parses the input once, and while EN stays TRUE its methods
	/// look up keys in that parsed document or print it out.
	/// </summary>
	[NativeAttribute()]
	[FunctionBlock()]
	public class IIoT_JSON_Decoder_2: DcgNonGeneric	// DcgNonGeneric #LOCATION_DCG
	{

		// Overriding prolog method
		public override bool Prolog(object o) 
		{
			return false;
		}

		// Overriding change method
		public override void Change(object o) 
		{
		}

		// Overriding epilog method
		public override void Epilog(object o) 
		{
		}

		// Destructor
		~IIoT_JSON_Decoder_2()
		{
		}


		#region Variables // #LOCATION_VARIABLES
		

		// Input variables
		
		[InputAttribute()]
		[DataType("BOOL")]
		public bool EN;	// BOOL #LOCATION_VARIABLES
		
		/// <summary>
		/// Read only on the rising EN, when it is passed to Parse; changing it later has no effect
		/// until the next rising edge.
		/// </summary>
		[InputAttribute()]
		[DataType("BOOL")]
		public bool x_IsPath;	// BOOL #LOCATION_VARIABLES

		/// <summary>
		/// Unlike x_IsPath, this is read on every method call, because it goes to Find each time.
		/// </summary>
		[InputAttribute()]
		[DataType("BOOL")]
		public bool x_GetTree;	// BOOL #LOCATION_VARIABLES

		// Output variables
		
		[OutputAttribute()]
		[DataType("BOOL")]
		public bool ENO;	// BOOL #LOCATION_VARIABLES
		
		[OutputAttribute()]
		[DataType("JSON_UDT_STATUS")]
		public JSON_UDT_STATUS udtStatusFB;	// JSON_UDT_STATUS #LOCATION_VARIABLES

		// InOut variables

		[InOutAttribute()]
		[DataType("ANY")]
		public Any anyJsonData;	// ANY #LOCATION_VARIABLES

		#endregion

		/// <summary>
		/// The document parsed on the last rising EN; null while EN is FALSE or parsing failed.
		/// </summary>
		private JsonNode jsonDocument;

		/// <summary>
		/// Edge memory for EN. ENO cannot play this role here, as it does in the coder, because a
		/// failed parse leaves ENO FALSE and would re-parse on every cycle.
		/// </summary>
		private bool enable_pre = false;
		#region VBFA-compatible Arrays // #KEEP
		#endregion // #KEEP

		#region Initialization // #KEEP
		// Function block initialization
		[InitializationAttribute()]
		public void __Init()
		{
			#region Automatic code generation // #KEEP

			#endregion // #KEEP
			udtStatusFB.Init();
		}
		#endregion // #KEEP

		#region Execution // #KEEP
		// Function block execution
		[ExecutionAttribute()]
		public void __Process()
		{
			// A rising EN parses anyJsonData (the file it names when x_IsPath is set); ENO tells
			// whether a document is there for the methods.
			if (EN && !enable_pre)
			{
				// Parse writes the document through the out argument, replacing any earlier one.
				JSON_EN_ERROR error = IIoT_JSON_Natives.Parse(ref anyJsonData, x_IsPath, out jsonDocument);
				// ENO takes the result SetStatus returns for the parse error code, so it tells
				// callers whether the methods have a document to read.
				ENO = IIoT_JSON_Natives.SetStatus(ref udtStatusFB, error);
			}
			else if (!EN)
			{
				jsonDocument = null;
				ENO = false;
				IIoT_JSON_Natives.ClearStatus(ref udtStatusFB);
			}
			// Stored on every call, so a parse runs only once per FALSE-to-TRUE change of EN.
			enable_pre = EN;
		}
		#endregion // #KEEP

		#region Methods // #KEEP
		#region Methods // #LOCATION_METHOD
		#region Automatic code generation // #KEEP

		#endregion // #KEEP

		
		// User defined functionality 	// #LOCATION_METHOD
		[UserAttribute()]
		public bool Get_value (bool xEN, ref Any anyJsonKey, ref JSON_UDT_VALUE udtValue, ref JSON_UDT_STATUS udtStatusMethod)
		{
			// With xEN FALSE, udtValue is left untouched and only the method's status is cleared.
			if (!xEN)
			{
				IIoT_JSON_Natives.ClearStatus(ref udtStatusMethod);
				return false;
			}
			JsonNode value;
			JSON_EN_ERROR error = IIoT_JSON_Natives.Find(jsonDocument, ref anyJsonKey, x_GetTree, out value);
			// Preset so that a failed Find reports an invalid key value rather than a stale type
			// from an earlier call.
			udtValue.enType = JSON_EN_DATA_TYPE.ERR_KEY_VALUE;
			if (error == JSON_EN_ERROR.NoError)
			{
				// In System.Text.Json.Nodes a JSON null literal is a null JsonNode, so it is
				// mapped to the Null kind before GetValueKind is called on it.
				switch (value == null ? JsonValueKind.Null : value.GetValueKind())
				{
					case JsonValueKind.String:
						// Longer texts are cut to STRING[80]; Get_any_string gives them whole.
						udtValue.strValue.s.Init(value.GetValue<string>());
						udtValue.enType = JSON_EN_DATA_TYPE.STRING_VALUE;
						break;
					// For example, 42 and -7 fit a long and become LINT. 18446744073709551615
					// fails the long try but fits a ulong and becomes ULINT. 1.5 fails both tries
					// and is read as an LREAL.
					case JsonValueKind.Number:
						// Whole numbers are LINT, or ULINT above its range; the others LREAL.
						if (value.AsValue().TryGetValue(out udtValue.liValue))
						{
							udtValue.enType = JSON_EN_DATA_TYPE.LINT_VALUE;
						}
						else if (value.AsValue().TryGetValue(out udtValue.uliValue))
						{
							udtValue.enType = JSON_EN_DATA_TYPE.ULINT_VALUE;
						}
						else
						{
							udtValue.lrValue = value.GetValue<double>();
							udtValue.enType = JSON_EN_DATA_TYPE.LREAL_VALUE;
						}
						break;
					case JsonValueKind.True:
					case JsonValueKind.False:
						udtValue.xValue = value.GetValue<bool>();
						udtValue.enType = JSON_EN_DATA_TYPE.BOOL_VALUE;
						break;
					case JsonValueKind.Null:
						udtValue.enType = JSON_EN_DATA_TYPE.JSON_NULL;
						break;
					// Objects and arrays end here; Get_any_string returns them as JSON text.
					default:
						udtValue.enType = JSON_EN_DATA_TYPE.NO_JSON_TYPE;
						break;
				}
			}
			return IIoT_JSON_Natives.SetStatus(ref udtStatusMethod, error);
		}
		
		/// <summary>
		/// Serialises whatever node the key finds, whether a scalar, object or array, and copies
		/// the text into strAny. An error from the copy replaces the NoError from Find.
		/// </summary>
		[UserAttribute()]
		public bool Get_any_string (bool xEN, ref Any anyJsonKey, ref IecStringEx strAny, ref JSON_UDT_STATUS udtStatusMethod)
		{
			if (!xEN)
			{
				IIoT_JSON_Natives.ClearStatus(ref udtStatusMethod);
				return false;
			}
			JsonNode value;
			JSON_EN_ERROR error = IIoT_JSON_Natives.Find(jsonDocument, ref anyJsonKey, x_GetTree, out value);
			if (error == JSON_EN_ERROR.NoError)
			{
				error = IIoT_JSON_Natives.PrintToString(IIoT_JSON_Natives.Print(value), ref strAny);
			}
			return IIoT_JSON_Natives.SetStatus(ref udtStatusMethod, error);
		}

		/// <summary>
		/// Writes the whole parsed document, not the node a key would select.
		/// </summary>
		[UserAttribute()]
		public bool Print_to_file (bool xEN, ref IecStringEx strJsonPath, ref JSON_UDT_STATUS udtStatusMethod)
		{
			if (!xEN)
			{
				IIoT_JSON_Natives.ClearStatus(ref udtStatusMethod);
				return false;
			}
			return IIoT_JSON_Natives.SetStatus(ref udtStatusMethod, IIoT_JSON_Natives.PrintToFile(jsonDocument, ref strJsonPath));
		}

		/// <summary>
		/// Serialises the whole parsed document into anyJsonBuffer, with anyBufCnt passed along as
		/// the second ANY argument.
		/// </summary>
		[UserAttribute()]
		public bool Print_to_buf (bool xEN, ref Any anyJsonBuffer, ref Any anyBufCnt, ref JSON_UDT_STATUS udtStatusMethod)
		{
			if (!xEN)
			{
				IIoT_JSON_Natives.ClearStatus(ref udtStatusMethod);
				return false;
			}
			return IIoT_JSON_Natives.SetStatus(ref udtStatusMethod, IIoT_JSON_Natives.PrintToBuffer(jsonDocument, ref anyJsonBuffer, ref anyBufCnt));
		}

		#endregion // #KEEP
		#endregion // #KEEP
	}
}
#endregion
