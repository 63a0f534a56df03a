/*
 * Declares two Int32 enumerations exported as IEC enumerations for the JSON function blocks. The
 * first is a result code where zero means success and each failure has its own negative value. The
 * second is a tag naming the kind of value found for a key.
 */
using Eclr;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Interfaces;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using Iec61131.Engineering.SymbolLibrary;
using System;
using System.Iec61131Lib;

namespace IIoT_Library_5.JsonFunctionBlocks
{
    #region Enumerations
    [Enumeration()]
    [Native()]
    public enum JSON_EN_ERROR : Int32
    {
        /// <summary>
        /// Every failure code is negative, so a caller can treat any result below zero as an error.
        /// </summary>
        NoError = 0x0000,
        FileOpenError = -1,
        FileCloseError = -2,
        FileReadError = -3,
        FileWriteError = -4,
        FileIsEmpty = -5,
        FileIsNotValid = -6,
        FileSizeError = -7,
        Invalid_Key = -8,
        BufferSizeError = -9,
        TypeIsNotElementary = -10,
        InternalError = -11,
        InvalidInOutPara = -12,
    }

    [Enumeration()]
    [Native()]
    public enum JSON_EN_DATA_TYPE : Int32
    {
        /// <summary>
        /// The zero value is the error tag, so a tag left at its default reads as an error.
        /// </summary>
        ERR_KEY_VALUE = 0x0000,
        STRING_VALUE = 1,
        LINT_VALUE = 2,
        ULINT_VALUE = 3,
        LREAL_VALUE = 4,
        BOOL_VALUE = 5,
        JSON_NULL = 6,
        NO_JSON_TYPE = 7,
    }
    #endregion
}
