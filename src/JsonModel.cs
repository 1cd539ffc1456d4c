using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Dorriro.MobApp.SYROLIX
{
    /// <summary>
    /// A JSON record of the portal. Parse makes every nested object a JsonModel; a parsed array is
    /// kept for GetDataRows.
    /// </summary>
    public class JsonModel : JObject
    {
        private JArray _Rows;

        public bool IsRequestSuccessful => Value<bool?>(nameof(IsRequestSuccessful)) ?? false;

        public string Error => Value<string>(nameof(Error));

        public static new JsonModel Parse(string json)
        {
            var token = ToModels(JToken.Parse(json));
            return token as JsonModel ?? new JsonModel { _Rows = token as JArray };
        }

        /// <summary>
        /// The objects of the parsed array, those of nested arrays included; null when no array was
        /// parsed.
        /// </summary>
        public JsonModel[] GetDataRows()
        {
            return _Rows?.DescendantsAndSelf().OfType<JsonModel>().Where(row => row.Parent is JArray).ToArray();
        }

        private static JToken ToModels(JToken token)
        {
            switch (token)
            {
                case JObject source:
                    var model = new JsonModel();
                    foreach (var property in source.Properties())
                        model.Add(property.Name, ToModels(property.Value));
                    return model;
                case JArray array:
                    return new JArray(array.Select(ToModels));
                default:
                    return token;
            }
        }
    }
}
