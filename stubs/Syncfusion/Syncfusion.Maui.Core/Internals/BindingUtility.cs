// Stand-in for Syncfusion.Maui.Core.Internals.BindingUtility: a one-way binding to the property a getter such as (s => s.X) reads, on a given source.
using System.Linq.Expressions;

namespace Syncfusion.Maui.Core.Internals
{
    public static partial class BindingUtility
    {
        public static BindingBase CreateBinding<TSource, TProperty>(Expression<Func<TSource, TProperty>> getter, IValueConverter converter, object converterParameter, object source)
            => new Binding(((MemberExpression)getter.Body).Member.Name, BindingMode.OneWay, converter, converterParameter, source: source);
    }
}
