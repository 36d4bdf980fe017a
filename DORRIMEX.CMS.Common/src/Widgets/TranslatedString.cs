/*
 * A text value paired with an auto-translated flag and a checksum string, converted to and from
 * JSON by its own converter.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DORRIMEX.CMS.Common.Widgets
{
    [JsonConverter(typeof(TranslatedStringJsonConverter))]
    public class TranslatedString
    {             
        public bool IsAutoTranslated { get; set; } = false;
        public String EN_CheckSum { get; set; }
        public string Value;        
    }
}
