using System;
using System.Reflection;

namespace VELDATIX.InputControls.Tests
{
    /// <summary>
    /// Reaches the library's internal members. Mono cannot read the library's InternalsVisibleTo
    /// next to its ThemeInfo attribute, whose WPF assembly it lacks, so reflection stands in.
    /// </summary>
    static class Internals
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

        public static Type LicenseValidator2
        {
            get { return typeof(Key).Assembly.GetType("Licensing.LicenseValidator2", true); }
        }

        public static object Call(Type type, string method, params object[] args)
        {
            return type.GetMethod(method, Any).Invoke(null, args);
        }

        public static object Field(object instance, string field)
        {
            return instance.GetType().GetField(field, Any).GetValue(instance);
        }
    }
}
