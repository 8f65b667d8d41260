/*
 * Carries one server's id and IP address.
 */
namespace Us.Core.Ext.MQTT
{
    /// <summary>服务器上线信息</summary>
    public class MQTTWebOnlinePara
    {
        public string sServerID { get; set; }
        public string sServerIP { get; set; }
    }
}
