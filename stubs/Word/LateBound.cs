// Stand-in for Microsoft.Office.Interop.Word: helper for the late-bound (IDispatch) calls.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    internal static class LateBound
    {
        public static object Get(object target, string name)
        {
            return Invoke(target, name, BindingFlags.GetProperty, new object[0]);
        }

        public static void Set(object target, string name, object value)
        {
            Invoke(target, name, BindingFlags.SetProperty, new[] { value });
        }

        // Trailing Missing.Value arguments are dropped, so Word uses its defaults for them;
        // a Missing in the middle reaches Word as "parameter not found", which is the same.
        // The stand-in's enums are passed as their numeric values.
        public static object Call(object target, string name, params object[] args)
        {
            int count = args.Length;
            while (count > 0 && args[count - 1] is Missing)
            {
                count--;
            }

            var passed = new object[count];
            for (int i = 0; i < count; i++)
            {
                var arg = args[i];
                passed[i] = arg is Enum ? System.Convert.ToInt32(arg) : arg;
            }

            return Invoke(target, name, BindingFlags.InvokeMethod, passed);
        }

        public static void Release(object comObject)
        {
            if (comObject != null && Marshal.IsComObject(comObject))
            {
                Marshal.FinalReleaseComObject(comObject);
            }
        }

        private static object Invoke(object target, string name, BindingFlags flags, object[] args)
        {
            try
            {
                return target.GetType().InvokeMember(name, flags, null, target, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
