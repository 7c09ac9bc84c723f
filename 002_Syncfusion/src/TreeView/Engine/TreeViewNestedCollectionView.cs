/*
 * Supplies child collections for tree nodes bound to a nested source, and reads or writes values
 * on records by property path. RequestTreeItems runs for a node whose children have not been built
 * yet. At the root it takes the tree's ItemsSource. For other nodes it first asks the
 * load-on-demand command, and otherwise reads a child collection from the parent item through
 * GetChildSource. The extension class walks dotted paths, which may carry bracketed indexers, one
 * segment at a time, refreshing the property descriptors for each intermediate object.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using Syncfusion.Maui.TreeView;

namespace Syncfusion.TreeView.Engine
{
    internal class TreeNestedCollectionView : TreeQueryableCollectionView
    {
        public TreeNestedCollectionView(IEnumerable source, ITreeCollectionView treeView)
            : base(source, treeView)
        {
        }

        [RequiresUnreferencedCode("This method uses dynamic features that may not be preserved during trimming or AOT.")]
		[RequiresDynamicCode("Creating dynamic CallSite at runtime.")]
        internal override void RequestTreeItems(TreeViewRequestTreeItemsEventArgs e)
        {
            // Work is done only for the root (null parent) or for a parent with no child nodes
            // yet, so an already-populated node is never filled a second time.
            if ((e.ParentNode != null && !e.ParentNode.ChildNodes.Any()) || e.ParentNode == null)
            {
                HierarchyPropertyDescriptor hierarchyPropertyDescriptor = null;
                if (e.ParentItem == null)
                {
                    // At the root level the children are the tree's items source itself; a value
                    // that is not enumerable becomes null through the as-cast.
                    e.ChildItems = treeView?.ItemsSource as IEnumerable;
                }
                else
                {
                    if (e.ParentNode != null)
                    {
                        if (treeView?.LoadOnDemandCommand != null)
                        {
                            // When the command can execute for this node, the node is only marked
                            // expandable and the method returns before reading or populating any
                            // children.
                            bool canExecuteLoadOnDemand = treeView.LoadOnDemandCommand.CanExecute(e.ParentNode);
                            if (canExecuteLoadOnDemand)
                            {
                                e.ParentNode.HasChildNodes = canExecuteLoadOnDemand;
                                return;
                            }
                            else
                            {
                                // Here HasChildNodes mirrors whether child nodes exist, and a
                                // false value lets the item-based lookup below run.
                                if (e.ParentNode.ChildNodes.Any())
                                {
                                    e.ParentNode.HasChildNodes = true;
                                }
                                else
                                {
                                    e.ParentNode.HasChildNodes = false;
                                }
                            }
                        }
                    }

                    // Without a load-on-demand command, whatever HasChildNodes already held
                    // decides whether the child property is read.
                    if (e.ParentNode != null && !e.ParentNode.HasChildNodes)
                    {
                        if (treeView?.HierarchyPropertyDescriptors != null)
                        {
                            foreach (var item in treeView.HierarchyPropertyDescriptors)
                            {
                                // Matching compares exact runtime types, so an item of a derived
                                // type does not match its base type's descriptor, and the first
                                // match wins.
                                if (item.TargetType == e.ParentItem.GetType())
                                {
                                    e.ChildItems = GetChildSource(e.ParentItem, item.ChildPropertyName);
                                    hierarchyPropertyDescriptor = item;
                                    break;
                                }
                            }
                        }
                        // With no matching descriptor, the tree-wide child property name is used
                        // for every item type.
                        if (hierarchyPropertyDescriptor == null)
                            e.ChildItems = GetChildSource(e.ParentItem, treeView?.ChildPropertyName);
                        // A child source that raises collection changes keeps the node expandable
                        // even while empty; any other source does so only when it has items.
                        if (e.ChildItems is INotifyCollectionChanged || (e.ChildItems != null && e.ChildItems.Cast<object>().Any()))
                            e.ParentNode.HasChildNodes = true;
                        else
                            e.ParentNode.HasChildNodes = false;
                    }
                }

                if (e.CanAddChildNode)
                {
                    // After population in Instant mode, the new child nodes are requested as well,
                    // so the whole hierarchy below this node is built up front rather than on
                    // expansion.
                    PopulateTreeNodes(e);
                    if (treeView?.NodePopulationMode == TreeNodePopulationMode.Instant && e.ParentNode != null && e.ParentNode.ChildNodes.Any())
                        RequestTreeItems(e.ParentNode.ChildNodes);
                }
            }
        }

        /// <summary>
        /// Resolves exactly like the two-argument overload; neither the node nor the removal flag
        /// affects the result.
        /// </summary>
        [RequiresUnreferencedCode("The GetChildSource is not trim compatible")]
		[RequiresDynamicCode("Creating dynamic CallSite at runtime.")]
        internal IEnumerable GetChildSource(object record, string childPropertyName, TreeViewNode node, bool needToRemove = false)
        {
            return GetChildSource(record, childPropertyName);
        }

        [RequiresUnreferencedCode("The GetOrderSource is not trim compatible")]
        object GetOrderSource(object source, string name)
        {
            // Finds a public instance property by its exact, case-sensitive name and returns null
            // when the property does not exist.
            PropertyInfo info = source.GetType().GetProperty(name);
            if (info != null)
            {
                return info.GetValue(source);
            }
            return null;
        }

        [RequiresUnreferencedCode("The GetChildSource is not trim compatible")]
		[RequiresDynamicCode("Creating dynamic CallSite at runtime.")]
        IEnumerable GetChildSource(object record, string propertyName)
        {
            // A property value that is not enumerable yields null, which RequestTreeItems treats
            // as having no children.
            return TreeViewCollectionHelper.GetValue(record, propertyName) as IEnumerable;
        }
    }

    /// <summary>
    /// Path helpers over PropertyDescriptorCollection, where a path such as "Address.Lines[0]"
    /// addresses nested properties and indexed elements.
    /// </summary>
    internal static class PropertyDescriptorExtensions
    {
        [RequiresUnreferencedCode("The GetValue is not trim compatible")]
        public static object GetValue(this PropertyDescriptorCollection propertyDescriptorCollection, object record, string columnName)
        {
            // Null input yields null here, whereas SetValue throws for the same input.
            if (columnName == null || record == null || propertyDescriptorCollection == null)
                return null;
            var properties = propertyDescriptorCollection;

            if (!columnName.Contains('.') && !columnName.Contains('['))
            {
                // The descriptor lookup ignores case, so "name" finds a property named Name.
                var propertyDescriptor = properties.Find(columnName, true);
                if (propertyDescriptor == null)
                    return null;
                else
                    return propertyDescriptor.GetValue(record);
            }
            else
            {
                // For example, "Customer.Orders[2]" splits into "Customer" and "Orders[2]", while
                // "Tags[1]" stays a single segment.
                string[] propertyNameList = columnName.Split('.');
                return GetComplexPropertyValue(propertyNameList, properties, record);
            }
        }

        [RequiresUnreferencedCode("The GetComplexPropertyValue is not trim compatible")]
        public static object GetComplexPropertyValue(string[] propertyNameList, PropertyDescriptorCollection tempItemProperties, object record)
        {
            // The walk starts at the record, and the caller's collection must describe the
            // record's properties for the first segment.
            object propertyValue = record; ;
            for (int i = 0; i < propertyNameList.Length; i++)
            {
                string name = propertyNameList[i];
                string indexerValue = string.Empty;
                // Strips the bracket part, so "Orders[2]" is looked up as "Orders" with the index
                // text "2".
                bool isIndexer = IsIndexerProperty(ref name, ref indexerValue);
                var property = tempItemProperties.Find(name, true);

                if (property != null)
                    propertyValue = property.GetValue(propertyValue);
                else

                    return null;
                // A null anywhere along the path ends the walk with null instead of throwing.
                if (propertyValue == null)
                    return null;
                if (isIndexer)
                {
                    try
                    {
                        // Arrays are indexed by converting the text to an int. Other types use
                        // their indexer property, named "Item", with the text converted to the
                        // indexer's first parameter type, such as int for a List or string for a
                        // string-keyed dictionary.
                        if (propertyValue.GetType().IsArray)
                        {
                            int index = Convert.ToInt32(indexerValue);
                            propertyValue = ((Array)propertyValue).GetValue(index);
                        }
                        else
                        {
                            PropertyInfo nameInfo = propertyValue.GetType().GetProperties().FirstOrDefault(item => item.Name == "Item");
                            ParameterInfo[] parameterInfo = nameInfo.GetIndexParameters();
                            object value = Convert.ChangeType(indexerValue, parameterInfo[0].ParameterType);
                            propertyValue = nameInfo.GetValue(propertyValue, new object[] { value });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Conversion failures and out-of-range indexes reach the caller as
                        // exceptions rather than as null.
                        throw ex;
                    }
                    if (propertyValue == null)
                        return null;
                }
                if (i == propertyNameList.Length)
                    break;
                // The descriptors are switched to those of the value just read, so the next
                // segment resolves against it.
                tempItemProperties = TypeDescriptor.GetProperties(propertyValue);
            }
            return propertyValue;
        }

        [RequiresUnreferencedCode("The SetValue is not trim compatible")]
        public static bool SetValue(this PropertyDescriptorCollection propertyDescriptorCollection, object record, object value, string columnName)
        {
            // Unlike GetValue, missing input is treated as a caller error and throws.
            if (columnName == null || propertyDescriptorCollection == null || record == null)
                throw new InvalidOperationException("ColumnName, Record and PropertyDescriptorCollection should not be NULL");
            var properties = propertyDescriptorCollection;
            if (!columnName.Contains('.') && !columnName.Contains('['))
            {
                // When no property matches the name, the null-conditional call skips the write and
                // the method still returns true.
                properties.Find(columnName, true)?.SetValue(record, value);
            }
            else
            {
                string[] propertyNameList = columnName.Split('.');
                // Returns the result of the path walk, where false means a segment was missing or
                // null, or the target could not be written.
                return SetComplexPropertyValue(propertyNameList, properties, record, value);
            }
            return true;
        }

        [RequiresUnreferencedCode("The SetComplexPropertyValue is not trim compatible")]
        public static bool SetComplexPropertyValue(string[] propertyNameList, PropertyDescriptorCollection tempItemProperties, object record, object value)
        {
            object propertyValue = record;
            for (int i = 0; i < propertyNameList.Length; i++)
            {
                string indexerValue = string.Empty;
                string name = propertyNameList[i];
                bool isIndexer = IsIndexerProperty(ref name, ref indexerValue);
                var property = tempItemProperties.Find(name, true);
                // A plain last segment is written through reflection on the current object's
                // runtime type, with case-sensitive matching. For "Address.City", the first pass
                // reads Address and the second sets City, returning false if City is missing or
                // read-only.
                if (i == propertyNameList.Length - 1 && !isIndexer)
                {
                    PropertyInfo info = propertyValue.GetType().GetProperty(name);
                    if (info == null || !info.CanWrite)
                        return false;
                    info.SetValue(propertyValue, value);
                    return true;
                }
                // Intermediate segments are read through the case-insensitive descriptors, and a
                // missing property or a null value stops the walk with false.
                if (property != null)
                    propertyValue = property.GetValue(propertyValue);
                else
                    return false;

                if (propertyValue == null)
                    return false;
                if (isIndexer)
                {
                    try
                    {
                        if (propertyValue.GetType().IsArray)
                        {
                            int index = Convert.ToInt32(indexerValue);
                            propertyValue = ((Array)propertyValue).GetValue(index);
                        }
                        else
                        {
                            PropertyInfo nameInfo = propertyValue.GetType().GetProperties().FirstOrDefault(item => item.Name == "Item");
                            ParameterInfo[] parameterInfo = nameInfo.GetIndexParameters();
                            object value1 = Convert.ChangeType(indexerValue, parameterInfo[0].ParameterType);

                            // When the indexer is the last segment, the new value is written
                            // through the indexer setter; for example, "Items[2]" replaces element
                            // 2 of a list.
                            if (i == propertyNameList.Length - 1)
                            {
                                if (!nameInfo.CanWrite)
                                    return false;
                                else
                                    nameInfo.SetValue(propertyValue, value, new object[] { value1 });
                                return true;
                            }
                            else
                                propertyValue = nameInfo.GetValue(propertyValue, new object[] { value1 });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Conversion and indexing errors are passed on to the caller instead of
                        // becoming false.
                        throw ex;
                    }
                    if (propertyValue == null)
                        return false;
                }
                tempItemProperties = TypeDescriptor.GetProperties(propertyValue);
            }
            // Reached only when the last segment indexes an array, because every other last
            // segment returns inside the loop.
            return false;
        }

        /// <summary>
        /// Splits a segment at its first '[' and first ']', so "Map[key]" becomes name "Map" with
        /// index text "key". A name without '[' is left unchanged and returns false.
        /// </summary>
        public static bool IsIndexerProperty(ref string propName, ref string indexerValue)
        {
            int indexOfBegin = propName.IndexOf('[');
            if (indexOfBegin > -1)
            {
                int indexOfEnd = propName.IndexOf(']');
                indexerValue = propName.Substring(indexOfBegin + 1, indexOfEnd - indexOfBegin - 1);
                propName = propName.Substring(0, indexOfBegin);
                return true;
            }
            return false;
        }
    }
}
