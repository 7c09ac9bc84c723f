/*
 * Registers two type-keyed lookups with the WinRT ComWrappers support when the module loads, so
 * PagedCollectionView instances can be exposed across the WinRT boundary. One lookup supplies the
 * COM interface entries (interface ID plus vtable pointer) for that type, and the other supplies
 * the runtime class name reported for it. Both match the type only by its full name string and
 * return null for any other type.
 */
using System;

namespace WinRT.Syncfusion_Maui_DataPagerGenericHelpers
{
    internal static class GlobalVtableLookup
    {
        /// <summary>
        /// ModuleInitializer makes the runtime call this once, before other code in the module
        /// runs, so both lookups are registered before any collection is wrapped.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void InitializeGlobalVtableLookup()
        {
            ComWrappersSupport.RegisterTypeComInterfaceEntriesLookup(LookupVtableEntries);
            ComWrappersSupport.RegisterTypeRuntimeClassNameLookup(LookupRuntimeClassName);
        }

        private static global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[] LookupVtableEntries(global::System.Type type)
        {
                        if (type.ToString() == "Syncfusion.Maui.Data.PagedCollectionView")
            {

                        // Four entries, one for each interface the collection is exposed through.
                        return new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[]
                        {
                            new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry() { IID = global::ABI.System.Collections.IEnumerableMethods.IID, Vtable = global::ABI.System.Collections.IEnumerableMethods.AbiToProjectionVftablePtr },
                            new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry() { IID = global::ABI.System.ComponentModel.INotifyPropertyChangedMethods.IID, Vtable = global::ABI.System.ComponentModel.INotifyPropertyChangedMethods.AbiToProjectionVftablePtr },
                            new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry() { IID = global::ABI.System.IDisposableMethods.IID, Vtable = global::ABI.System.IDisposableMethods.AbiToProjectionVftablePtr },
                            new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry() { IID = global::ABI.System.Collections.Specialized.INotifyCollectionChangedMethods.IID, Vtable = global::ABI.System.Collections.Specialized.INotifyCollectionChangedMethods.AbiToProjectionVftablePtr }
                        };
            }

            return null;
        }

        private static string LookupRuntimeClassName(global::System.Type type)
        {
            if (type.ToString() == "Syncfusion.Maui.Data.PagedCollectionView")
            {
                // The type is reported under the bindable iterable interface name, not its own
                // class name.
                return "Microsoft.UI.Xaml.Interop.IBindableIterable";
            }
            return null;
        }
    }
}
