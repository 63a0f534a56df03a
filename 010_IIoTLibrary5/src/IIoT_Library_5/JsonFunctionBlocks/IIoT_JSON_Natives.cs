using System;
using System.Globalization;
using System.IO;
using System.Iec61131Lib;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using EclrHelper;
using EclrHelper.any;

namespace IIoT_Library_5.JsonFunctionBlocks
{
	/// <summary>
	/// The document work behind the natives of IIoT_JSON_Coder_2 and IIoT_JSON_Decoder_2: statuses,
	/// values read from IEC variables, parsing, lookup and printing. A failure is a JSON_EN_ERROR;
	/// a status reports it as wDiagCode = its magnitude (Invalid_Key -8 gives 8) and strDiagMsg =
	/// its name.
	/// </summary>
	internal static class IIoT_JSON_Natives
	{
		/// <summary>
		/// Compact JSON, non-ASCII characters as they are
		/// </summary>
		private static readonly JsonSerializerOptions printOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		/// <summary>
		/// Reports an executed job: xDone when error is NoError, xError otherwise
		/// </summary>
		internal static bool SetStatus(ref JSON_UDT_STATUS status, JSON_EN_ERROR error)
		{
			status.xExecuted = true;
			status.xDone = error == JSON_EN_ERROR.NoError;
			status.xError = !status.xDone;
			status.wDiagCode = (UInt16)(-(int)error);
			status.wAddDiagCode = 0;
			status.strDiagMsg.s.Init(status.xDone ? "" : error.ToString());
			return status.xDone;
		}

		internal static void ClearStatus(ref JSON_UDT_STATUS status)
		{
			status.xExecuted = false;
			status.xDone = false;
			status.xError = false;
			status.wDiagCode = 0;
			status.wAddDiagCode = 0;
			status.strDiagMsg.s.Empty();
		}

		/// <summary>
		/// Codes of Add_element and Add_array: 2 BOOL, 4 SINT ... 13 LREAL (the CLI element types),
		/// 256 IEC STRING
		/// </summary>
		internal static bool IsElementary(UInt16 jsonType)
		{
			return jsonType == 2 || (jsonType >= 4 && jsonType <= 13) || jsonType == 256;
		}

		/// <summary>
		/// Whether a value of the type code can go under key into document: NoError, or why not
		/// </summary>
		internal static JSON_EN_ERROR CheckAdd(JsonObject document, string key, UInt16 jsonType)
		{
			if (document == null)
			{
				return JSON_EN_ERROR.InternalError;
			}
			if (key.Length == 0)
			{
				return JSON_EN_ERROR.Invalid_Key;
			}
			return IsElementary(jsonType) ? JSON_EN_ERROR.NoError : JSON_EN_ERROR.TypeIsNotElementary;
		}

		/// <summary>
		/// The value of the given type code at data
		/// </summary>
		internal static unsafe JsonNode ReadValue(byte* data, UInt16 jsonType)
		{
			switch (jsonType)
			{
				case 2: return JsonValue.Create(*(bool*)data);
				case 4: return JsonValue.Create(*(sbyte*)data);
				case 5: return JsonValue.Create(*(byte*)data);
				case 6: return JsonValue.Create(*(short*)data);
				case 7: return JsonValue.Create(*(ushort*)data);
				case 8: return JsonValue.Create(*(int*)data);
				case 9: return JsonValue.Create(*(uint*)data);
				case 10: return JsonValue.Create(*(long*)data);
				case 11: return JsonValue.Create(*(ulong*)data);
				case 12: return JsonValue.Create(*(float*)data);
				case 13: return JsonValue.Create(*(double*)data);
				default: return JsonValue.Create(((IecStringEx*)data)->ToString());
			}
		}

		/// <summary>
		/// Parses the JSON text behind data, or the file it names when isPath is set
		/// </summary>
		internal static JSON_EN_ERROR Parse(ref Any data, bool isPath, out JsonNode document)
		{
			document = null;
			string text = IecStringUtil.GetStringFromAny(ref data);
			if (isPath)
			{
				try
				{
					text = File.ReadAllText(text);
				}
				catch (Exception)
				{
					return JSON_EN_ERROR.FileOpenError;
				}
			}
			if (text.Trim().Length == 0)
			{
				return JSON_EN_ERROR.FileIsEmpty;
			}
			try
			{
				document = JsonNode.Parse(text);
			}
			catch (JsonException)
			{
				return JSON_EN_ERROR.FileIsNotValid;
			}
			return document == null ? JSON_EN_ERROR.FileIsNotValid : JSON_EN_ERROR.NoError;
		}

		/// <summary>
		/// The value of the key (the IEC STRING behind anyKey). With tree set the key is a path
		/// through nested objects and arrays, its parts separated by '.', array elements by index
		/// ("a.list.0"); without, a member of the outermost object.
		/// </summary>
		internal static JSON_EN_ERROR Find(JsonNode document, ref Any anyKey, bool tree, out JsonNode value)
		{
			value = null;
			if (document == null)
			{
				return JSON_EN_ERROR.InternalError;
			}
			string key = IecStringUtil.GetStringFromAny(ref anyKey);
			if (key.Length == 0)
			{
				return JSON_EN_ERROR.Invalid_Key;
			}
			JsonNode current = document;
			foreach (string name in tree ? key.Split('.') : new string[] { key })
			{
				JsonObject obj = current as JsonObject;
				JsonArray array = current as JsonArray;
				int index;
				if (obj != null && obj.TryGetPropertyValue(name, out current))
				{
					continue;
				}
				if (array != null && int.TryParse(name, NumberStyles.None, CultureInfo.InvariantCulture, out index) && index < array.Count)
				{
					current = array[index];
					continue;
				}
				return JSON_EN_ERROR.Invalid_Key;
			}
			value = current;
			return JSON_EN_ERROR.NoError;
		}

		internal static string Print(JsonNode node)
		{
			return node == null ? "null" : node.ToJsonString(printOptions);
		}

		/// <summary>
		/// Writes the text into the IEC STRING strTarget, if it fits
		/// </summary>
		internal static JSON_EN_ERROR PrintToString(string text, ref IecStringEx strTarget)
		{
			if (Encoding.UTF8.GetByteCount(text) > strTarget.maximumLength)
			{
				return JSON_EN_ERROR.BufferSizeError;
			}
			strTarget.Init(text);
			return JSON_EN_ERROR.NoError;
		}

		/// <summary>
		/// Writes the document as text into the IEC STRING or ARRAY OF BYTE behind anyBuffer and
		/// its length in bytes into the unsigned or signed integer behind anyCount
		/// </summary>
		internal static unsafe JSON_EN_ERROR PrintToBuffer(JsonNode document, ref Any anyBuffer, ref Any anyCount)
		{
			if (document == null)
			{
				return JSON_EN_ERROR.InternalError;
			}
			if (anyCount.nLength != 1 && anyCount.nLength != 2 && anyCount.nLength != 4 && anyCount.nLength != 8)
			{
				return JSON_EN_ERROR.InvalidInOutPara;
			}
			int length = 0;
			try
			{
				IecStringUtil.WriteStringToAny(ref anyBuffer, Print(document), ref length);
			}
			catch (CodeBasedException)
			{
				return JSON_EN_ERROR.BufferSizeError;
			}
			switch (anyCount.nLength)
			{
				case 1: *(byte*)anyCount.pValue = (byte)length; break;
				case 2: *(UInt16*)anyCount.pValue = (UInt16)length; break;
				case 4: *(UInt32*)anyCount.pValue = (UInt32)length; break;
				default: *(UInt64*)anyCount.pValue = (UInt64)length; break;
			}
			return JSON_EN_ERROR.NoError;
		}

		/// <summary>
		/// Writes the document as text into the file strPath names
		/// </summary>
		internal static JSON_EN_ERROR PrintToFile(JsonNode document, ref IecStringEx strPath)
		{
			if (document == null)
			{
				return JSON_EN_ERROR.InternalError;
			}
			try
			{
				File.WriteAllText(strPath.ToString(), Print(document));
			}
			catch (Exception)
			{
				return JSON_EN_ERROR.FileWriteError;
			}
			return JSON_EN_ERROR.NoError;
		}
	}
}
