/*
 * Holds the coder's document and the methods that build and output it. The public Add_element and
 * Add_array find a numeric element-type code from the runtime type of their ANY argument, and
 * private overloads of the same name then do the work. Each overload checks the key and type with
 * CheckAdd, converts raw memory to JSON values through ReadValue, and stores the result under the
 * key. Type code 17 is turned into 256 when the value is an IEC string. The print methods
 * serialise the document built since the last rising EN.
 */
using Eclr;
using Iec61131.Engineering;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using System;
using System.Iec61131Lib;
using System.Text.Json.Nodes;
using ctypes = System.Iec61131Lib;
using DotnetTypes = System;

namespace IIoT_Library_5.JsonFunctionBlocks
{
    #region Function Block IIoT_JSON_Coder Source Code // #v31

	// User defined functionality 	// #LOCATION_METHOD
	public partial class IIoT_JSON_Coder_2 
	{
		/// <summary>
		/// The document the methods build; a new one on each rising EN, null while EN is FALSE.
		/// </summary>
		private JsonObject jsonDocument;

		/// <summary>
		/// Works out the element count and native element type of an IEC array before delegating. A
		/// non-array input or any exception is only logged, and false is returned without writing
		/// udtStatusMethod.
		/// </summary>
		[ManagedAttribute]
		[UserAttribute()]
		public bool Add_array (bool xEN, ref IecStringEx strJsonKey, ref Any anyJsonArray, ref JSON_UDT_STATUS udtStatusMethod)
		{
			//Datatype that is saved in the json Buffer
			UInt16 actual_json_type = 0;

			//Size of the array
			Int32 intElementCount = 0;			
			
			try
			{
				if(Eclr.Pcos.TypeInfo.IsIecArray(anyJsonArray.pRuntimeTypeHandle))
				{
					UIntPtr nativeType;
					Int32 di_array_start;
					
					//Wahrscheinlich ist es bei Mehrdimesionalen Arrays nicht möglich diese Funktion zu verwenden!
					Eclr.Pcos.TypeInfo.GetIecArrayProperty(anyJsonArray.pRuntimeTypeHandle,out nativeType,out intElementCount,out di_array_start);
					
					// Turns the element type handle into the same numeric code that Add_element
					// uses.
					actual_json_type = TypeInfo.GetType(nativeType);
					
					return Add_array(xEN, ref strJsonKey, ref anyJsonArray,ref udtStatusMethod,intElementCount,actual_json_type);
				}
				else
				{
					Log.Error("Array is not of type IEC array");
					return false;
				}
				
			}	
			catch (System.Exception e)
			{
				Log.Error(e.Message);
				return false;
			}
		}
		
		/// <summary>
		/// Builds a JsonArray from the raw array memory. diArrayLenght is the element count and
		/// wArrayElementType is the element code.
		/// </summary>
		private unsafe bool Add_array (bool xEN, ref IecStringEx strJsonKey, ref Any anyArray, ref JSON_UDT_STATUS udtStatusMethod, int diArrayLenght, UInt16 wArrayElementType)
		{
			if (!xEN)
			{
				IIoT_JSON_Natives.ClearStatus(ref udtStatusMethod);
				return false;
			}
			// An element type of code 17 (a value type) is taken when it is an IEC string.
			UIntPtr elementType;
			Int32 elementCount, arrayStart;
			// The code alone cannot tell strings apart, so the element type handle is fetched
			// again to check for an IEC string, which is then read as code 256.
			if (wArrayElementType == 17 && Eclr.Pcos.TypeInfo.GetIecArrayProperty(anyArray.pRuntimeTypeHandle, out elementType, out elementCount, out arrayStart) && Eclr.Pcos.TypeInfo.IsIecString(elementType))
			{
				wArrayElementType = 256;
			}
			string key = strJsonKey.ToString();
			JSON_EN_ERROR error = IIoT_JSON_Natives.CheckAdd(jsonDocument, key, wArrayElementType);
			if (error == JSON_EN_ERROR.NoError)
			{
				// The elements follow each other in the array's memory, each nLength / count bytes.
				JsonArray array = new JsonArray();
				// Worked example: ten LINT elements with nLength 80 give a stride of 8, so element
				// i is read at pValue + 8*i. With a count of 0 the loop body never runs, so the
				// division is never reached.
				for (int i = 0; i < diArrayLenght; i++)
				{
					array.Add(IIoT_JSON_Natives.ReadValue((byte*)anyArray.pValue + i * (anyArray.nLength / diArrayLenght), wArrayElementType));
				}
				// An existing key is overwritten with the new array.
				jsonDocument[key] = array;
			}
			return IIoT_JSON_Natives.SetStatus(ref udtStatusMethod, error);
		}
		
		/// <summary>
		/// Maps the runtime type code of the value to the code ReadValue expects. Listed codes pass
		/// through unchanged, code 17 becomes 256 only for IEC strings, and anything else becomes
		/// 0, which is left for CheckAdd to judge.
		/// </summary>
		[ManagedAttribute]
		[UserAttribute()]
		public bool Add_element (bool xEN,ref IecStringEx strJsonKey, ref Any anyJsonValue, ref JSON_UDT_STATUS udtStatusMethod)
		{
			UInt16 wTypeInput = 0;
			UInt16 wJsonType = 0;

			wTypeInput = TypeInfo.GetTypeCode(anyJsonValue.pRuntimeTypeHandle);

			switch(wTypeInput)
			{
				case 2:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 256:
					wJsonType = wTypeInput;
					break;

				case 17:
					if(Eclr.Pcos.TypeInfo.IsIecString(anyJsonValue.pRuntimeTypeHandle))
					{
						wJsonType = 256;
					}
					else
					{
						wJsonType = 0;
					}
					break;

				default:
					wJsonType = 0;
					break;
			}

			return Add_element(xEN,ref strJsonKey, ref anyJsonValue, ref udtStatusMethod,wJsonType); 
		}
		
		private unsafe bool Add_element (bool xEN,ref IecStringEx strJsonKey, ref Any anyJsonValue, ref JSON_UDT_STATUS udtStatusMethod,UInt16 jsonType)
		{
			if (!xEN)
			{
				IIoT_JSON_Natives.ClearStatus(ref udtStatusMethod);
				return false;
			}
			// A key that is already there gets the new value.
			string key = strJsonKey.ToString();
			JSON_EN_ERROR error = IIoT_JSON_Natives.CheckAdd(jsonDocument, key, jsonType);
			if (error == JSON_EN_ERROR.NoError)
			{
				// Reads a single value of the chosen type from the address the ANY points to.
				jsonDocument[key] = IIoT_JSON_Natives.ReadValue((byte*)anyJsonValue.pValue, jsonType);
			}
			return IIoT_JSON_Natives.SetStatus(ref udtStatusMethod, error);
		}
		
		/// <summary>
		/// Writes the document built since the last rising EN to the given path.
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
		/// Serialises the built document into anyJsonBuffer, with anyBufCnt passed along as the
		/// second ANY argument.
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

	}
	#endregion // #KEEP
}
