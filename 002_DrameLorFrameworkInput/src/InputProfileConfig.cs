using System;

namespace DrameLor.Framework.Input
{
    /// <summary>
    /// Maps a profile name, as passed to SetProfile, to an Action Map of the actions asset.
    /// </summary>
    [Serializable]
    public class InputProfileConfig
    {
        public string ProfileName;
        public string ActionMapName;
    }
}
