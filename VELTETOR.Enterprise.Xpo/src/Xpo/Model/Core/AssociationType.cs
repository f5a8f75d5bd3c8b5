namespace VELTETOR.Enterprise.Xpo.Model.Core
{
    /// <summary>
    	/// Xpo 2 way reference/collection multiplicity.
	/// </summary>
	public enum AssociationType : byte
    {
        /// <summary>
        /// -
        /// </summary>
        One = 0,

        /// <summary>
        /// 1:1
        /// </summary>
        OneToOne = 1,

        /// <summary>
        /// 1:n
        /// </summary>
        Many = 2,

        /// <summary>
        /// n:m
        /// </summary>
        ManyToMany = 3,

        /// <summary>
        /// Other names of the reference side (One).
        /// </summary>
        ManyToOne = One,
        Reference = One,
        ReferenceToParent = One,
        Referencing = One,
        Master = One,
        Single = One,
        DependentSide = One,
        Direct = One,
        Distinct = One,
        Independent = One,
        Information = One,
        Link = One,
        Association = One,
        Default = One,
        None = One,
        NoAssociation = One,
        Regular = One,
        Significant = One,
        SimpleAggregation = One,
        Standard = One,
        UnOrdered = One,

        /// <summary>
        /// Other names of the collection side (Many).
        /// </summary>
        OneToMany = Many,
        Collection = Many,
        List = Many,
        ListOfObjects = Many,
        DependentCollection = Many,
        DependentList = Many,
        DependentObjects = Many,
        DictionaryOneToMany = Many,
        ManyToOneCollection = Many,
        Aggregate = Many,
        Aggregated = Many,
        Aggregating = Many,
        Aggregation = Many,
        Composite = Many,
        Composition = Many,
        Directional = Many,
        BiDirectional = Many
    }
}
