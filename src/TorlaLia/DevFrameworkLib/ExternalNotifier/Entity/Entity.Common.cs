using System;
using System.Collections.Generic;

using TorlaLia.DevFrameworkLib.ExternalNotifier.Entity;

namespace TorlaLia.DevFrameworkLib.ExternalNotifier.Entity
{
    /// <summary>
    /// 外部通知器通知对象集合
    /// </summary>
    [Serializable]
    public class ExternalNotifierObjectColl : List<ExternalNotifierObject>
    {
    }
}
