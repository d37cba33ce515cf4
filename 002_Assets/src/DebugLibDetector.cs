/*
 * Reports whether an assembly looks like a debug build by reading its first DebuggableAttribute.
 * The assembly counts as debug when that attribute disables the JIT optimizer. An assembly with no
 * such attribute counts as optimized, so the result is false.
 */
using System.Diagnostics;
using System.Reflection;

public class DebugLibDetector
{
    /// <summary>
    /// How to use:
    /// var asm = typeof(MyUsedClass).Assembly;
    /// bool isDebugDll = IsDebugDll(asm);
    /// </summary>
    public static bool IsDebugDll(Assembly asm)
    {
        var attributes = asm.GetCustomAttributes(typeof (DebuggableAttribute), false);
        bool isJitOptimized = false;
        bool isJitTracking = false;
        if (attributes.Length > 0)
        {
            var debuggableAttribute = attributes[0] as DebuggableAttribute;
            if (debuggableAttribute != null)
            {
                isJitOptimized = !debuggableAttribute.IsJITOptimizerDisabled;
            }
        }
        else
        {
            isJitOptimized = true;
        }

        return !isJitOptimized || isJitTracking;
    }
}
