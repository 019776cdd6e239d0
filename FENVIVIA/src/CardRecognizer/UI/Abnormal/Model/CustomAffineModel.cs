/*
 * Holds the affine items for each page and serializes the whole model to a JSON string with
 * Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace FENVIVIA.CardRecognizer.UI.Abnormal.Model
{
    public class CustomAffineModel
    {
      
        public List<CustomAffineItem> CustomAffineItem { get; set; }
        public String ToJson()
        {
            // Formatting.None produces a single-line string. NullValueHandling.Ignore drops null
            // properties, so an unset CustomAffineItem list is left out instead of being written
            // as null.
            return JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.None,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
        }
    }
}
