using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace LandaTro.helpers
{
    /// <summary>
    /// Pairs a connection name with its JSON settings; the constructor stores both as passed,
    /// without validation.
    /// </summary>
    public class instancesettings
    {
        public JObject data { get; set; }
        public string connectionName { get; set; }
        public instancesettings(string pconnectionName,JObject pdata)
        {
            data= pdata ; connectionName= pconnectionName ;
        }
    }
}
