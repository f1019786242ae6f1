/*
 * Packs a method name and its argument array into bytes with BinaryFormatter, and unpacks them
 * again, for passing calls between processes. GetBytes serializes a private instance through
 * GetObjectData. GetRPCInvocation deserializes through the protected constructor, with
 * InvocationBinder limiting which types may be created. Both directions write failures to the
 * trace output instead of throwing.
 */
using System;

using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace SyriFen.Library
{
    public class IPCException : System.Exception
    {	public IPCException(string msg) : base(msg)	{	}	}

    [Serializable()]
    public class IPCInvocationHelper : System.Runtime.Serialization.ISerializable
    {
        private string m_methodName;
        private object[] m_methodParams;

        /// <summary>
        /// Accepts IPCInvocationHelper itself, and otherwise only primitives, string, decimal,
        /// DateTime, TimeSpan, Guid, arrays of these and object arrays. Any other type name, or one
        /// Type.GetType cannot resolve, throws SerializationException. The assembly name is
        /// ignored.
        /// </summary>
        private sealed class InvocationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName, false);
                Type element = type;
                // Array ranks are stripped, so int[][] is judged by int.
                while (element != null && element.IsArray)
                    element = element.GetElementType();
                if (type != null && (type == typeof(IPCInvocationHelper) || element.IsPrimitive || element == typeof(string)
                    || element == typeof(decimal) || element == typeof(DateTime) || element == typeof(TimeSpan)
                    || element == typeof(Guid) || (type.IsArray && element == typeof(object))))
                    return type;
                throw new SerializationException("Type not allowed: " + typeName);
            }
        }

        private IPCInvocationHelper(string methodName, object[] methodParams)
        {
            m_methodName = methodName;
            m_methodParams = methodParams;
        }

        protected IPCInvocationHelper(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // These key names must match the ones written in GetObjectData.
            m_methodName = info.GetString("m_methodName");
            m_methodParams = (object[]) info.GetValue ("m_methodParams", typeof(Object[]));
        }

        public static IPCInvocationHelper GetRPCInvocation(byte[] messageData)
        {
            MemoryStream stream = new MemoryStream(messageData);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new InvocationBinder();

            IPCInvocationHelper message = null;

            try
            {
                // A failed or rejected deserialization is traced and null is returned, so callers
                // must test the result.
                message = (IPCInvocationHelper) formatter.Deserialize(stream);
            }
            catch(Exception e)
            {	
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }
			
            stream.Close();

            return message;
        }

        public static byte[] GetBytes(string methodName, object[] methodParams)
        {
            IPCInvocationHelper message = new IPCInvocationHelper(methodName, methodParams);

            MemoryStream stream = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();

            try
            {	formatter.Serialize(stream, message);	}
            catch(Exception e)
            {	System.Diagnostics.Trace.WriteLine(e.ToString());	}
			
            // If serialization failed, whatever bytes were written so far, possibly none, are
            // still returned.
            byte[] data = stream.ToArray();
            stream.Close();

            return data;
        }

        public string MethodName { get { return m_methodName; } }
        public object[] MethodParams { get { return m_methodParams; } }

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
			info.AddValue ("m_methodName", this.m_methodName);
            info.AddValue ("m_methodParams", this.m_methodParams);
        }

    }
}
