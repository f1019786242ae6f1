/*
 * COM-visible recognizer object whose behaviour comes from its base class, tied to SmartTagModule
 * through its constructor.
 */
using System;
using System.Runtime.InteropServices;
using AddinExpress.SmartTag;
 
namespace Elderix.YourAssistant.SmartTag
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("7A243949-69AC-4E40-96C2-CD32C78D1735")]
    public class SmartTagRecognizerImpl : ADXSmartTagRecognizerImpl
    {
        public SmartTagRecognizerImpl() : base(typeof(SmartTagModule)) {}
    }
}
