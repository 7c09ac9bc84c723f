// Stand-in for Syncfusion.Maui.Core.Internals.ReflectionHelper: finds a type's instance field or method by name, private ones included.
using System.Reflection;

namespace Syncfusion.Maui.Core.Internals
{
    public static partial class ReflectionHelper
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static FieldInfo GetField(Type type, string name) => type.GetField(name, Flags);

        public static MethodInfo GetMethod(Type type, string name) => type.GetMethod(name, Flags);
    }
}
