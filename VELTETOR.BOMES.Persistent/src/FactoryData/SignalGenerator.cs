/*
 * Base for the signal generators: keeps the unit-of-work factory and builds once per instance, on
 * first use, the property descriptors of GeneratedSignalValue that expression evaluators read
 * values through.
 */
using System.ComponentModel;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.BOMES.Persistent.FactoryData;

public abstract class SignalGenerator
{
	private PropertyDescriptorCollection propertyCollection;

	protected SignalGenerator(IUnitOfWorkFactory unitOfWorkFactory)
	{
		this.UnitOfWorkFactory = unitOfWorkFactory;
	}

	public IUnitOfWorkFactory UnitOfWorkFactory { get; }


	protected PropertyDescriptorCollection PropertyCollection
	{
		get
		{
			if(this.propertyCollection == null)
			{
				this.propertyCollection = TypeDescriptor.GetProperties(typeof(GeneratedSignalValue));
			}
			return this.propertyCollection;
		}
	}
}
