using System;
using System.Iec61131Lib;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Commons.Types;

namespace PLCnextBase.SystemFunctions
{
    /// <summary>
    /// A UUID is an identifier standard used in software construction, standardized by the Open Software Foundation
    /// (OSF) as part of the Distributed Computing Environment (DCE). Example: 550e8400-e29b-11d4-a716-446655440000.
    /// </summary>
    [FunctionBlock]
    public class PBCL_SysRandomUuid_1
    {
        /// <summary>
        /// activates/deactivates function
        /// </summary>
        [Input]
        public bool xActivate = false;

        /// <summary>
        /// random UUID
        /// </summary>
        [Output, DataType("STRING")]
        public IecString80 strUUID;

        /// <summary>
        /// Random UUID as single Ascii-Byte. Added for Codesys
        /// </summary>
        [Output]
        public PBCL_ARR_BYTE_0_35 arrUUID_ASCII;

        /// <summary>
        /// Holds the UUID of the last cycle in which xActivate was true.
        /// </summary>
        Guid guid;

        /// <summary>
        /// Initailisation method - not to call by PLCnext-Control!
        /// </summary>
        [Initialization]
        public void __Init()
        {
            strUUID.ctor();
        }

        /// <summary>
        /// Cylic invokation method - not to call by PLCnext-Control!
        /// </summary>
        [Execution]
        public void __Process()
        {
            // While xActivate is true a new UUID is made on every cycle, not only on the rising
            // edge.
            if (this.xActivate)
            {
                //generate Guid
                guid = Guid.NewGuid();

                //write system UUID output
                strUUID.Init(guid.ToString());

                //Write data into Byte-Array for Codesys
                int iTemp = 0;
                // Guid.ToString() with no format gives the 36-character "D" form, which fills the
                // 36-byte array exactly.
                string str = guid.ToString();
                for (int i = 0; i < str.Length; i++)
                {
                    // Hex digits and hyphens are ASCII, so the cast to byte loses nothing.
                    byte currentByte = (byte)str[i];
                    this.arrUUID_ASCII[iTemp++] = currentByte;
                }
            }
            else if (!this.xActivate)
            {
                this.strUUID.Init("");

                int iTemp = 0;
                for (iTemp = 0; iTemp < 36; iTemp++)
                {
                    this.arrUUID_ASCII[iTemp] = 0;
                }
            }
        }
    }
}
