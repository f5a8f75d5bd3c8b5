using System;

namespace VELTETOR.Enterprise.BusinessModelling.General
{
    /// <summary>
    /// Tento atribut urcuje velikost objektu v ramci databaze
    /// </summary>
    [Obsolete("Zatim oznaceno jako obsolete, pokud to bude problem, zavedeme zpet (odkomentujeme jednu cas v ESENT - ModelViewsNodesGeneratorUpdater.cs)")]
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class DataVolumeAttribute : Attribute
    {
        /// <summary>
        /// The category is set only through the single constructor, so every use of the attribute
        /// states its volume.
        /// </summary>
        public DataVolumeCategory DataVolumeCategory { get; private set; }
        //ma jen jeden konstruktor
        public DataVolumeAttribute(DataVolumeCategory dataVolumeCategory)
        {
            this.DataVolumeCategory = dataVolumeCategory;
        }

    }
}
