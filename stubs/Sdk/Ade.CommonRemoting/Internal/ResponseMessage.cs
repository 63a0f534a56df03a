// Stand-in for the remoting SDK's ResponseMessage (Ade.CommonRemoting.Internal): the answer to
// one remote call.
namespace Ade.CommonRemoting.Internal
{
    /// <summary>
    /// Answer to one call: the result, boxed as the method's declared return type, and the
    /// arguments after the call, indexed by parameter position (out values at their positions)
    /// </summary>
    public class ResponseMessage
    {
        private readonly object returnValue;
        private readonly object[] outArgs;

        internal ResponseMessage(object returnValue, object[] outArgs)
        {
            this.returnValue = returnValue;
            this.outArgs = outArgs;
        }

        public object ReturnValue
        {
            get { return returnValue; }
        }

        public object[] OutArgs
        {
            get { return outArgs; }
        }
    }
}
