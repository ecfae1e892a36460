using System;
using System.Xml.Serialization;
using TorlaLia.CommLibrary.Entity;
using TorlaLia.DevFrameworkLib.TaskSchedule.Entity;

namespace ns38
{
	/// <summary>
	/// The stored form of the service restart plan (one schedule).
	/// </summary>
	[Serializable]
	[XmlRoot(ElementName = "RestartPlanColl")]
	public class RestartPlanColl : BaseIdeList<TaskScheduleObject>
	{
	}
}
