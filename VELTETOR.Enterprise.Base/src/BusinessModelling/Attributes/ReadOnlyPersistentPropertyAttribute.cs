using System;


namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
    /// <summary>
    /// Urci, ze dany atribut ma definovan read only
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ReadOnlyPersistentPropertyAttribute : Attribute
    {
        //ma jen jeden konstruktor
        public ReadOnlyPersistentPropertyAttribute()
        {
        }

    }
}
