/*
 * The deserialization constructor sets the assembly name to SearchService and the type name to
 * this class, then calls BlackHole's SetObjectData. The class also implements IIndexParameters.
 */
using System;
using System.Runtime.Serialization;
using SyriFen.Library;

namespace SyriFen.SearchService { 

    [Serializable]
    internal class IndexParameters : BlackHole, IIndexParameters {

        public IndexParameters(SerializationInfo info, StreamingContext context) {
            info.AssemblyName = "SearchService";
            info.FullTypeName = this.GetType().FullName;
            base.SetObjectData(info, context);
        }
    }
}
