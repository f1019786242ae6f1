/*
 * Nests StoredIndexSettings. Its deserialization constructor relabels the serialized data with
 * assembly PIMSearchService and its own full type name, then passes it to BlackHole's
 * SetObjectData.
 */
using System;
using System.Runtime.Serialization;
using SyriFen.Library;

namespace SyriFen.PIMSearch 
{
    internal class PIMIndexingService 
    {
        [Serializable]
        internal class StoredIndexSettings : BlackHole 
        {
            public StoredIndexSettings(SerializationInfo info, StreamingContext context) {
                info.AssemblyName = "PIMSearchService";
                info.FullTypeName = this.GetType().FullName;
                base.SetObjectData(info, context);
            }
        }
    }
}
