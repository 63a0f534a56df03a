/*
 * Holds an attribute's constructor arguments as an object array and its type as an untyped object,
 * both fixed by the internal constructor. ConstructorArguments wraps each element in a
 * CustomAttributeTypedArgument. AttributeType falls back to Object when the stored value is not a
 * Type. ToString renders bracket syntax such as [Foo(1,2)].
 */
using System.Collections.Generic;

namespace System.Reflection
{
    public struct CustomAttributeTypedArgument
    {
        private readonly object arg;

        internal CustomAttributeTypedArgument(object arg)
        {
            this.arg = arg;
        }

        /// <summary>
        /// The type is read from the runtime value of the argument. A null argument therefore
        /// throws NullReferenceException here instead of reporting a declared parameter type.
        /// </summary>
        public Type ArgumentType { get { return arg.GetType(); } }

        public Object Value { get { return arg; } }
    }

    public class CustomAttributeData
    {
        readonly private object[] args;
        readonly private object attributeType;

        internal CustomAttributeData(object[] args, object attributeType)
        {
            this.args = args;
            this.attributeType = attributeType;
        }

        /// <summary>
        /// Builds a fresh list on every read, so callers can modify the result without affecting
        /// this object or later reads.
        /// </summary>
        public virtual IList<CustomAttributeTypedArgument> ConstructorArguments
        {
            get
            {
                int num = args.Length;
                var ret = new List<CustomAttributeTypedArgument>(num);

                for (int i = 0; i < num; i++)
                {
                    ret.Add(new CustomAttributeTypedArgument(args[i]));
                }

                return ret;
            }
        }

        public Type AttributeType
        {
            get
            {
                if (attributeType is Type)
                    return (Type)attributeType;
                else
                    return typeof(System.Object);
            }
        }

        public override String ToString()
        {
            String attributeName = attributeType.ToString();

            // This is only the initial capacity. A name "Foo" with two arguments gives 3 + 2*4 + 4
            // = 15, and longer argument text makes the builder grow.
            int bufferCapacity = attributeName.Length + args.Length * 4 + 4;    // 4=len("[()]")

            var builder = new System.Text.StringBuilder(bufferCapacity);

            builder.Append('[');
            builder.Append(attributeName);
            builder.Append('(');

            for (int i = 0; i < args.Length; i++)
            {
                if (i > 0)
                    builder.Append(',');

                object obj = args[i];
                builder.Append(obj.ToString());
            }

            builder.Append(')');
            builder.Append(']');

            return builder.ToStringFinal();
        }
    }
}
