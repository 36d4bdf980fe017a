/*
 * Reads and writes a list of PageWidget subclasses by naming each element's concrete type in a
 * typeDiscriminator property and deserializing that element as the named type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DORRIMEX.CMS.Common.Widgets
{
    public class PageWidgetListJsonConverter : JsonConverter<List<PageWidget>>
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(List<PageWidget>).IsAssignableFrom(objectType);
        }

        public override List<PageWidget> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Null)
            {
                return null;
            }

            var polymorphicList = new List<PageWidget>(); 

            // Parses the whole value into a JsonDocument, disposed when the block ends; a value
            // that is not an array makes EnumerateArray throw.
            using (var jsonDoc = JsonDocument.ParseValue(ref reader))
            {
                var rootElement = jsonDoc.RootElement;
                foreach(var element in rootElement.EnumerateArray()) 
                {
                    // The lookup is case-sensitive, and one element without the property makes the
                    // whole result null, dropping elements already read.
                    if (!element.TryGetProperty("typeDiscriminator", out var typeDiscriminatorProperty))
                    {
                        return null;
                    }

                    var typeDiscriminator = typeDiscriminatorProperty.GetString();
                    // An element whose discriminator is null or empty is skipped without error.
                    if (!string.IsNullOrEmpty(typeDiscriminator))
                    {
                        // Rewrites the namespace prefix, so
                        // "DORRIMEX.Core.Domain.CMS.Widgets.Shared.RedirectToUrl" resolves as
                        // "DORRIMEX.CMS.Common.Widgets.Shared.RedirectToUrl".
                        typeDiscriminator = typeDiscriminator.Replace("DORRIMEX.Core.Domain.CMS.Widgets", "DORRIMEX.CMS.Common.Widgets");
                        // A name without an assembly is looked up only in the calling assembly and
                        // the core library.
                        var type = Type.GetType(typeDiscriminator);
                        var rawText = element.GetRawText();
                        if (type == null)
                        {
                            throw new Exception($"Unknown TargetType: {typeDiscriminator}");
                        }

                        var deserialized = JsonSerializer.Deserialize(rawText, type, options);

                        // A deserialized object that is not a PageWidget is added as null.
                        polymorphicList.Add(deserialized as PageWidget);
                    }
                }
            }

            return polymorphicList;
        }

        public override void Write(Utf8JsonWriter writer, List<PageWidget> value, JsonSerializerOptions options)
        {
            writer.WriteStartArray();

            foreach (var widget in value)
            {
                // Passing the runtime type writes each subclass's own properties, not just the
                // base ones.
                JsonSerializer.Serialize(writer, widget, widget.GetType(), options);
            }

            writer.WriteEndArray();
        }
    }


}
