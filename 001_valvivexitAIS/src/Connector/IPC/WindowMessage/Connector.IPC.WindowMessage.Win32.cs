using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace valvivex.it.AIS.Connector.IPC.WindowMessage
{
    /// <summary>
    /// Chiamate Win32 per i Windows Messages: ricerca della finestra, registrazione e invio dei messaggi.
    /// Sotto Mono non c'è user32: le stesse chiamate passano per il driver di System.Windows.Forms (XplatUI),
    /// che recapita il messaggio alla WndProc della finestra sul thread che l'ha creata.
    /// </summary>
    internal static class WindowMessage
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegisterWindowMessageW")]
        private static extern int RegisterWindowMessageWin32(string lpString);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "SendMessageW")]
        private static extern IntPtr SendMessageWin32(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        private static readonly bool mono = Type.GetType("Mono.Runtime") != null;
        private static readonly Assembly winForms = typeof(NativeWindow).Assembly;
        private static readonly BindingFlags members = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<string, int> registered = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Handle della finestra con il titolo dato (FindWindow), IntPtr.Zero se non esiste.
        /// </summary>
        public static IntPtr getWindowId(string className, string title)
        {
            if (!mono)
            {
                return FindWindow(className, title);
            }
            Type hwnd = winForms.GetType("System.Windows.Forms.Hwnd");
            Hashtable windows = (Hashtable)hwnd.GetField("windows", members).GetValue(null);
            lock (windows)
            {
                foreach (object window in windows.Values)
                {
                    object[] args = new object[] { hwnd.GetProperty("Handle", members).GetValue(window), null };
                    if ((bool)winForms.GetType("System.Windows.Forms.XplatUI").GetMethod("GetText", members).Invoke(null, args) && (string)args[1] == title)
                    {
                        return (IntPtr)args[0];
                    }
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Identificativo del messaggio registrato con quel nome: lo stesso per ogni chiamata con lo stesso nome.
        /// </summary>
        public static int RegisterWindowMessage(string name)
        {
            if (!mono)
            {
                return RegisterWindowMessageWin32(name);
            }
            lock (registered)
            {
                int id;
                if (!registered.TryGetValue(name, out id))
                {
                    id = 0xC000 + registered.Count;
                    registered.Add(name, id);
                }
                return id;
            }
        }

        /// <summary>
        /// Invia il messaggio registrato alla finestra con il titolo dato.
        /// </summary>
        public static void SendMessage(string title, string messageName)
        {
            IntPtr handle = getWindowId(null, title);
            int message = RegisterWindowMessage(messageName);
            if (handle == IntPtr.Zero)
            {
                return;
            }
            if (!mono)
            {
                SendMessageWin32(handle, message, IntPtr.Zero, IntPtr.Zero);
                return;
            }
            Type msg = winForms.GetType("System.Windows.Forms.Msg");
            winForms.GetType("System.Windows.Forms.XplatUI").GetMethod("SendMessage", members, null, new Type[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null)
                .Invoke(null, new object[] { handle, Enum.ToObject(msg, message), IntPtr.Zero, IntPtr.Zero });
        }
    }
}
