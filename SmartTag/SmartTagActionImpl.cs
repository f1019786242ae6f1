/*
 * COM-visible smart tag action object whose behaviour comes from its base class, tied to
 * SmartTagModule through its constructor.
 */
using System;
using System.Runtime.InteropServices;
using AddinExpress.SmartTag;
 
namespace Elderix.YourAssistant.SmartTag
{
    [Guid("0F56CF7A-F612-4DC4-8BD7-A07A99E1B529")]
    [ClassInterface(ClassInterfaceType.None)]
    public class SmartTagActionImpl : ADXSmartTagActionImpl
    {
        public SmartTagActionImpl() : base(typeof(SmartTagModule)) { }
    }
}
