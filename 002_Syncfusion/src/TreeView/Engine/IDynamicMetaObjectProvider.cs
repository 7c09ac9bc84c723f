using System.Dynamic;
using System.Linq.Expressions;

namespace Syncfusion.TreeView.Engine
{
    /// <summary>
    /// Represents the object that will be represented as DynamicMetaObject.
    /// </summary>
    internal interface IDynamicMetaObjectProvider
    {
        /// <summary>
        /// Gets the <see cref="DynamicMetaObject"/> represents this instance.
        /// </summary>
        /// <param name="parameter">The source representing the instance.</param>
        /// <returns>Returns the <see cref="DynamicMetaObject"/> represents this instance.</returns>
        DynamicMetaObject GetMetaObject(Expression parameter);
    }
}
