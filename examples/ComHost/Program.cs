using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;

namespace ComHost
{
    /// <summary>
    /// The practice program's side of a COM class, as there is no COM here: creates the class by
    /// its ProgId or full name from the given assembly, as CreateObject would, then calls its
    /// methods by name on that one instance, each argument converted from text to the parameter's
    /// type, and prints each result (and each out parameter). A static class (or a static method)
    /// is called without an instance. Where a method takes a listener (an interface), the host
    /// passes its own, which prints each call made on it, whatever the argument's text; after that
    /// call it pumps WinForms messages until a line (or the end) comes on its input, then goes on.
    /// With -stay, it stays that many seconds after the last call, as the practice program stays
    /// open while the class finishes what it does in the background.
    ///
    /// ComHost.exe [-stay SECONDS] ASSEMBLY PROGID|CLASS METHOD [ARG...] [-- METHOD [ARG...]]...
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            int stay = args.Length > 1 && args[0] == "-stay" ? int.Parse(args[1]) : 0;
            if (stay > 0) args = args.Skip(2).ToArray();
            if (args.Length < 3)
            {
                Console.Error.WriteLine("ComHost.exe [-stay SECONDS] ASSEMBLY PROGID|CLASS METHOD [ARG...] [-- METHOD [ARG...]]...");
                return 2;
            }
            Assembly assembly = Assembly.LoadFrom(args[0]);
            Type type = assembly.GetTypes().FirstOrDefault(t => t.FullName == args[1]
                || t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(p => p.Value == args[1]));
            if (type == null)
            {
                Console.Error.WriteLine("No class " + args[1] + " in " + args[0]);
                return 2;
            }
            object instance = type.IsAbstract && type.IsSealed ? null : Activator.CreateInstance(type);

            int failed = 0;
            var call = new List<string>();
            foreach (string arg in args.Skip(2).Concat(new[] { "--" }))
            {
                if (arg != "--")
                {
                    call.Add(arg);
                    continue;
                }
                if (!Call(type, instance, call[0], call.Skip(1).ToArray())) failed++;
                call.Clear();
            }
            Thread.Sleep(stay * 1000);
            return failed == 0 ? 0 : 1;
        }

        static bool Call(Type type, object instance, string name, string[] values)
        {
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Count(p => !p.IsOut) == values.Length);
            if (method == null)
            {
                Console.WriteLine(name + ": no public method with " + values.Length + " arguments");
                return false;
            }
            ParameterInfo[] parameters = method.GetParameters();
            var arguments = new object[parameters.Length];
            int next = 0;
            for (int i = 0; i < parameters.Length; i++)
                if (!parameters[i].IsOut) arguments[i] = Convert(values[next++], parameters[i].ParameterType);

            object result;
            try
            {
                result = method.Invoke(instance, arguments);
            }
            catch (TargetInvocationException ex)
            {
                Console.WriteLine(name + " threw " + ex.InnerException.GetType().Name + ": " + ex.InnerException.Message);
                return false;
            }
            Console.WriteLine(name + " = " + (method.ReturnType == typeof(void) ? "(void)" : Show(result)));
            for (int i = 0; i < parameters.Length; i++)
                if (parameters[i].IsOut) Console.WriteLine("  " + parameters[i].Name + " = " + Show(arguments[i]));
            if (parameters.Any(p => p.ParameterType.IsInterface)) PumpUntilInput();
            return true;
        }

        static void PumpUntilInput()
        {
            bool stopped = false;
            new Thread(() => { Console.In.ReadLine(); stopped = true; }) { IsBackground = true }.Start();
            while (!stopped)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>The host's listener: prints each call made on it.</summary>
        class Listener : RealProxy
        {
            public Listener(Type listener) : base(listener) { }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                Console.WriteLine("listener." + call.MethodName + "(" + string.Join(", ", call.InArgs.Select(Show)) + ")");
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
        }

        static object Convert(string value, Type type)
        {
            if (type.IsInterface) return new Listener(type).GetTransparentProxy();
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);
        }

        static string Show(object value)
        {
            if (value == null) return "(null)";
            if (value.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object)) return value.ToString();
            // An object with no text of its own (a response) is shown by its public properties.
            return "{" + string.Join(", ", value.GetType().GetProperties().Select(p => p.Name + "=" + Show(p.GetValue(value)))) + "}";
        }
    }
}
