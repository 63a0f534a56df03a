/*
 * Exception that carries the name of an object alongside the usual message; the name is kept in
 * _name and added to the ToString text.
 */
namespace System
{
	public class ObjectDisposedException : SystemException
	{
		public ObjectDisposedException( string objectName ) : base ()
		{
			ObjectName = objectName;
		}

		/// <summary>
		/// This constructor leaves ObjectName null.
		/// </summary>
		public ObjectDisposedException( string message, Exception innerException ) : base( message, innerException )
		{
		}

		public ObjectDisposedException( string objectName, string message ) : base( message )
		{
			ObjectName = objectName;
		}
		
		public string ObjectName 
		{ 
            // The setter is private, so only the constructors assign the name.
            private set 
            { 
                _name = value; 
            } 
            get 
            { 
                return _name; 
            }
        }
		
		private string _name;
		
		#region overrides Exception
	    public override string ToString()
	    {
	        // No separator is inserted before "Object: ", and a null name adds nothing after it.
	        return base.ToString() + "Object: " + ObjectName;
	    }
		#endregion
	}
}
