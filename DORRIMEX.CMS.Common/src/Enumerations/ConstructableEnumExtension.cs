/*
 * Creates an object from an enum value whose field carries ConstructableEnumAttribute. Reflection
 * finds the named field and reads the attribute's Type, then Activator builds an instance cast to
 * B.
 */
using System.Reflection;

namespace DORRIMEX.CMS.Common.Enumerations;

public static class ConstructableEnumExtension
{
    /// <summary>
    /// Returns default when the field has no attribute or its Type is null or abstract. Otherwise
    /// the Type needs a public parameterless constructor and must cast to B. enumValue must be a
    /// named member of T, or GetField receives null and throws.
    /// </summary>
    public static B Construct<T, B>(this T enumValue)
    {
        var type = GetType(enumValue);

        if (type != null && !type.IsAbstract)
        {
            return (B)Activator.CreateInstance(type)!;
        }
        return default!;
    }

    private static Type? GetType<T>(T enumValue)
    {
        var memInfo = ForValue(enumValue);
        var attribute = Attribute.GetCustomAttribute(memInfo, typeof(ConstructableEnumAttribute)) as ConstructableEnumAttribute;
        if (attribute != null)
        {
            return attribute.Type;
        }
        return null;
    }

    private static MemberInfo ForValue<T>(T enumValue)
    {
        return typeof(T).GetField(Enum.GetName(typeof(T), enumValue!)!)!;
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class ConstructableEnumAttribute : Attribute
{
    public Type? Type { get; set; }
}
