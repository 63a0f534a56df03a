/*
 * Holds one error entry with the code and qualifier packed into uErrorNumber: SetErrorNumber(0x12,
 * 0x8000) stores 0x80000012, and the two getters return the low and high halves.
 */
namespace Eclr
{
  public unsafe struct ErrorMessage
  {
    public uint uErrorNumber;
    public uint uErrorTimeStamp;
    public ushort wErrorInfoType;
    public ushort wErrorModul;
    public void* pInfo;

    [Managed]
    public int GetErrorCode()
    {
      return (ushort)uErrorNumber;
    }

    [Managed]
    public int GetErrorQualifier()
    {
      return (ushort)(uErrorNumber >> 16);
    }

    [Managed]
    public void SetErrorNumber(ushort code, ushort qualifier)
    {
      uint error = (uint)code + ((uint)qualifier << 16);
      this.uErrorNumber = error;
    }
  }
}
