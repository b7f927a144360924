using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using App.Interop;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Interop.Tests
{
    /// <summary>
    /// Starts MainForm as the program does, with its files in a folder of the tests' own, and
    /// reaches its private members by reflection.
    /// </summary>
    public static class FormAccess
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "app-interop-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Application.ProductName as the program's own code sees it.
        /// </summary>
        public static readonly string ProductName = ((AssemblyProductAttribute)typeof(MainForm).Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;

        static FormAccess()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
        }

        public static MainForm Start()
        {
            return new MainForm();
        }

        public static T Get<T>(MainForm form, string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static void Set(MainForm form, string name, object value)
        {
            typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, value);
        }

        public static object Call(MainForm form, string name, params object[] args)
        {
            try
            {
                return typeof(MainForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }
}
