/*
 * Loads an XML parameter file and writes each listed parameter's value into the PLC variable it
 * names. Only the ReadAll mode does anything. ReadAll loads the file, takes property names and the
 * node path from the inputs (defaults when empty), and walks the parsed nodes. Each node's value
 * is converted to the declared IEC type and written with PcosDomain.PddWrite. A Parameter node
 * with class="true" opens a class: the following SubParameter nodes are written with the stored
 * Prefix in front of their names, until the next Parameter node closes it. A node missing its
 * name, value or type aborts the run with an error. Parse and write problems only raise warnings,
 * and processing goes on.
 */
namespace PLCnextBase.Parametrization
{
    using System;
    using System.IO;
    using System.Globalization;
    using System.Xml;
    using System.Iec61131Lib;  //IecString, IecDateTime, IecTime
    using Iec61131.Engineering.Prototypes.Common; 
    using Iec61131.Engineering.Prototypes.Types;
    using Iec61131.Engineering.Prototypes.Variables;  //OutputAttribute
    using PLCnextBase.Commons.Types;
    using PLCnextBase.Internals;
    using PLCnextBase.Internals.Iec61131; //FunctionBlockBase, FunctionBase, IecStringConverter, StructureSerializer
    using Eclr.Pcos;
    using Eclr;


    [FunctionBlock]
    public class PBCL_ParamSet_1 : AbstractServicePou
    {
        [Input, DataType("PBCL_STR_500")]
        public PBCL_STR_500 strPath;

        [Input, DataType("PBCL_enParameterMode")]
        public PBCL_enParameterMode enSetParaMode;

        [Input, DataType("PBCL_STR_500")]
        public PBCL_STR_500 strPathToParameterList;

        [Input, DataType("STRING")]
        public IecString80 strPropertyName;

        [Input, DataType("STRING")]
        public IecString80 strPropertyValue;

        [Input, DataType("STRING")]
        public IecString80 strPropertyType;

        // PRIVATE MEMBERS
        const ushort FileParsingErrorCode = 49424;
        /// <summary>
        /// Created once in the constructor and reused for every execution.
        /// </summary>
        Xml XML;
        /// <summary>
        /// A fixed node path, independent of the strPathToParameterList input.
        /// </summary>
        string nodeName = "ParameterInformation.Based.ParameterList.Parameter";
        string Path = "";

        #region PUBLIC METHODS

        /// <summary> 
        /// initializes an new instance of the class used by Iec61131.NET.Engineering,
        /// Do not use in your own source code
        /// </summary>
        public PBCL_ParamSet_1()
        {
            XML = new Xml();
        }

        /// <summary> 
        /// Navigates to the IEC 61131 prototype class and executes the original Init() method. 
        /// Do not change anything in this method. 
        /// </summary>  
        public override void __Init()
        {
            strPath.Init(); 
            strPathToParameterList.Init(); 
            strPropertyName.ctor();
            strPropertyValue.ctor();
            strPropertyType.ctor();
        }
        #endregion

        #region PRIVATE METHODS

        protected override void AsyncExecute(object stateInfo)
        {
            // Any other mode returns without calling Done or SetState.
            if (enSetParaMode == PBCL_enParameterMode.ReadAll)
                ReadAll();
        }

        unsafe void ReadAll()
        {
            // On a load failure the error state is already set, so the run simply ends.
            if (ParseXmlFile() == Status.Error)
                return;

            //Translate IecString to .net strings.
            string xmlDataPath = "";
            // These hold the input strings; an empty input falls back to the defaults set below.
            string variableName = "";
            string variableValue = "";
            string variableType = "";

            string defaultClass = "class";
            string subParameterPath = "";
            string prefix = "";
            bool skipNode = false;

            xmlDataPath = new string((sbyte*)this.strPathToParameterList.s.GetIecString());
            variableName = new string((sbyte*)this.strPropertyName.s.GetIecString());
            variableValue = new string((sbyte*)this.strPropertyValue.s.GetIecString());
            variableType = new string((sbyte*)this.strPropertyType.s.GetIecString());

            // For example, an empty strPropertyName means properties named "VariableName" supply
            // the variable name.
            if (xmlDataPath == "")
            {
                xmlDataPath = "ParameterInformation.Based.ParameterList.Parameter";
            }
            // Class members are nodes one level below the parameter path, e.g.
            // ParameterInformation.Based.ParameterList.Parameter.SubParameter by default.
            subParameterPath = xmlDataPath + ".SubParameter";
            if (variableName == "")
            {
                variableName = "VariableName";
            }
            if (variableValue == "")
            {
                variableValue = "Value";
            }
            if (variableType == "")
            {
                variableType = "DataType";
            }

            // Uses the fixed nodeName field, not the configurable xmlDataPath.
            XML.GetParameterListCnt(nodeName);

            //Parse XML
            if (XML.NodeList != null)
            {
                bool classActive = false;
                foreach (Node n in XML.NodeList)
                {
                    skipNode = false;
                    // A Parameter node seen outside a class is checked for class="true" (exact,
                    // case-sensitive) and a Prefix; a class header is not written itself.
                    if (n.pathName == xmlDataPath && !classActive)
                    {
                        for (int j = 0; j < n.propertys.Count; j++)
                        {
                            PBCL_udtXmlProperty item = n.propertys[j];
                            if (item.name == defaultClass && item.value == "true")
                            {
                                classActive = true;
                                skipNode = true;
                            }
                            // A Prefix is remembered from any Parameter node checked here, but is
                            // applied only to names inside a class.
                            if (item.name == "Prefix")
                            {
                                prefix = item.value;
                            }
                        }
                    }
                    else if (n.pathName == xmlDataPath && classActive)
                    {
                        // The next Parameter node closes the class; it is not checked for
                        // class="true" and falls through below as a plain parameter.
                        classActive = false;
                    }

                    // && binds tighter than ||: plain Parameter nodes always qualify, and
                    // SubParameter nodes qualify only inside a class.
                    if ((n.pathName == xmlDataPath || n.pathName == subParameterPath && classActive) && !skipNode && n.propertys != null)
                    {
                        string value = "";
                        string name = "";
                        string type = "";
                        short retval = 0;

                        // A fresh buffer per node holds the target variable name passed to
                        // PddWrite.
                        PBCL_STR_2500 structure = new PBCL_STR_2500();
                        structure.Init();

                        PBCL_udtXmlProperty item;
                        for (int j = 0; j < n.propertys.Count; j++)
                        {
                            item = n.propertys[j];
  
                            if (item.name == variableName)
                            {
                                if (!classActive)
                                    name = item.value;
                                else
                                    name = prefix + item.value;

                                // Inside a class, the prefix is prepended, e.g. Prefix "M1." and
                                // value "Speed" write to "M1.Speed".
                                structure.s.Init(name);
                            }
                            if (item.name == variableValue)
                            {
                                value = item.value;
                            }
                            if (item.name == variableType)
                            {
                                type = item.value.ToUpper();
                            }
                        }

                        // Typed literals such as INT#42 are reduced to the text after the single
                        // '#'; values with no '#' or several are left as they are.
                        if (type != "STRING")
                        {
                            string[] splitter = value.Split(new char[] { '#' });
                            if (splitter.Length == 2)
                            {
                                value = splitter[1].ToUpper();
                            }
                            
                        }

                        // The first incomplete node stops the whole run with additional code 2;
                        // later nodes are skipped and Done is not called.
                        if (name == "" || value == "" || type == "")
                        {
                            SetErrorState(FileParsingErrorCode, 2, 
                                "VariableName, Value or DataType in XML file missing: name=" + name + ", value="+ value +", datatype=" + type);
                            return;
                        }

                        bool parseRetVal = false;
                        try
                        {
                            switch (type)
                            {
                                //ENGINEERING supported:
                                //BOOL, BYTE, SINT, USINT, INT, UINT, WORD, DINT, UDINT, DWORD, LINT, LWORD, ULINT,REAL, LREAL, STRING, TIME
                                //EMBEDDED supported
                                //BOOL, BYTE, SINT, USINT, INT, UINT, WORD, DINT, UDINT, DWORD, LINT, LWORD, ULINT,REAL, LREAL, STRING, TIME
                                case "BOOL":
                                    // Any integer is accepted, with non-zero meaning true, e.g.
                                    // "2" gives true; otherwise t/true/f/false after lowercasing
                                    // and trimming.
                                    bool boolVal = false;
                     
                                    value = value.ToLower().Trim();
                                    int tmpInt;
                                    if (Int32.TryParse(value, out tmpInt))
                                    {
                                        parseRetVal = true;
                                        if (tmpInt == 0)
                                            boolVal = false;
                                        else
                                            boolVal = true;
                                    }
                                    else if (value == "t" | value == "true")
                                    {
                                        parseRetVal = true;
                                        boolVal = true;
                                    }
                                    else if (value == "f" | value == "false")
                                    {
                                        parseRetVal = true;
                                        boolVal = false;
                                    }
                                    else
                                        parseRetVal = false;

                                    // retval stays 0 when parsing fails, so only the parse warning
                                    // is raised for that node.
                                    if (parseRetVal == true)
                                        retval = Eclr.Pcos.PcosDomain.PddWrite(structure.s.GetIecString(), &boolVal, sizeof(bool), (ushort)PddDataType.BooleanType);
                                    break;

                                //unsigned byte (bits 0 to 7)
                                case "BYTE":
                                // BYTE and USINT are both written as one unsigned byte.
                                case "USINT":
                                    byte byteVal;
                                     // Integer types use TryParse with its default style, so
                                     // out-of-range text such as 300 for BYTE fails and is not
                                     // written.
                                     parseRetVal = byte.TryParse(value, out byteVal);
                                    if (parseRetVal == true)
                                        retval = PcosDomain.PddWrite(structure.s.GetIecString(), &byteVal, sizeof(byte), (ushort)PddDataType.UsintType);
                                    break;

                                //signed byte (integer from -128 to 127)
                                case "SINT":
                                    sbyte sbyteVal;
                                    parseRetVal = sbyte.TryParse(value, out sbyteVal);
                                    if (parseRetVal == true)
                                        retval = PcosDomain.PddWrite(structure.s.GetIecString(), &sbyteVal, sizeof(sbyte), (ushort)PddDataType.SintType);
                                    break;

                                //signed short (integer from -32768 to 32767))
                                case "INT":
                                    short shortVal;
                                    parseRetVal = short.TryParse(value, out shortVal);
                                    if (parseRetVal == true)
                                        retval = PcosDomain.PddWrite(structure.s.GetIecString(), &shortVal, sizeof(short), (ushort)PddDataType.IntType);
                                    break;

                                //unsigned short (integer from 0 to 65535)
                                case "UINT":
                                // UINT and WORD share the 16-bit unsigned write; UDINT/DWORD and
                                // LWORD/ULINT below are paired the same way.
                                case "WORD":
                                    ushort ushortVal;
                                    parseRetVal = ushort.TryParse(value, out ushortVal);
                                    if (parseRetVal == true)
                                        retval = PcosDomain.PddWrite(structure.s.GetIecString(), &ushortVal, sizeof(ushort), (ushort)PddDataType.UintType);
                                    break;

                                //signed integer (4 bytes)
                                case "DINT":
                                    int intVal;
                                    parseRetVal = int.TryParse(value, out intVal);
                                    if (parseRetVal == true)
                                        retval = PcosDomain.PddWrite(structure.s.GetIecString(), &intVal, sizeof(int), (ushort)PddDataType.DintType);
                                    break;

                                //unsigned int (bits 0 to 31)
                                case "UDINT":
                                case "DWORD":
                                    uint uintVal;
                                    parseRetVal = uint.TryParse(value, out uintVal);
                                    if (parseRetVal == true)
                                        retval = PcosDomain.PddWrite(structure.s.GetIecString(), &uintVal, sizeof(uint), (ushort)PddDataType.UdintType);
                                    break;

                                //signed INT64
                                case "LINT":
                                    long longVal;
                                    parseRetVal = long.TryParse(value, out longVal);
                                    if (parseRetVal == true)
                                        retval = PcosDomain.PddWrite(structure.s.GetIecString(), &longVal, sizeof(long), (ushort)PddDataType.LintType);
                                    break;

                                //unsigned UINT64
                                case "LWORD":
                                case "ULINT":
                                    ulong ulongVal;
                                    parseRetVal = ulong.TryParse(value, out ulongVal);
                                    if (parseRetVal == true)
                                        retval = PcosDomain.PddWrite(structure.s.GetIecString(), &ulongVal, sizeof(ulong), (ushort)PddDataType.UlintType);
                                    break;

                                //float
                                case "REAL":
                                    float floatVal;
                                    // The invariant culture makes '.' the decimal separator
                                    // whatever the controller's locale is.
                                    parseRetVal = float.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out floatVal);
                                    if (parseRetVal == true)
                                        retval = PcosDomain.PddWrite(structure.s.GetIecString(), &floatVal, sizeof(float), (ushort)PddDataType.RealType);
                                    break;

                                //double
                                case "LREAL":
                                    double doubleVal;
                                    parseRetVal = double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleVal);
                                    if (parseRetVal == true)
                                        retval = PcosDomain.PddWrite(structure.s.GetIecString(), &doubleVal, sizeof(double), (ushort)PddDataType.LrealType);
                                    break;

                                case "STRING":
                                    // The value goes into an 80-character IEC string.
                                    IecString80 iStr= new IecString80();
                                    iStr.ctor();
                                    iStr.s.Init(value);
                                    parseRetVal = true;

                                    // Only the string header, the used characters and one
                                    // terminator byte are written, e.g. "abc" gives
                                    // sizeof(IecStringEx) + 4.
                                    int tmpLength = sizeof(IecStringEx) + iStr.s.currentLength + 1; 
                                    retval = PcosDomain.PddWrite(structure.s.GetIecString(), &iStr, tmpLength, (ushort)PddDataType.VarStringType);
                                    break;

                                case "TIME":
                                    parseRetVal = true;
                                    int millisecond;
                                    // A plain integer is taken as milliseconds; other text is
                                    // converted by TypeUtils. Either way it is written as a 32-bit
                                    // DINT.
                                    if (!int.TryParse(value, out millisecond))
                                    {
                                        if (!TypeUtils.GetTotalMillisecondFromTimeString(value, out millisecond))
                                        {
                                            parseRetVal = false;
                                        }
                                    }
                                    else
                                    {
                                        parseRetVal = int.TryParse(value, out millisecond);
                                    }

                                    if (parseRetVal == true)
                                        retval = PcosDomain.PddWrite(structure.s.GetIecString(), &millisecond, sizeof(int), (ushort)PddDataType.DintType);
                                    break;

                                default:
                                    // An unsupported type is logged; parseRetVal stays false, so
                                    // the node also gets a parse warning.
                                    ErrorLog.SetError("PBCL_ParamSetPara unsupported type: " + type);
                                    break;
                            }
                        }
                        catch (Exception)
                        {
                            // An exception during conversion or the write is reported as a parse
                            // warning for that variable.
                            SetParseWarning(name);
                        }

                        if (!parseRetVal)
                        {
                            SetParseWarning(name);
                        }

                        // The PddWrite result: 0 is success, 1 means variable not found, 3 means
                        // unsupported type, and any other value is unknown. Each case is a
                        // warning, and the loop continues.
                        switch (retval)
                        {
                            case 0:
                                break;

                            case 1:
                                SetWarningState(FileParsingErrorCode, 3,
                                    "PBCL_ParamSet_1: Variable not found: name=" + name);
                                break;

                            case 3:
                                SetWarningState(FileParsingErrorCode, 4, 
                                    "PBCL_ParamSet_1: data type not supported: name=" + name);
                                break;

                            default:
                                SetWarningState(FileParsingErrorCode, 5,
                                    "PBCL_ParamSet_1: unknown error: name=" + name);
                                break;
                            }

                    }//end if

               }//end foreach
            }
                 

            // Empties the parsed node list before signalling Done.
            XML.NodeList.Clear(); //clean list
            Done();
        }


        unsafe Status ParseXmlFile()
        {
            Path = new string((sbyte*)this.strPath.s.GetIecString());
            if (XML.Load(Path) == Status.Error)
            {
                // The first two diagnostic codes and the message of the loader's result become
                // this block's state.
                SetErrorState(XML.Result.DiagCodes[0], XML.Result.DiagCodes[1], XML.Result.message);
                return Status.Error;
            }
            return Status.Done;
        }

        unsafe void SetParseWarning(string variableName)
        {
            SetWarningState(FileParsingErrorCode, 1,"Parse value failed for variable:" + variableName);
        }

        /// <summary>
        /// Warnings and errors are both logged first and then reported through SetState; each later
        /// call sets the state again.
        /// </summary>
        void SetWarningState(ushort diagcode, ushort addDiagcode, string message)
        {
            ErrorLog.SetWarning(message);
            SetState(diagcode, addDiagcode);
        }

        void SetErrorState(ushort diagcode, ushort addDiagcode, string message)
        {
            ErrorLog.SetError(message);
            SetState(diagcode, addDiagcode);
        }

        #endregion

    } //end class
}
