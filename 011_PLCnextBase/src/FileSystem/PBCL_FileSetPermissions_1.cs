/*
 * Sets the nine owner, group and other read/write/execute bits of a path to match the boolean
 * flags of the permission input. AsyncExecute sorts every flag into a mask to add (true) or a mask
 * to remove (false). It then calls the file-system service to add first and remove second,
 * stopping at the first reported error. Done is signalled only when both calls return no error.
 */
namespace PLCnextBase.FileSystem
{
    using Iec61131.Engineering.Prototypes.Common; 
    using Iec61131.Engineering.Prototypes.Types;
    using Iec61131.Engineering.Prototypes.Variables;
    using Arp.System.Commons;
    using Arp.System.Commons.Services.Io;
    using PLCnextBase.Internals.PLCnext;
    using PLCnextBase.Internals.Iec61131;
    using Eclr.ErrorReporting;

    [FunctionBlock]
    public class PBCL_FileSetPermissions_1 : AbstractServicePou
    {
        [Input, DataType("PBCL_udtPathPermission_1")]
        public PBCL_udtPathPermission_1 udtPermission;

        public PBCL_FileSetPermissions_1()
        {
        }

        public override void __Init()
        {
            // Initializes the structured input before its fields are read.
            udtPermission.Init();
        }
        
        protected override void AsyncExecute(object threadInfo)
        {
            
            string path = udtPermission.strDirectory.ToString();

            // Each flag below puts its bit into exactly one mask. For example, if only owner read
            // and write are true, the add mask holds those two bits and the remove mask the other
            // seven.
            Permissions permissionsToAdd = (Permissions) 0x0000;
            Permissions permissionsToRemove = (Permissions) 0x0000;

            if (udtPermission.xOwnerRead == true)
                permissionsToAdd |= Permissions.OwnerRead;
            else
                permissionsToRemove |= Permissions.OwnerRead;

            if (udtPermission.xOwnerWrite == true)
                permissionsToAdd |= Permissions.OwnerWrite;
            else
                permissionsToRemove |= Permissions.OwnerWrite;

            if (udtPermission.xOwnerExecute == true)
                permissionsToAdd |= Permissions.OwnerExecute;
            else
                permissionsToRemove |= Permissions.OwnerExecute;

            if (udtPermission.xGroupRead == true)
                permissionsToAdd |= Permissions.GroupRead;
            else
                permissionsToRemove |= Permissions.GroupRead;

            if (udtPermission.xGroupWrite == true)
                permissionsToAdd |= Permissions.GroupWrite;
            else
                permissionsToRemove |= Permissions.GroupWrite;

            if (udtPermission.xGroupExecute == true)
                permissionsToAdd |= Permissions.GroupExecute;
            else
                permissionsToRemove |= Permissions.GroupExecute;

            if (udtPermission.xOthersRead == true)
                permissionsToAdd |= Permissions.OtherRead;
            else
                permissionsToRemove |= Permissions.OtherRead;

            if (udtPermission.xOthersWrite == true)
                permissionsToAdd |= Permissions.OtherWrite;
            else
                permissionsToRemove |= Permissions.OtherWrite;

            if (udtPermission.xOthersExecute == true)
                permissionsToAdd |= Permissions.OtherExecute;
            else
                permissionsToRemove |= Permissions.OtherExecute;

            try
            {
                // A non-None result is reported as the additional code 0x0100 ORed with the error
                // value, e.g. an error value of 3 gives 0x0103.
                FileSystemError error = RscServiceProvider.FileSystemInfoService.AddPermissions(path, permissionsToAdd);
                if(error != FileSystemError.None)
                {
                    SetState((ushort)AdditionalDiagnosticsCode.FilePermissionError, (ushort)((ushort)0x0100 | (ushort) error));
                    return;
                }

                // Runs only after a successful add, so a failed remove leaves the added bits in
                // place.
                error = RscServiceProvider.FileSystemInfoService.RemovePermissions(path, permissionsToRemove);
                if(error != FileSystemError.None)
                {
                    SetState((ushort)AdditionalDiagnosticsCode.FilePermissionError, (ushort)((ushort)0x0100 | (ushort) error));
                    return;
                }

                Done();
            }
            catch
            {
                // An exception from either service call ends with the generic Other sub code
                // instead of a 0x01xx code.
                SetState((ushort)AdditionalDiagnosticsCode.FilePermissionError, (ushort)AdditionalDiagnosticsSubCode.Other);
            }
           
        }
    }
}
