/*
 * Holds quick-setup presets deserialised from a JSON resource embedded in the assembly. LoadDB
 * replaces entryDB as a whole, so readers see an empty list until it has run and the loaded
 * presets afterwards.
 */
using System.Text.Json;

namespace WelvoRix.Misc
{
    // Quick setup presets: sensor configurations a channel can be set to in one tap, loaded from the
    // QuickConfig.json resource shipped with the app.
    public static class QuickConfig_DB
    {
        /// <summary>
        /// Must match the embedded resource's manifest name exactly, or the stream lookup finds
        /// nothing.
        /// </summary>
        public const string RESOURCE_NAME = "WelvoRix.QuickConfig.json";

        public static class Model
        {
            public enum CHN_TYPE
            {
                MODBUS = 1
            }
        }

        /// <summary>
        /// Property names are lower case to match the JSON keys, because System.Text.Json matches
        /// names case-sensitively by default; the key is startime, not starttime.
        /// </summary>
        public class ConfigEntry
        {
            public string name { get; set; } = "";
            public int type { get; set; }
            public string label { get; set; } = "";
            public int startime { get; set; }
            public int interval { get; set; }
            public int warmup { get; set; }
            public float gain { get; set; }
            public float offset { get; set; }
            public int modbus_address { get; set; }
            public int modbus_register { get; set; }
            public int modbus_encoding { get; set; }
            public int modbus_source { get; set; }
            public int modbus_type { get; set; }
            public int modbus_baud { get; set; }
            public int modbus_parity { get; set; }
        }

        public static List<ConfigEntry> entryDB = new List<ConfigEntry>();

        public static async Task LoadDB()
        {
            // If the resource is absent, GetManifestResourceStream returns null and
            // deserialisation throws, so the load fails rather than leaving the list empty.
            using (Stream stream = typeof(QuickConfig_DB).Assembly.GetManifestResourceStream(RESOURCE_NAME)!)
            {
                // A JSON null document yields an empty list instead of null.
                entryDB = await JsonSerializer.DeserializeAsync<List<ConfigEntry>>(stream) ?? new List<ConfigEntry>();
            }
        }
    }
}
