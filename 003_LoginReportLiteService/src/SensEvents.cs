/*
 * Registers this process for Windows SENS logon notifications through the COM+ admin catalog and
 * turns each notification into a report. The SensEvents constructor builds one handler object per
 * SENS interface and then adds eight transient subscriptions. Four go to the ISensLogon handler
 * and four to the ISensLogon2 handler, and each names one interface method. When SENS calls a
 * subscribed method, the handler re-reads config.xml and drops the event if its bit in
 * intNotificationEvent is clear. Otherwise it fills a NotificationEvent from the user name, this
 * host and, for ISensLogon2, the session id, and sends it to any mix of the Windows event log, a
 * file and email chosen by intNotificationMethod.
 */
using System;
using System.Runtime.InteropServices;
using SensTypeLib;
using COMAdmin;

namespace LoginReportLiteService
{
    /// <summary>
    /// Creating an instance is what makes the subscriptions. Building a second SensEvents adds a
    /// second set of eight subscriptions, each set bound to its own pair of handler objects.
    /// </summary>
    public sealed class SensEvents
    {
        /// <summary>
        /// Event class id used as EventCLSID for every ISensLogon subscription.
        /// SENSGUID_EVENTCLASS_LOGON2 below plays the same role for ISensLogon2 subscriptions.
        /// </summary>
        private static readonly Guid SENSGUID_EVENTCLASS_LOGON = 
            new Guid("{d5978630-5b9f-11d1-8dd2-00aa004abd5e}");
        private static readonly Guid SENSGUID_EVENTCLASS_LOGON2 =
            new Guid("{d5978650-5b9f-11d1-8dd2-00aa004abd5e}");
        /// <summary>
        /// Handler instances stored as SubscriberInterface. One object receives all four of its
        /// interface's subscriptions, so its funcLib, logger and config path are shared across
        /// those events.
        /// </summary>
        private SensLogonEventHandler _SensLogonEventHandler;
        private SensLogon2EventHandler _SensLogon2EventHandler;

        /// <summary>
        /// The handlers must exist before any Subscribe call, because each subscription stores the
        /// field's current value as SubscriberInterface. With the order swapped, every subscription
        /// would be given null.
        /// </summary>
        public SensEvents()
        {
            // Each handler constructor reads config.xml, so an exception from that read surfaces
            // here, before a single subscription has been added.
            _SensLogonEventHandler = new SensLogonEventHandler();
            _SensLogon2EventHandler = new SensLogon2EventHandler();
            COMAdminCatalogClass objCatalog = new COMAdminCatalogClass();
            // Entries in TransientSubscriptions point at a live object rather than a registered
            // class. That is why a handler instance, not a CLSID, is stored, and why the
            // subscriptions have to be made again each time this constructor runs.
            ICatalogCollection colSubscriptions = (ICatalogCollection)objCatalog.GetCollection("TransientSubscriptions");

            // Each string must match an ISensLogon method name exactly, for example DisplayUnlock
            // and not the enum spelling DisplayUnLock. Logon, Logoff and StartShell of this
            // interface are not subscribed.
            SubscribeToSensLogonEvent(colSubscriptions, "DisplayLock");
            SubscribeToSensLogonEvent(colSubscriptions, "DisplayUnlock");
            SubscribeToSensLogonEvent(colSubscriptions, "StartScreenSaver");
            SubscribeToSensLogonEvent(colSubscriptions, "StopScreenSaver");

            // Logon and Logoff are taken from ISensLogon2, whose methods also pass dwSessionId, so
            // these reports carry real session details. PostShell is not subscribed.
            SubscribeToSensLogon2Event(colSubscriptions, "Logon");
            SubscribeToSensLogon2Event(colSubscriptions, "Logoff");
            SubscribeToSensLogon2Event(colSubscriptions, "SessionDisconnect");
            SubscribeToSensLogon2Event(colSubscriptions, "SessionReconnect");
        }

        /// <summary>
        /// Adds one transient subscription that routes a single ISensLogon method to
        /// _SensLogonEventHandler. Add returns a new blank catalog object whose properties are set
        /// one by one and stored only by SaveChanges, which commits this entry before the next call
        /// adds another. For strMethodName "DisplayLock" the entry is named "Subscription to SENS
        /// ISensLogon:DisplayLock Event".
        /// </summary>
        private void SubscribeToSensLogonEvent(ICatalogCollection subCollection, string strMethodName)
        {
            ICatalogObject objSubscription = (ICatalogObject)subCollection.Add();
            objSubscription.set_Value("EventCLSID", SENSGUID_EVENTCLASS_LOGON.ToString("B")); //form: "{d5978630-5b9f-11d1-8dd2-00aa004abd5e}"
            objSubscription.set_Value("Name", "Subscription to SENS ISensLogon:" + strMethodName + " Event");
            // MethodName narrows delivery to this one interface method, which is why the
            // constructor makes a separate subscription for each method it wants.
            objSubscription.set_Value("MethodName", strMethodName);
            objSubscription.set_Value("SubscriberInterface", _SensLogonEventHandler);
            objSubscription.set_Value("Enabled", true);
            objSubscription.set_Value("PerUser", true);
            subCollection.SaveChanges();
        }

        /// <summary>
        /// Same steps as SubscribeToSensLogonEvent, but with the ISensLogon2 event class and
        /// _SensLogon2EventHandler as receiver, so only names declared on ISensLogon2 belong here.
        /// For "SessionDisconnect" the entry reads "Subscription to SENS
        /// ISensLogon2:SessionDisconnect Event".
        /// </summary>
        private void SubscribeToSensLogon2Event(ICatalogCollection subCollection, string strMethodName)
        {
            ICatalogObject objSubscription = (ICatalogObject)subCollection.Add();
            objSubscription.set_Value("EventCLSID", SENSGUID_EVENTCLASS_LOGON2.ToString("B")); //form: "{d5978650-5b9f-11d1-8dd2-00aa004abd5e}"
            objSubscription.set_Value("Name", "Subscription to SENS ISensLogon2:" + strMethodName + " Event");
            objSubscription.set_Value("MethodName", strMethodName);
            // The receiver must implement ISensLogon2, matching the event class set on EventCLSID
            // above.
            objSubscription.set_Value("SubscriberInterface", _SensLogon2EventHandler);
            objSubscription.set_Value("Enabled", true);
            objSubscription.set_Value("PerUser", true);
            subCollection.SaveChanges();
        }

        /// <summary>
        /// Receives ISensLogon calls. Only the display lock and screen saver methods report
        /// anything. Each one re-reads the config, tests its event bit, builds a NotificationEvent
        /// whose session fields are fixed "N/A" values, and then writes it to the selected outputs.
        /// </summary>
        public class SensLogonEventHandler : ISensLogon
        {
            /// <summary>
            /// Set once in the constructor and reused by every event call. funcLib does the config
            /// reads, file output and mail sending through ReadConfig, WriteFileEventMsg and
            /// SendEventMail, while logger is written to only after an email attempt.
            /// </summary>
            private FunctionLibrary funcLib;
            private Ingenious.LoggerLibrary.Logger logger;
            /// <summary>
            /// Full path of config.xml, fixed at construction and read again by every event method.
            /// </summary>
            string strConfigFileName = string.Empty;
            /// <summary>
            /// Reads config.xml once, only to get enumSystemLogLevel for both the logger and
            /// funcLib. That level is not refreshed later, so changing it in the file affects only
            /// handlers built afterwards, while the notification masks are re-read on every event.
            /// </summary>
            public SensLogonEventHandler()
            {
                // Under mono-service ApplicationBase has no trailing separator, so the paths are
                // built with Path.Combine.
                string strApplicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                strConfigFileName = System.IO.Path.Combine(strApplicationBase, "config.xml");
                funcLib = new FunctionLibrary();
                xmlLoginReportLiteConfig xmlData = funcLib.ReadConfig<xmlLoginReportLiteConfig>(strConfigFileName);
                // ログの初期化
                string strLogFile = System.IO.Path.Combine(strApplicationBase, "Logs\\LoginReportLite.log");
                logger = new Ingenious.LoggerLibrary.Logger();
                logger.strLogFileName = strLogFile;
                logger.logLevel = xmlData.config.enumSystemLogLevel;
                funcLib.SetLogLevel(xmlData.config.enumSystemLogLevel);
            }
            public void DisplayLock([In, MarshalAs(UnmanagedType.BStr)] string bstrUserName)
            {
                // A fresh read on each event: the masks tested below come from the file as it is
                // now, not from the copy read in the constructor.
                xmlLoginReportLiteConfig xmlData = funcLib.ReadConfig<xmlLoginReportLiteConfig>(strConfigFileName);
                // イベントの監視チェック
                if ((xmlData.config.intNotificationEvent & Constants.REPORT_EVENT_DISPLAYLOCK) == 0)
                    return;   // SensDisplayLockのイベントを監視しない設定である場合(0ビット目が「0」に設定されている場合)は、return
                // Everything from here on runs only for an enabled event. If intNotificationEvent
                // is 0, every handler in this file returns at its bit test and nothing is
                // reported.
                NotificationEvent arg = new NotificationEvent();
                // Local time on a 24-hour clock with whole seconds. The event log text below does
                // not include this field; it reaches only WriteFileEventMsg and SendEventMail
                // through arg.
                arg.strTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // The type is the enum name in upper case, so DisplayLock becomes "DISPLAYLOCK".
                // The same enum value cast to int becomes the event log event id below.
                arg.strEventType = SensLogonEventType.DisplayLock.ToString().ToUpper();
                char[] delimiter = { '\\' };
                string[] sArray = bstrUserName.Split(delimiter);
                arg.strDomain = sArray[0];
                arg.strUserName = sArray[1];
                // Host name and address describe the machine running this code, not the client.
                // The event log labels the address TargetIPv4Address.
                arg.strTargetHostName = System.Net.Dns.GetHostName();
                arg.strTargetAddress = SessionInfo.getIPAddress();
                arg.strSessionId = "N/A";    //SensDisplayLockはSessionIdを取得できないため、「N/A」を設定
                arg.strConnectState = "N/A";   // 同上
                arg.strWinStationName = "N/A";    // 同上
                arg.strClientProtocol = "N/A";    // 同上
                arg.strClientName = "Console";  // SensDisplayLockは常にLocal Consoleからのイベントであるため、「Console」を設定
                arg.strClientAddress = "N/A";    // 同上
                // The three output flags are tested independently, so any combination works, and
                // they run in the order event log, file, email. With intNotificationMethod at 0,
                // the event is built but goes nowhere.
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_EVENTLOG) != 0)
                {
                    // The message lists the fields one per line with CRLF endings, always in this
                    // order, and is written as an Information entry under source
                    // "LoginReportLite". If that source is not yet registered, WriteEntry tries to
                    // create it, which needs administrative rights.
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.Append("An following event occured.\r\n");
                    sb.Append("Event: " + arg.strEventType + "\r\n");
                    sb.Append("Domain: " + arg.strDomain + "\r\n");
                    sb.Append("Username: " + arg.strUserName + "\r\n");
                    sb.Append("TargetHostName: " + arg.strTargetHostName + "\r\n");
                    sb.Append("TargetIPv4Address: " + arg.strTargetAddress + "\r\n");
                    sb.Append("SessionId: " + arg.strSessionId + "\r\n");
                    sb.Append("WinStationName: " + arg.strWinStationName + "\r\n");
                    sb.Append("ClientName: " + arg.strClientName + "\r\n");
                    sb.Append("ClientAddress: " + arg.strClientAddress + "\r\n");
                    sb.Append("ClientProtocol: " + arg.strClientProtocol + "\r\n");
                    sb.Append("ConnectState: " + arg.strConnectState + "\r\n");
                    // Event id 2 here, from (int)SensLogonEventType.DisplayLock.
                    System.Diagnostics.EventLog.WriteEntry("LoginReportLite", sb.ToString(),
                        System.Diagnostics.EventLogEntryType.Information,
                         (int)SensLogonEventType.DisplayLock);
                }
                // イベントファイル出力要求がある場合
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_FILE) != 0)
                {
                    // No try/catch surrounds the outputs, so an exception from WriteEntry above
                    // would stop both the file and email outputs for this event.
                    funcLib.WriteFileEventMsg(arg);
                }
                // Email通知要求がある場合
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_MAIL) != 0)
                {
                    // SendEventMail reports success as a bool, and only that result is logged:
                    // success at DEBUG, failure at ERROR. A successful send shows in the log only
                    // when the logger's level lets DEBUG through.
                    if (funcLib.SendEventMail(arg))
                    {
                        logger.write(Ingenious.LoggerLibrary.LogLevel.DEBUG
                        , funcLib.GetCurrentFunctionInfo(System.Reflection.MethodInfo.GetCurrentMethod())
                        , "Succeeded in the email transmission.");
                    }
                    else
                    {
                        logger.write(Ingenious.LoggerLibrary.LogLevel.ERROR
                        , funcLib.GetCurrentFunctionInfo(System.Reflection.MethodInfo.GetCurrentMethod())
                        , "Failed in the email transmission.");
                    }
                }
            }
            /// <summary>
            /// Same flow as DisplayLock, keyed on REPORT_EVENT_DISPLAYUNLOCK. It reports the type
            /// "DISPLAYUNLOCK" with event id 3.
            /// </summary>
            public void DisplayUnlock([In, MarshalAs(UnmanagedType.BStr)] string bstrUserName)
            {
                xmlLoginReportLiteConfig xmlData = funcLib.ReadConfig<xmlLoginReportLiteConfig>(strConfigFileName);
                // イベントの監視チェック
                if ((xmlData.config.intNotificationEvent & Constants.REPORT_EVENT_DISPLAYUNLOCK) == 0)
                    return;   // SensDisplayUnlockのイベントを監視しない設定である場合(1ビット目が「0」に設定されている場合)は、return
                NotificationEvent arg = new NotificationEvent();
                arg.strTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // The enum member is spelled DisplayUnLock, so after ToUpper the type string is
                // still "DISPLAYUNLOCK".
                arg.strEventType = SensLogonEventType.DisplayUnLock.ToString().ToUpper();
                char[] delimiter = { '\\' };
                string[] sArray = bstrUserName.Split(delimiter);
                arg.strDomain = sArray[0];
                arg.strUserName = sArray[1];
                arg.strTargetHostName = System.Net.Dns.GetHostName();
                arg.strTargetAddress = SessionInfo.getIPAddress();
                arg.strSessionId = "N/A";    //SensDisplayUnlockはSessionIdを取得できないため、「N/A」を設定
                arg.strConnectState = "N/A";   // 同上
                arg.strWinStationName = "N/A";    // 同上
                arg.strClientProtocol = "N/A";    // 同上
                arg.strClientName = "Console";  // SensDisplayUnlockは常にLocal Consoleからのイベントであるため、「Console」を設定
                arg.strClientAddress = "N/A";    // 同上
                // The event log, file and email steps below match DisplayLock apart from the event
                // id.
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_EVENTLOG) != 0)
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.Append("An following event occured.\r\n");
                    sb.Append("Event: " + arg.strEventType + "\r\n");
                    sb.Append("Domain: " + arg.strDomain + "\r\n");
                    sb.Append("Username: " + arg.strUserName + "\r\n");
                    sb.Append("TargetHostName: " + arg.strTargetHostName + "\r\n");
                    sb.Append("TargetIPv4Address: " + arg.strTargetAddress + "\r\n");
                    sb.Append("SessionId: " + arg.strSessionId + "\r\n");
                    sb.Append("WinStationName: " + arg.strWinStationName + "\r\n");
                    sb.Append("ClientName: " + arg.strClientName + "\r\n");
                    sb.Append("ClientAddress: " + arg.strClientAddress + "\r\n");
                    sb.Append("ClientProtocol: " + arg.strClientProtocol + "\r\n");
                    sb.Append("ConnectState: " + arg.strConnectState + "\r\n");
                    // Event id 3, from DisplayUnLock.
                    System.Diagnostics.EventLog.WriteEntry("LoginReportLite", sb.ToString(),
                        System.Diagnostics.EventLogEntryType.Information,
                         (int)SensLogonEventType.DisplayUnLock);
                }
                // イベントファイル出力要求がある場合
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_FILE) != 0)
                {
                    funcLib.WriteFileEventMsg(arg);
                }
                // Email通知要求がある場合
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_MAIL) != 0)
                {
                    // A failed send is logged at ERROR and the method simply returns; nothing
                    // retries the mail.
                    if (funcLib.SendEventMail(arg))
                    {
                        logger.write(Ingenious.LoggerLibrary.LogLevel.DEBUG
                        , funcLib.GetCurrentFunctionInfo(System.Reflection.MethodInfo.GetCurrentMethod())
                        , "Succeeded in the email transmission.");
                    }
                    else
                    {
                        logger.write(Ingenious.LoggerLibrary.LogLevel.ERROR
                        , funcLib.GetCurrentFunctionInfo(System.Reflection.MethodInfo.GetCurrentMethod())
                        , "Failed in the email transmission.");
                    }
                }
            }
            /// <summary>
            /// Same flow as DisplayLock, keyed on REPORT_EVENT_STARTSCREENSAVER. It reports
            /// "STARTSCREENSAVER" with event id 4.
            /// </summary>
            public void StartScreenSaver([In, MarshalAs(UnmanagedType.BStr)] string bstrUserName)
            {
                xmlLoginReportLiteConfig xmlData = funcLib.ReadConfig<xmlLoginReportLiteConfig>(strConfigFileName);
                // イベントの監視チェック
                if ((xmlData.config.intNotificationEvent & Constants.REPORT_EVENT_STARTSCREENSAVER) == 0)
                    return;   // SensStartScreenSaverのイベントを監視しない設定である場合(2ビット目が「0」に設定されている場合)は、return
                NotificationEvent arg = new NotificationEvent();
                arg.strTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                arg.strEventType = SensLogonEventType.StartScreenSaver.ToString().ToUpper();
                char[] delimiter = { '\\' };
                string[] sArray = bstrUserName.Split(delimiter);
                arg.strDomain = sArray[0];
                arg.strUserName = sArray[1];
                arg.strTargetHostName = System.Net.Dns.GetHostName();
                // getIPAddress is called for every reported event rather than once per handler, so
                // the address reflects the machine's state at event time.
                arg.strTargetAddress = SessionInfo.getIPAddress();
                arg.strSessionId = "N/A";    //SensStartScreenSaverはSessionIdを取得できないため、「N/A」を設定
                arg.strConnectState = "N/A";   // 同上
                arg.strWinStationName = "N/A";    // 同上
                arg.strClientProtocol = "N/A";    // 同上
                arg.strClientName = "Console";  // SensStartScreenSaverは常にLocal Consoleからのイベントであるため、「Console」を設定
                arg.strClientAddress = "N/A";    // 同上
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_EVENTLOG) != 0)
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.Append("An following event occured.\r\n");
                    sb.Append("Event: " + arg.strEventType + "\r\n");
                    sb.Append("Domain: " + arg.strDomain + "\r\n");
                    sb.Append("Username: " + arg.strUserName + "\r\n");
                    sb.Append("TargetHostName: " + arg.strTargetHostName + "\r\n");
                    sb.Append("TargetIPv4Address: " + arg.strTargetAddress + "\r\n");
                    sb.Append("SessionId: " + arg.strSessionId + "\r\n");
                    sb.Append("WinStationName: " + arg.strWinStationName + "\r\n");
                    sb.Append("ClientName: " + arg.strClientName + "\r\n");
                    sb.Append("ClientAddress: " + arg.strClientAddress + "\r\n");
                    sb.Append("ClientProtocol: " + arg.strClientProtocol + "\r\n");
                    sb.Append("ConnectState: " + arg.strConnectState + "\r\n");
                    // Event id 4, from StartScreenSaver.
                    System.Diagnostics.EventLog.WriteEntry("LoginReportLite", sb.ToString(),
                        System.Diagnostics.EventLogEntryType.Information,
                         (int)SensLogonEventType.StartScreenSaver);
                }
                // イベントファイル出力要求がある場合
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_FILE) != 0)
                {
                    funcLib.WriteFileEventMsg(arg);
                }
                // Email通知要求がある場合
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_MAIL) != 0)
                {
                    if (funcLib.SendEventMail(arg))
                    {
                        logger.write(Ingenious.LoggerLibrary.LogLevel.DEBUG
                        , funcLib.GetCurrentFunctionInfo(System.Reflection.MethodInfo.GetCurrentMethod())
                        , "Succeeded in the email transmission.");
                    }
                    else
                    {
                        logger.write(Ingenious.LoggerLibrary.LogLevel.ERROR
                        , funcLib.GetCurrentFunctionInfo(System.Reflection.MethodInfo.GetCurrentMethod())
                        , "failed in the email transmission.");
                    }
                }
            }
            /// <summary>
            /// Same flow as DisplayLock, keyed on REPORT_EVENT_STOPSCREENSAVER. It reports
            /// "STOPSCREENSAVER" with event id 5.
            /// </summary>
            public void StopScreenSaver([In, MarshalAs(UnmanagedType.BStr)] string bstrUserName)
            {
                xmlLoginReportLiteConfig xmlData = funcLib.ReadConfig<xmlLoginReportLiteConfig>(strConfigFileName);
                // イベントの監視チェック
                if ((xmlData.config.intNotificationEvent & Constants.REPORT_EVENT_STOPSCREENSAVER) == 0)
                    return;   // SensStopScreenSaverのイベントを監視しない設定である場合(3ビット目が「0」に設定されている場合)は、return
                NotificationEvent arg = new NotificationEvent();
                arg.strTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                arg.strEventType = SensLogonEventType.StopScreenSaver.ToString().ToUpper();
                char[] delimiter = { '\\' };
                string[] sArray = bstrUserName.Split(delimiter);
                arg.strDomain = sArray[0];
                arg.strUserName = sArray[1];
                arg.strTargetHostName = System.Net.Dns.GetHostName();
                arg.strTargetAddress = SessionInfo.getIPAddress();
                arg.strSessionId = "N/A";    //SensStopScreenSaverはSessionIdを取得できないため、「N/A」を設定
                arg.strConnectState = "N/A";   // 同上
                arg.strWinStationName = "N/A";    // 同上
                arg.strClientProtocol = "N/A";    // 同上
                arg.strClientName = "Console";  // SensStopScreenSaverは常にLocal Consoleからのイベントであるため、「Console」を設定
                arg.strClientAddress = "N/A";    // 同上
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_EVENTLOG) != 0)
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.Append("An following event occured.\r\n");
                    sb.Append("Event: " + arg.strEventType + "\r\n");
                    sb.Append("Domain: " + arg.strDomain + "\r\n");
                    sb.Append("Username: " + arg.strUserName + "\r\n");
                    sb.Append("TargetHostName: " + arg.strTargetHostName + "\r\n");
                    sb.Append("TargetIPv4Address: " + arg.strTargetAddress + "\r\n");
                    sb.Append("SessionId: " + arg.strSessionId + "\r\n");
                    sb.Append("WinStationName: " + arg.strWinStationName + "\r\n");
                    sb.Append("ClientName: " + arg.strClientName + "\r\n");
                    sb.Append("ClientAddress: " + arg.strClientAddress + "\r\n");
                    sb.Append("ClientProtocol: " + arg.strClientProtocol + "\r\n");
                    sb.Append("ConnectState: " + arg.strConnectState + "\r\n");
                    // Event id 5, from StopScreenSaver.
                    System.Diagnostics.EventLog.WriteEntry("LoginReportLite", sb.ToString(),
                        System.Diagnostics.EventLogEntryType.Information,
                         (int)SensLogonEventType.StopScreenSaver);
                }
                // イベントファイル出力要求がある場合
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_FILE) != 0)
                {
                    funcLib.WriteFileEventMsg(arg);
                }
                // Email通知要求がある場合
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_MAIL) != 0)
                {
                    if (funcLib.SendEventMail(arg))
                    {
                        logger.write(Ingenious.LoggerLibrary.LogLevel.DEBUG
                        , funcLib.GetCurrentFunctionInfo(System.Reflection.MethodInfo.GetCurrentMethod())
                        , "Succeeded in the email transmission.");
                    }
                    else
                    {
                        logger.write(Ingenious.LoggerLibrary.LogLevel.ERROR
                        , funcLib.GetCurrentFunctionInfo(System.Reflection.MethodInfo.GetCurrentMethod())
                        , "Failed in the email transmission.");
                    }
                }
            }
            /// <summary>
            /// Logoff, Logon and StartShell are required by ISensLogon but have empty bodies. The
            /// constructor subscribes none of them; logon and logoff are reported through
            /// SensLogon2EventHandler instead.
            /// </summary>
            public void Logoff([In, MarshalAs(UnmanagedType.BStr)] string bstrUserName)
            {
            }
            public void Logon([In, MarshalAs(UnmanagedType.BStr)] string bstrUserName)
            {
            }
            public void StartShell([In, MarshalAs(UnmanagedType.BStr)] string bstrUserName)
            {
            }
        }

        /// <summary>
        /// Receives ISensLogon2 calls. Unlike SensLogonEventHandler, its methods get dwSessionId
        /// and use it to fill the session fields from SessionInfo's WTS queries instead of "N/A".
        /// It is private, so only SensEvents creates it; COM reaches it through the object passed
        /// as SubscriberInterface.
        /// </summary>
        private class SensLogon2EventHandler : ISensLogon2
        {
            /// <summary>
            /// Same roles as the fields of SensLogonEventHandler. This handler has its own
            /// FunctionLibrary and Logger, but its logger writes to the same file path.
            /// </summary>
            private FunctionLibrary funcLib;
            Ingenious.LoggerLibrary.Logger logger;
            string strConfigFileName = string.Empty;
            /// <summary>
            /// Builds the same config path, log file and log level as SensLogonEventHandler's
            /// constructor, so both handlers read the same config.xml.
            /// </summary>
            public SensLogon2EventHandler()
            {
                string strApplicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                strConfigFileName = System.IO.Path.Combine(strApplicationBase, "config.xml");
                funcLib = new FunctionLibrary();
                xmlLoginReportLiteConfig xmlData = funcLib.ReadConfig<xmlLoginReportLiteConfig>(strConfigFileName);
                // ログの初期化
                string strLogFile = System.IO.Path.Combine(strApplicationBase, "Logs\\LoginReportLite.log");
                logger = new Ingenious.LoggerLibrary.Logger();
                logger.strLogFileName = strLogFile;
                logger.logLevel = xmlData.config.enumSystemLogLevel;
                funcLib.SetLogLevel(xmlData.config.enumSystemLogLevel);
            }
            /// <summary>
            /// Unlike the ISensLogon methods, these parameters carry no explicit BStr attribute.
            /// COM interop marshals string parameters of COM interfaces as BSTR by default, so both
            /// forms receive the same text.
            /// </summary>
            public void Logon(string bstrUserName, uint dwSessionId)
            {
                // Re-read per event, as in the ISensLogon handler, so enabling or disabling logon
                // reporting in the file affects the next logon.
                xmlLoginReportLiteConfig xmlData = funcLib.ReadConfig<xmlLoginReportLiteConfig>(strConfigFileName);
                // イベントの監視チェック
                if ((xmlData.config.intNotificationEvent & Constants.REPORT_EVENT_LOGON) == 0)
                    return;   // SensLogonイベントを監視しない設定である場合(4ビット目が「0」に設定されている場合)は、return
                NotificationEvent arg = new NotificationEvent();
                arg.strTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // Logon maps to "LOGON" here and to event id 0 in the event log entry.
                arg.strEventType = SensLogonEventType.Logon.ToString().ToUpper();
                char[] delimiter = { '\\' };
                string[] sArray = bstrUserName.Split(delimiter);
                arg.strDomain = sArray[0];
                arg.strUserName = sArray[1];
                arg.strTargetHostName = System.Net.Dns.GetHostName();
                arg.strTargetAddress = SessionInfo.getIPAddress();
                // The session id is written in decimal, so session 2 gives "2". The five lookups
                // below all query that same session at the moment this method runs.
                arg.strSessionId = dwSessionId.ToString();
                // Connect state, station name, protocol, client name and client address come from
                // SessionInfo for this session, replacing the fixed "N/A" and "Console" values
                // used by the display handlers.
                arg.strConnectState = SessionInfo.GetWTSConnectionState(dwSessionId);
                arg.strWinStationName = SessionInfo.GetWTSWinStationName(dwSessionId);
                arg.strClientProtocol = SessionInfo.GetWTSClientProtocolType(dwSessionId);
                arg.strClientName = SessionInfo.GetWTSClientName(dwSessionId);
                arg.strClientAddress = SessionInfo.GetWTSClientAddress(dwSessionId);
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_EVENTLOG) != 0)
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.Append("An following event occured.\r\n");
                    sb.Append("Event: " + arg.strEventType + "\r\n");
                    sb.Append("Domain: " + arg.strDomain + "\r\n");
                    sb.Append("Username: " + arg.strUserName + "\r\n");
                    sb.Append("TargetHostName: " + arg.strTargetHostName + "\r\n");
                    sb.Append("TargetIPv4Address: " + arg.strTargetAddress + "\r\n");
                    sb.Append("SessionId: " + arg.strSessionId + "\r\n");
                    sb.Append("WinStationName: " + arg.strWinStationName + "\r\n");
                    sb.Append("ClientName: " + arg.strClientName + "\r\n");
                    sb.Append("ClientAddress: " + arg.strClientAddress + "\r\n");
                    sb.Append("ClientProtocol: " + arg.strClientProtocol + "\r\n");
                    sb.Append("ConnectState: " + arg.strConnectState + "\r\n");
                    // The message layout is the same as in the display handlers, now with real
                    // session values. The event id is 0, from Logon.
                    System.Diagnostics.EventLog.WriteEntry("LoginReportLite", sb.ToString(),
                        System.Diagnostics.EventLogEntryType.Information,
                         (int)SensLogonEventType.Logon);
                }
                // イベントファイル出力要求がある場合
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_FILE) != 0)
                {
                    // File and email outputs get the filled session fields through arg, the same
                    // object the event log text was built from.
                    funcLib.WriteFileEventMsg(arg);
                }
                // Email通知要求がある場合
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_MAIL) != 0)
                {
                    if (funcLib.SendEventMail(arg))
                    {
                        logger.write(Ingenious.LoggerLibrary.LogLevel.DEBUG
                        , funcLib.GetCurrentFunctionInfo(System.Reflection.MethodInfo.GetCurrentMethod())
                        , "Succeeded in the email transmission.");
                    }
                    else
                    {
                        logger.write(Ingenious.LoggerLibrary.LogLevel.ERROR
                        , funcLib.GetCurrentFunctionInfo(System.Reflection.MethodInfo.GetCurrentMethod())
                        , "Failed in the email transmission.");
                    }
                }
            }
            /// <summary>
            /// Same flow as Logon, keyed on REPORT_EVENT_LOGOFF. It reports "LOGOFF" with event id
            /// 1.
            /// </summary>
            public void Logoff(string bstrUserName, uint dwSessionId)
            {
                xmlLoginReportLiteConfig xmlData = funcLib.ReadConfig<xmlLoginReportLiteConfig>(strConfigFileName);
                // イベントの監視チェック
                if ((xmlData.config.intNotificationEvent & Constants.REPORT_EVENT_LOGOFF) == 0)
                    return;   // SensLogoffイベントを監視しない設定である場合(5ビット目が「0」に設定されている場合)は、return
                NotificationEvent arg = new NotificationEvent();
                arg.strTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                arg.strEventType = SensLogonEventType.Logoff.ToString().ToUpper();
                char[] delimiter = { '\\' };
                string[] sArray = bstrUserName.Split(delimiter);
                arg.strDomain = sArray[0];
                arg.strUserName = sArray[1];
                arg.strTargetHostName = System.Net.Dns.GetHostName();
                arg.strTargetAddress = SessionInfo.getIPAddress();
                arg.strSessionId = dwSessionId.ToString();
                // The session lookups run for the session that is logging off, at the time this
                // notification is handled.
                arg.strConnectState = SessionInfo.GetWTSConnectionState(dwSessionId);
                arg.strWinStationName = SessionInfo.GetWTSWinStationName(dwSessionId);
                arg.strClientProtocol = SessionInfo.GetWTSClientProtocolType(dwSessionId);
                arg.strClientName = SessionInfo.GetWTSClientName(dwSessionId);
                arg.strClientAddress = SessionInfo.GetWTSClientAddress(dwSessionId);
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_EVENTLOG) != 0)
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.Append("An following event occured.\r\n");
                    sb.Append("Event: " + arg.strEventType + "\r\n");
                    sb.Append("Domain: " + arg.strDomain + "\r\n");
                    sb.Append("Username: " + arg.strUserName + "\r\n");
                    sb.Append("TargetHostName: " + arg.strTargetHostName + "\r\n");
                    sb.Append("TargetIPv4Address: " + arg.strTargetAddress + "\r\n");
                    sb.Append("SessionId: " + arg.strSessionId + "\r\n");
                    sb.Append("WinStationName: " + arg.strWinStationName + "\r\n");
                    sb.Append("ClientName: " + arg.strClientName + "\r\n");
                    sb.Append("ClientAddress: " + arg.strClientAddress + "\r\n");
                    sb.Append("ClientProtocol: " + arg.strClientProtocol + "\r\n");
                    sb.Append("ConnectState: " + arg.strConnectState + "\r\n");
                    // Event id 1, from Logoff.
                    System.Diagnostics.EventLog.WriteEntry("LoginReportLite", sb.ToString(),
                        System.Diagnostics.EventLogEntryType.Information,
                         (int)SensLogonEventType.Logoff);
                }
                // イベントファイル出力要求がある場合
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_FILE) != 0)
                {
                    funcLib.WriteFileEventMsg(arg);
                }
                // Email通知要求がある場合
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_MAIL) != 0)
                {
                    if (funcLib.SendEventMail(arg))
                    {
                        logger.write(Ingenious.LoggerLibrary.LogLevel.DEBUG
                        , funcLib.GetCurrentFunctionInfo(System.Reflection.MethodInfo.GetCurrentMethod())
                        , "Succeeded in the email transmission.");
                    }
                    else
                    {
                        logger.write(Ingenious.LoggerLibrary.LogLevel.ERROR
                        , funcLib.GetCurrentFunctionInfo(System.Reflection.MethodInfo.GetCurrentMethod())
                        , "Failed in the email transmission.");
                    }
                }
            }
            /// <summary>
            /// Same flow as Logon, keyed on REPORT_EVENT_SESSIONDISCONNECT. It reports
            /// "SESSIONDISCONNECT" with event id 6, and the lookups use the id of the session being
            /// disconnected.
            /// </summary>
            public void SessionDisconnect(string bstrUserName, uint dwSessionId)
            {
                xmlLoginReportLiteConfig xmlData = funcLib.ReadConfig<xmlLoginReportLiteConfig>(strConfigFileName);
                // イベントの監視チェック
                if ((xmlData.config.intNotificationEvent & Constants.REPORT_EVENT_SESSIONDISCONNECT) == 0)
                    return;   // SessionDisconnectイベントを監視しない設定である場合(6ビット目が「0」に設定されている場合)は、return
                NotificationEvent arg = new NotificationEvent();
                arg.strTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                arg.strEventType = SensLogonEventType.SessionDisconnect.ToString().ToUpper();
                char[] delimiter = { '\\' };
                string[] sArray = bstrUserName.Split(delimiter);
                arg.strDomain = sArray[0];
                arg.strUserName = sArray[1];
                arg.strTargetHostName = System.Net.Dns.GetHostName();
                arg.strTargetAddress = SessionInfo.getIPAddress();
                arg.strSessionId = dwSessionId.ToString();
                arg.strConnectState = SessionInfo.GetWTSConnectionState(dwSessionId);
                arg.strWinStationName = SessionInfo.GetWTSWinStationName(dwSessionId);
                arg.strClientProtocol = SessionInfo.GetWTSClientProtocolType(dwSessionId);
                arg.strClientName = SessionInfo.GetWTSClientName(dwSessionId);
                arg.strClientAddress = SessionInfo.GetWTSClientAddress(dwSessionId);
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_EVENTLOG) != 0)
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.Append("An following event occured.\r\n");
                    sb.Append("Event: " + arg.strEventType + "\r\n");
                    sb.Append("Domain: " + arg.strDomain + "\r\n");
                    sb.Append("Username: " + arg.strUserName + "\r\n");
                    sb.Append("TargetHostName: " + arg.strTargetHostName + "\r\n");
                    sb.Append("TargetIPv4Address: " + arg.strTargetAddress + "\r\n");
                    sb.Append("SessionId: " + arg.strSessionId + "\r\n");
                    sb.Append("WinStationName: " + arg.strWinStationName + "\r\n");
                    sb.Append("ClientName: " + arg.strClientName + "\r\n");
                    sb.Append("ClientAddress: " + arg.strClientAddress + "\r\n");
                    sb.Append("ClientProtocol: " + arg.strClientProtocol + "\r\n");
                    sb.Append("ConnectState: " + arg.strConnectState + "\r\n");
                    // Event id 6, from SessionDisconnect.
                    System.Diagnostics.EventLog.WriteEntry("LoginReportLite", sb.ToString(),
                        System.Diagnostics.EventLogEntryType.Information,
                         (int)SensLogonEventType.SessionDisconnect);
                }
                // イベントファイル出力要求がある場合
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_FILE) != 0)
                {
                    funcLib.WriteFileEventMsg(arg);
                }
                // Email通知要求がある場合
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_MAIL) != 0)
                {
                    if (funcLib.SendEventMail(arg))
                    {
                        logger.write(Ingenious.LoggerLibrary.LogLevel.DEBUG
                        , funcLib.GetCurrentFunctionInfo(System.Reflection.MethodInfo.GetCurrentMethod())
                        , "Succeeded in the email transmission.");
                    }
                    else
                    {
                        logger.write(Ingenious.LoggerLibrary.LogLevel.ERROR
                        , funcLib.GetCurrentFunctionInfo(System.Reflection.MethodInfo.GetCurrentMethod())
                        , "Failed in the email transmission.");
                    }
                }
            }
            /// <summary>
            /// Same flow as Logon, keyed on REPORT_EVENT_SESSIONRECONNECT. It reports
            /// "SESSIONRECONNECT" with event id 7.
            /// </summary>
            public void SessionReconnect(string bstrUserName, uint dwSessionId)
            {
                xmlLoginReportLiteConfig xmlData = funcLib.ReadConfig<xmlLoginReportLiteConfig>(strConfigFileName);
                // イベントの監視チェック
                if ((xmlData.config.intNotificationEvent & Constants.REPORT_EVENT_SESSIONRECONNECT) == 0)
                    return;   // SessionReconnectイベントを監視しない設定である場合(7ビット目が「0」に設定されている場合)は、return
                NotificationEvent arg = new NotificationEvent();
                arg.strTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                arg.strEventType = SensLogonEventType.SessionReconnect.ToString().ToUpper();
                char[] delimiter = { '\\' };
                string[] sArray = bstrUserName.Split(delimiter);
                arg.strDomain = sArray[0];
                arg.strUserName = sArray[1];
                arg.strTargetHostName = System.Net.Dns.GetHostName();
                arg.strTargetAddress = SessionInfo.getIPAddress();
                arg.strSessionId = dwSessionId.ToString();
                arg.strConnectState = SessionInfo.GetWTSConnectionState(dwSessionId);
                arg.strWinStationName = SessionInfo.GetWTSWinStationName(dwSessionId);
                arg.strClientProtocol = SessionInfo.GetWTSClientProtocolType(dwSessionId);
                arg.strClientName = SessionInfo.GetWTSClientName(dwSessionId);
                arg.strClientAddress = SessionInfo.GetWTSClientAddress(dwSessionId);
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_EVENTLOG) != 0)
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.Append("An following event occured.\r\n");
                    sb.Append("Event: " + arg.strEventType + "\r\n");
                    sb.Append("Domain: " + arg.strDomain + "\r\n");
                    sb.Append("Username: " + arg.strUserName + "\r\n");
                    sb.Append("TargetHostName: " + arg.strTargetHostName + "\r\n");
                    sb.Append("TargetIPv4Address: " + arg.strTargetAddress + "\r\n");
                    sb.Append("SessionId: " + arg.strSessionId + "\r\n");
                    sb.Append("WinStationName: " + arg.strWinStationName + "\r\n");
                    sb.Append("ClientName: " + arg.strClientName + "\r\n");
                    sb.Append("ClientAddress: " + arg.strClientAddress + "\r\n");
                    sb.Append("ClientProtocol: " + arg.strClientProtocol + "\r\n");
                    sb.Append("ConnectState: " + arg.strConnectState + "\r\n");
                    // Event id 7, from SessionReconnect.
                    System.Diagnostics.EventLog.WriteEntry("LoginReportLite", sb.ToString(),
                        System.Diagnostics.EventLogEntryType.Information,
                         (int)SensLogonEventType.SessionReconnect);
                }
                // イベントファイル出力要求がある場合
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_FILE) != 0)
                {
                    funcLib.WriteFileEventMsg(arg);
                }
                // Email通知要求がある場合
                if ((xmlData.config.intNotificationMethod & Constants.REPORT_METHOD_MAIL) != 0)
                {
                    // As in the other handlers, the mail result goes to the shared log file at
                    // DEBUG on success and ERROR on failure.
                    if (funcLib.SendEventMail(arg))
                    {
                        logger.write(Ingenious.LoggerLibrary.LogLevel.DEBUG
                        , funcLib.GetCurrentFunctionInfo(System.Reflection.MethodInfo.GetCurrentMethod())
                        , "Succeeded in the email transmission.");
                    }
                    else
                    {
                        logger.write(Ingenious.LoggerLibrary.LogLevel.ERROR
                        , funcLib.GetCurrentFunctionInfo(System.Reflection.MethodInfo.GetCurrentMethod())
                        , "Failed in the email transmission.");
                    }
                }
            }
            /// <summary>
            /// Required by ISensLogon2 and left empty. No subscription made in this class names
            /// PostShell.
            /// </summary>
            public void PostShell(string bstrUserName, uint dwSessionId)
            {
            }
        }

        /// <summary>
        /// Event kinds shared by both handlers. The member name, upper-cased, becomes strEventType
        /// and the int value becomes the event log event id, so renumbering a member changes the
        /// ids written for it. StartShell and PostShell have values, but no handler method here
        /// reports them.
        /// </summary>
        public enum SensLogonEventType : int
        {
            Logon = 0,
            Logoff = 1,
            DisplayLock = 2,
            DisplayUnLock = 3,
            StartScreenSaver = 4,
            StopScreenSaver = 5,
            SessionDisconnect = 6,
            SessionReconnect = 7,
            StartShell = 8,
            PostShell = 9,
        }
    }
}
