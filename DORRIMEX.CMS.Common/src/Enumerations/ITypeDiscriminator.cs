namespace DORRIMEX.CMS.Common.Enumerations
{
    /// <summary>
    /// Gives the string that picks the concrete type when serialized entities are read back.
    /// </summary>
    public interface ITypeDiscriminator
    {
        // Gets the type discriminator string for this entity type.
        string TypeDiscriminator { get; }
    }
}
