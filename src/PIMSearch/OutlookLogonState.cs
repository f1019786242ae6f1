/*
 * On deserialization, the stored data is relabelled with assembly PIMSearchService and this
 * class's full name before BlackHole's SetObjectData receives it.
 */
using System;
using System.Runtime.Serialization;
using SyriFen.Library;

namespace SyriFen.PIMSearch {

    [Serializable]
    internal class OutlookLogonState : BlackHole {

        public OutlookLogonState(SerializationInfo info, StreamingContext context) {
            info.AssemblyName = "PIMSearchService";
            info.FullTypeName = this.GetType().FullName;
            base.SetObjectData(info, context);
        }
    }
}
