// Stand-in for Android.Runtime (JniHandleOwnership, GeneratedEnumAttribute): the Java interop markers the head's
// signatures carry; nothing crosses to Java here.
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
