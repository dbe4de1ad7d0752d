// Stand-in for SENS (System Event Notification Service, SensTypeLib interop) of a Windows host.
// Sens.Publish delivers an event to every saved, enabled TransientSubscription of the COMAdmin
// stand-in with that event class and method name, calling the subscriber through its interface.
// Events come in as lines appended to a text file, named by LOGINREPORTLITE_SENS_EVENTS or
// sens-events.txt beside the program: "DisplayLock CONTOSO\alice" (ISensLogon),
// "Logon CONTOSO\bob 2" (ISensLogon2, with the session id).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using COMAdmin;

namespace SensTypeLib
{
    public interface ISensLogon
    {
        void Logon(string bstrUserName);
        void Logoff(string bstrUserName);
        void StartShell(string bstrUserName);
        void DisplayLock(string bstrUserName);
        void DisplayUnlock(string bstrUserName);
        void StartScreenSaver(string bstrUserName);
        void StopScreenSaver(string bstrUserName);
    }

    public interface ISensLogon2
    {
        void Logon(string bstrUserName, uint dwSessionId);
        void Logoff(string bstrUserName, uint dwSessionId);
        void SessionDisconnect(string bstrUserName, uint dwSessionId);
        void SessionReconnect(string bstrUserName, uint dwSessionId);
        void PostShell(string bstrUserName, uint dwSessionId);
    }

    public static class Sens
    {
        private static readonly Dictionary<Guid, Type> EventClasses = new Dictionary<Guid, Type>
        {
            { new Guid("{d5978630-5b9f-11d1-8dd2-00aa004abd5e}"), typeof(ISensLogon) },
            { new Guid("{d5978650-5b9f-11d1-8dd2-00aa004abd5e}"), typeof(ISensLogon2) },
        };
        private static Timer watcher;
        private static long position;

        /// <summary>Delivers one event line, e.g. "Logon CONTOSO\bob 2"; returns how many subscribers got it.</summary>
        public static int Publish(string line)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            List<CatalogObject> subscriptions;
            lock (COMAdminCatalogClass.TransientSubscriptions)
            {
                subscriptions = COMAdminCatalogClass.TransientSubscriptions.Where(s =>
                    Equals(s.Values["Enabled"], true) && (string)s.Values["MethodName"] == words[0]).ToList();
            }
            int delivered = 0;
            foreach (var subscription in subscriptions)
            {
                Type eventInterface = EventClasses[new Guid((string)subscription.Values["EventCLSID"])];
                MethodInfo method = eventInterface.GetMethod(words[0]);
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length != words.Length - 1)
                {
                    continue;
                }
                object[] args = parameters.Select((p, i) => Convert.ChangeType(words[i + 1], p.ParameterType)).ToArray();
                method.Invoke(subscription.Values["SubscriberInterface"], args);
                delivered++;
            }
            return delivered;
        }

        /// <summary>Starts delivering the lines that are appended to the event file from now on.</summary>
        internal static void WatchEventFile()
        {
            if (watcher != null)
            {
                return;
            }
            string file = Environment.GetEnvironmentVariable("LOGINREPORTLITE_SENS_EVENTS")
                ?? Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "sens-events.txt");
            position = File.Exists(file) ? new FileInfo(file).Length : 0;
            watcher = new Timer(_ => ReadEventFile(file), null, 500, 500);
        }

        private static void ReadEventFile(string file)
        {
            lock (EventClasses)
            {
                try
                {
                    if (!File.Exists(file))
                    {
                        return;
                    }
                    using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    {
                        stream.Position = position;
                        var reader = new StreamReader(stream);
                        string text = reader.ReadToEnd();
                        int end = text.LastIndexOf('\n') + 1;
                        position += reader.CurrentEncoding.GetByteCount(text.Substring(0, end));
                        foreach (string line in text.Substring(0, end).Split('\n').Where(l => l.Trim().Length > 0))
                        {
                            Publish(line.Trim());
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("SENS stand-in: " + e);
                }
            }
        }
    }
}
