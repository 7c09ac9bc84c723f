namespace Syncfusion.TreeView.Engine
{
    using System.Collections.Generic;

    /// <summary>
    /// Extension methods for IEnumerable to support TreeView filtering
    /// </summary>
    internal static class EnumerableExtensions
    {
        /// <summary>
        /// Executes an action for each item in the collection
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Validation on the caller")]
        public static void ForEach<T>(this System.Collections.Generic.IEnumerable<T> items, System.Action<T> action)
        {
            if (items == null)
            {
                throw new System.ArgumentNullException(nameof(items));
            }
            if (action == null)
            {
                throw new System.ArgumentNullException(nameof(action));
            }

            // Both arguments are checked first, so a null action throws even for an empty
            // sequence; items run in enumeration order and an exception from action stops the
            // rest.
            foreach (var item in items)
            {
                action(item);
            }
        }
    }
}
