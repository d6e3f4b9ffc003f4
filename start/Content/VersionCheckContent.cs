using UnityEngine;
using VersionCheck;

namespace Start.Data
{
    /// <summary>
    /// The version check's asset: its VersionCheckConfig, made once and kept as an asset file would be. It keeps the
    /// config's own addresses; the check runs in the Editor too, self-updates there (stopping before the installer
    /// would start) and logs every step.
    /// </summary>
    public static class VersionCheckContent
    {
        private static VersionCheckConfig _config;

        public static VersionCheckConfig Config
        {
            get
            {
                if (_config == null)
                {
                    _config = ScriptableObject.CreateInstance<VersionCheckConfig>();
                    _config.name = "VersionCheckConfig";
                    StandIn.Content.Set(_config, "_enableInEditor", true);
                    StandIn.Content.Set(_config, "_selfUpdateInEditor", true);
                    StandIn.Content.Set(_config, "_verboseLog", true);
                }

                return _config;
            }
        }
    }
}
