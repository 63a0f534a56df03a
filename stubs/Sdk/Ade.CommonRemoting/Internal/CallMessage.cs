// Stand-in for the remoting SDK's CallMessage (Ade.CommonRemoting.Internal): the request of one
// remote call.
namespace Ade.CommonRemoting.Internal
{
    /// <summary>
    /// Request of one call: a tag and an argument per parameter (out slots null), and the result
    /// tag
    /// </summary>
    public class CallMessage
    {
        private readonly object[] args;

        public CallMessage(TagInfo[] requestTags, object[] args, TagInfo resultTag)
        {
            this.args = args;
        }

        internal object[] Args
        {
            get { return args; }
        }
    }
}
