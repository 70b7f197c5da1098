using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace BXSRFTools
{
    /// <summary>A message between the add-ons of one client: code, text, destination and source add-on ("*": all) and key/value data.</summary>
    public class BXBoardMessage
    {
        public class KeyValue
        {
            [XmlAttribute]
            public string Key;
            public string Value;
        }

        public string Code;
        public string Description;
        public string Destination;
        public string Source;
        [XmlElement("Data")]
        public List<KeyValue> Data = new List<KeyValue>();

        public BXBoardMessage()
        {
        }

        /// <summary>keysAndValues: key, value, key, value...</summary>
        public BXBoardMessage(string code, string description, string destination, string source, params string[] keysAndValues)
        {
            Code = code;
            Description = description;
            Destination = destination;
            Source = source;
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
                Data.Add(new KeyValue { Key = keysAndValues[i], Value = keysAndValues[i + 1] });
        }

        private static readonly XmlSerializer theSerializer = new XmlSerializer(typeof(BXBoardMessage));

        public string ToXml()
        {
            using (StringWriter writer = new StringWriter())
            {
                theSerializer.Serialize(writer, this);
                return writer.ToString();
            }
        }

        /// <summary>The message in the XML, or null when the text is no message.</summary>
        public static BXBoardMessage FromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            try
            {
                using (StringReader reader = new StringReader(xml))
                    return (BXBoardMessage)theSerializer.Deserialize(reader);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// The message board of the client: a hidden form (BXSMSGBRD) that every add-on of the client shares. A message is
    /// put into the form's data source as XML and the form's item is clicked; every add-on gets that click and reads the message.
    /// </summary>
    public class BXMessageBoard
    {
        public const string FORM_UID = "BXSMSGBRD";
        public const string ITEM_UID = "BXSMSGBRD";
        public const string DATASOURCE_UID = "BXSMSGBRD";

        private readonly SAPbouiCOM.Application mySBOApplication;

        public BXMessageBoard(SAPbouiCOM.Application sboApplication)
        {
            mySBOApplication = sboApplication;
        }

        /// <summary>The board form; created by the first add-on that needs it.</summary>
        public SAPbouiCOM.Form Form
        {
            get
            {
                lock (typeof(BXMessageBoard))
                {
                    foreach (SAPbouiCOM.Form form in mySBOApplication.Forms)
                        if (form.UniqueID == FORM_UID)
                            return form;
                    SAPbouiCOM.Form board = mySBOApplication.Forms.Add(FORM_UID, FORM_UID, 0);
                    board.Title = "Message Board";
                    board.DataSources.UserDataSources.Add(DATASOURCE_UID, SAPbouiCOM.BoDataType.dt_LONG_TEXT, 0);
                    board.Items.Add(ITEM_UID, SAPbouiCOM.BoFormItemTypes.it_BUTTON);
                    return board;
                }
            }
        }

        public void SendMessage(BXBoardMessage message)
        {
            SAPbouiCOM.Form board = Form;
            board.DataSources.UserDataSources.Item(DATASOURCE_UID).ValueEx = message.ToXml();
            board.Items.Item(ITEM_UID).Click(SAPbouiCOM.BoCellClickType.ct_Regular);
        }

        /// <summary>The message now on the board, or null.</summary>
        public BXBoardMessage GetMessage()
        {
            return BXBoardMessage.FromXml(Form.DataSources.UserDataSources.Item(DATASOURCE_UID).ValueEx);
        }

        /// <summary>Whether a host event is the delivery of a message (the click on the board's item, after the host acted).</summary>
        public static bool IsMessageDelivery(string formUID, SAPbouiCOM.ItemEvent pVal)
        {
            return formUID == FORM_UID && pVal.ItemUID == ITEM_UID && pVal.EventType == SAPbouiCOM.BoEventTypes.et_CLICK && !pVal.BeforeAction;
        }
    }
}
