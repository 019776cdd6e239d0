/*
 * Request body carrying template paths and template content; ToJson leaves out null properties, so
 * an unset field drops its key entirely.
 */
using Newtonsoft.Json;
using FENVIVIA.Common.Model.Tmpl;
using System.Collections.Generic;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize
{
    internal class RecognizeTemplatePostBody
    {
        public List<string> template_papers { get; set; }//所有模板的路径

        public TmplDto template_infos { get; set; }//模板内容

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.None, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
        }

    }
}
