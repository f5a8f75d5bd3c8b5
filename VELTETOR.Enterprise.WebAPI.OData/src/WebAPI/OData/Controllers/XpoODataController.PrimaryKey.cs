using System;
using System.Linq;
using System.Linq.Expressions;

namespace VELTETOR.Enterprise.WebAPI.OData.Controllers
{
    public abstract partial class XpoODataController<TXpoClass, TKey>
    {
        /// <summary>
        /// Adds the criteria that selects the object with the given key: the key property of
        /// <typeparamref name="TXpoClass"/> equals <paramref name="key"/>.
        /// </summary>
        /// <param name="query">Queryable to append.</param>
        /// <param name="key">Unique object identifier.</param>
        protected virtual IQueryable<TXpoClass> AppendObjectQueryPrimaryKeyCriteria(IQueryable<TXpoClass> query, TKey key)
        {
            var keyProperty = ElrivioUnitOfWork.GetClassInfo<TXpoClass>().KeyProperty;
            var item = Expression.Parameter(typeof(TXpoClass), "i");
            var member = Expression.Property(item, keyProperty.Name);
            var value = Expression.Convert(Expression.Constant(key, typeof(TKey)), member.Type);
            return query.Where(Expression.Lambda<Func<TXpoClass, bool>>(Expression.Equal(member, value), item));
        }
    }
}
