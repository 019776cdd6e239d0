/*
 * Persists subclass settings as compact JSON in a file under the user's temp directory. Load
 * builds a throwaway instance only to learn the file name the subclass passes to the base
 * constructor, then deserializes that file. Save writes the ToJsonString output, which leaves out
 * null-valued properties.
 */
using Newtonsoft.Json;
using System.IO;

namespace FENVIVIA.Common.Util {
    public abstract class JsonConfig {

        private string _fileName;

        public JsonConfig(string fileName) {
            _fileName = fileName;
        }

        public static T Load<T>() where T : JsonConfig, new() {
            var config = new T();
            var path = Path.Combine(Path.GetTempPath(), config._fileName);
            if (!File.Exists(path)) {
                // Returns null when no file has been saved yet, so callers must handle a missing
                // config.
                return default(T);
            }
            var data = File.ReadAllText(path);
            return JsonConvert.DeserializeObject<T>(data);
        }

        public void Save() {
            var data = ToJsonString();
            var path = Path.Combine(Path.GetTempPath(), _fileName);
            File.WriteAllText(path, data);
        }

        public string ToJsonString() {
            return JsonConvert.SerializeObject(this, Formatting.None, new JsonSerializerSettings() {
                NullValueHandling = NullValueHandling.Ignore
            });
        }
    }
}
