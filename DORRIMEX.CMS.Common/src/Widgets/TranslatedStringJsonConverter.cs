/*
 * Lets a TranslatedString come from JSON as either a bare string or an object with Value,
 * IsAutoTranslated and EN_CheckSum, and always writes the object form.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DORRIMEX.CMS.Common.Widgets
{
    public class TranslatedStringJsonConverter : JsonConverter<TranslatedString>
    {
        public override TranslatedString Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // A bare string is treated as auto-translated with no checksum. JSON null never
            // reaches Read, since the serializer handles null for reference types unless
            // HandleNull is overridden.
            if (reader.TokenType == JsonTokenType.String)
            {
                // Read as a plain string
                return new TranslatedString
                {
                    Value = reader.GetString(),
                    IsAutoTranslated = true,
                    EN_CheckSum = null
                };
            }
            else if (reader.TokenType == JsonTokenType.StartObject)
            {
                // Read as an object with multiple properties
                string value = null;
                // Defaults to true, so an object without IsAutoTranslated reads as
                // auto-translated.
                bool isAutoTranslate = true;
                string checkSum = null;

                while (reader.Read())
                {
                    if (reader.TokenType == JsonTokenType.EndObject)
                    {
                        return new TranslatedString
                        {
                            Value = value,
                            IsAutoTranslated = isAutoTranslate,
                            EN_CheckSum = checkSum
                        };
                    }
                    else if (reader.TokenType == JsonTokenType.PropertyName)
		            {
                        // Names match case-sensitively and any other name falls through the
                        // switch; the next Read steps onto the property's value.
                        var propertyName = reader.GetString();
                        reader.Read();

                        switch (propertyName)
                        {
                            case "Value":
                                // GetString returns null for a JSON null and throws for a number
                                // or boolean.
                                value = reader.GetString();
                                break;
                            case "IsAutoTranslated":
                                // Throws unless the value is true or false.
                                isAutoTranslate = reader.GetBoolean();
                                break;
                            case "EN_CheckSum":
                                checkSum = reader.GetString();
                                break;
                        }
                    }
                }
            }

            // Reached for any other starting token, such as a number or array, and when input ends
            // before the closing brace.
            throw new JsonException("Expected start of object or string for TranslatedString conversion.");
        }

        public override void Write(Utf8JsonWriter writer, TranslatedString value, JsonSerializerOptions options)
        {
            // Always writes all three properties under fixed names, whatever the naming policy,
            // with null strings written as JSON null.
            writer.WriteStartObject();
            writer.WriteString("Value", value.Value);
            writer.WriteBoolean("IsAutoTranslated", value.IsAutoTranslated);
            writer.WriteString("EN_CheckSum", value.EN_CheckSum);
            writer.WriteEndObject();
        }
    }
}
