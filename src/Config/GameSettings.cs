using TelviTo.Models.NetworkModels;

namespace Config
{
    /// <summary>
    /// Where Network connects: Host and Port, or this machine's loopback address when IsLocal is set.
    /// </summary>
    public class GameSettings
    {
        public bool IsLocal;
        public string Host = BuilderConfigs.HOST;
        public int Port;
    }
}
