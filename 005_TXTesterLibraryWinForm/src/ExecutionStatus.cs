/*
 * Holds one command's result for XML: Text is a child element, the rest are attributes, and each
 * XmlIgnore'd Specified flag decides whether its value-type attribute is written.
 */
using System;
using System.Xml.Serialization;

namespace TXTesterLibraryWinForm
{
    /// <summary>
    /// Result of one script command, written into the command's element in the .log.xml file.
    /// Same schema as the SBO executor's ExecutionStatus, kept here so this part needs no SAP types.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://tempuri.org/BXTestScript.xsd")]
    [XmlRoot(Namespace = "http://tempuri.org/BXTestScript.xsd", IsNullable = false)]
    public class ExecutionStatus
    {
        /// <summary>
        /// With no XmlAttribute, this is written as a child element, not an attribute.
        /// </summary>
        public string Text { get; set; }

        [XmlAttribute()]
        public bool ProgramError { get; set; }
        /// <summary>
        /// The serializer writes ProgramError only when this is true, and sets this on reading when
        /// the attribute is present; the other Specified flags work the same way.
        /// </summary>
        [XmlIgnore()]
        public bool ProgramErrorSpecified { get; set; }

        [XmlAttribute()]
        public bool ScriptError { get; set; }
        [XmlIgnore()]
        public bool ScriptErrorSpecified { get; set; }

        [XmlAttribute()]
        public bool CheckpointFailure { get; set; }
        [XmlIgnore()]
        public bool CheckpointFailureSpecified { get; set; }

        [XmlAttribute()]
        public bool Warning { get; set; }
        [XmlIgnore()]
        public bool WarningSpecified { get; set; }

        /// <summary>
        /// A string with no Specified flag: the attribute is left out when Status is null.
        /// </summary>
        [XmlAttribute()]
        public string Status { get; set; }

        [XmlAttribute()]
        public DateTime ExecutedOn { get; set; }
        [XmlIgnore()]
        public bool ExecutedOnSpecified { get; set; }

        [XmlAttribute()]
        public string Database { get; set; }
        [XmlAttribute()]
        public string User { get; set; }
        [XmlAttribute()]
        public string DatabaseVersion { get; set; }
        [XmlAttribute()]
        public string ClientComputer { get; set; }

        /// <summary>
        /// An int holds at most 2147483647 ms, about 24.8 days.
        /// </summary>
        [XmlAttribute()]
        public int ExecutionMillis { get; set; }
        [XmlIgnore()]
        public bool ExecutionMillisSpecified { get; set; }

        [XmlAttribute()]
        public string Source { get; set; }
    }
}
