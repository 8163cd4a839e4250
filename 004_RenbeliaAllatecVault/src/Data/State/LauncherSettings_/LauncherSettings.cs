/*
 * Persisted launcher preferences, serialized through the DataMember attributes. The parameterless
 * constructor leaves Version at 0, which the loader's migration treats as old data, while the int
 * constructor stamps a version directly.
 */
using static Renbelia.RenbeliaMudPalettes;
using Nano.Net;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Data.State.LauncherSettings_
{
    [DataContract]
    public class LauncherSettings
    {
        [DataMember]
        public ThemeType Theme { get; set; } = ThemeType.banano_dark;
        [DataMember]
        public bool EnableLogging { get; set; } = true;
        [DataMember]
        public List<string> InfosShown { get; set; } = new List<string>();
        public LauncherSettings() { }
        public LauncherSettings(int version)
        {
            Version = version;
        }
        [DataMember]
        public int Version { get; set; }
        [DataMember]
        public string? DefaultProfile { get; set; }
        [DataMember]
        public bool UserHasAgreedToTermsOfService { get; set; } = false;
        [DataMember]
        public bool AllowOnlineActivity { get; set; } = false;
    }
}
