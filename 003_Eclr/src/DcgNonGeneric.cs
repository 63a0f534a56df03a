/*
 * A base class whose exported virtual hooks by default accept in Prolog and do nothing in Change
 * and Epilog.
 */
namespace Eclr
{
  [Managed]
  public class DcgNonGeneric
  {
    [Export]
    public virtual bool Prolog(object o)
    {
      return true;
    }

    [Export]
    public virtual void Change(object o)
    {
    }

    [Export]
    public virtual void Epilog(object o)
    {
    }
  }
}
