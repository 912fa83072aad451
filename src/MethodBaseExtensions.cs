/*
 * Turns a method into a log label. Null gives an empty string, and methods and constructors get
 * "()" appended, so Run becomes Run().
 */
using System.Reflection;

namespace Valnenix.Logging
{
    public static class MethodBaseExtensions
    {
        public static string GetMethodName(this MethodBase method)
        {
            if (method == null) return string.Empty;

            var methodName = method.Name;
            if (method.MemberType == MemberTypes.Method || method.MemberType == MemberTypes.Constructor)
                methodName += "()";

            return methodName;
        }
    }
}
