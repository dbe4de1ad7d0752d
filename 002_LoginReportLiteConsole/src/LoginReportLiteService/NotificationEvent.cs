/*
 * Carries the details of one session event as plain strings, which FunctionLibrary writes as a
 * delimited row or substitutes into mail templates. The XmlElement attributes name each field when
 * an instance is serialized.
 */
using System.Xml.Serialization;

namespace LoginReportLiteService
{
    /// <summary>
    /// Holds only data. A field left null becomes an empty column in WriteFileEventMsg, since
    /// string concatenation treats null as empty, and String.Replace with null removes its
    /// placeholder in SendEventMail.
    /// </summary>
    public class NotificationEvent
    {
        [XmlElement("TimeStamp")]
        public string strTimeStamp
        {
            get;
            set;
        }

        [XmlElement("EventType")]
        public string strEventType
        {
            get;
            set;
        }

        [XmlElement("Domain")]
        public string strDomain
        {
            get;
            set;
        }

        [XmlElement("UserName")]
        public string strUserName
        {
            get;
            set;
        }

        [XmlElement("TargetHostName")]
        public string strTargetHostName
        {
            get;
            set;
        }

        /// <summary>
        /// Written under the TargetAddress element, yet it fills the TargetIPv4Address column and
        /// the {TargetIPv4Address} placeholder.
        /// </summary>
        [XmlElement("TargetAddress")]
        public string strTargetAddress
        {
            get;
            set;
        }

        [XmlElement("SessionId")]
        public string strSessionId
        {
            get;
            set;
        }

        [XmlElement("WinStationName")]
        public string strWinStationName
        {
            get;
            set;
        }

        [XmlElement("ClientName")]
        public string strClientName
        {
            get;
            set;
        }

        [XmlElement("ClientAddress")]
        public string strClientAddress
        {
            get;
            set;
        }

        [XmlElement("ClientProtocol")]
        public string strClientProtocol
        {
            get;
            set;
        }

        [XmlElement("ConnectState")]
        public string strConnectState
        {
            get;
            set;
        }
    }
}
