/*
 * XML-serializable list of e-mail sender objects that issues their UIDs, with a fixed root element
 * name.
 */
using System;
using System.Xml.Serialization;
using TorlaLia.CommLibrary.Entity;

namespace TorlaLia.DevFrameworkLib.ExtendData.Entity
{
    [Serializable]
    [XmlRoot(ElementName = "EMailSenderObjectColl")]
    public class EMailSenderObjectColl : BaseIdeList<EMailSenderObject>
    {
    }
}
