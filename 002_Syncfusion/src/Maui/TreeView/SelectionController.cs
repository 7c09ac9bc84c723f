/*
 * Turns taps, key presses and property changes on an SfTreeView into updates of its SelectedItems,
 * SelectedItem and CurrentItem, and also toggles checkboxes and expands or collapses nodes. Touch
 * and key handlers pick a strategy from SelectionMode, and most selection changes end in
 * ProcessItemSelection, which raises the cancellable SelectionChanging event, edits SelectedItems,
 * resyncs SelectedItem and CurrentItem from it, redraws and raises SelectionChanged. Items are
 * compared in resolved form: the node's Content when ItemsSource is set, otherwise the
 * TreeViewNode itself. The IsInSelection, SuspendSelection and IsInKeyFocus flags let
 * ProcessCurrentItemChanged, ProcessSelectedItemChanged and ProcessSelectedItemsCollectionChanged
 * skip resyncing while the controller itself is changing selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.Maui.Core.Internals;
using Microsoft.Maui.Devices;
using Syncfusion.TreeView.Engine;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.TreeView
{
	/// <summary>
	/// Holds one SfTreeView and the flags shared by the touch, keyboard and property-change paths;
	/// these flags are plain fields with no locking, so all calls are expected on the UI thread.
	/// </summary>
	internal class SelectionController
	{		
		/// <summary>
		/// True while the controller is editing SelectedItems or the selection properties itself;
		/// ProcessSelectedItemChanged, ProcessCurrentItemChanged and
		/// ProcessSelectedItemsCollectionChanged check it so they don't resync the selection a
		/// second time.
		/// </summary>
		internal bool IsInSelection = false;

		/// <summary>
		/// Set only around HandleCurrentItemFocusBorder, so that moving CurrentItem to show a focus
		/// border does not make ProcessCurrentItemChanged select that item.
		/// </summary>
		private bool SuspendSelection = false;

		protected internal SfTreeView TreeView = null;
		/// <summary>
		/// When true, ProcessExtendedSelection uses the SelectedItem row instead of the CurrentItem
		/// row as the anchor of a Shift range; it is set after each range step and cleared on any
		/// non-Shift selection.
		/// </summary>
		private bool HandleShiftKeyPressed;

		public SelectionController(SfTreeView treeView)
		{
			this.TreeView = treeView;
		}

		/// <summary>
		/// True after a handled key press and reset by the next touch; while true,
		/// ProcessCurrentItemChanged leaves selection to the key handlers.
		/// </summary>
		internal bool IsInKeyFocus
		{
			get;
			set;
		}

		#region Interaction_Logics
		/// <summary>
		/// Handle the selection based on TouchGesture
		/// </summary>
		/// <param name="gesture"></param>
		/// <param name="position"></param>
		internal async void HandleTouchInteraction(TreeViewTouchGesture gesture, TreeViewItemInfoBase itemInfo, Point position, bool isExpanderView)
		{
			// Stays at (0, 0) for the tapped, double-tapped and long-press events when the item
			// has no element or platform view yet.
			Point point = new(0, 0);
			if (itemInfo != null && itemInfo.Element != null && itemInfo.Element.Handler != null && itemInfo.Element.Handler.PlatformView != null)
			{
				point = itemInfo.Element.GetRawPoints(position, itemInfo.Element.Handler.PlatformView!);
			}

			// A touch ends keyboard focus mode, so later CurrentItem changes are synced into the
			// selection again.
			if (IsInKeyFocus)
			{
				IsInKeyFocus = false;
			}

			switch (gesture)
			{
				case TreeViewTouchGesture.Tap:

					// The checkbox is toggled by a tap on the row only when CheckActionTarget is
					// Node; a tap on the expander never toggles it.
					if (itemInfo?.TreeView?.CheckBoxMode != TreeNodeCheckBoxMode.None)
					{
						if (itemInfo?.TreeView?.CheckActionTarget == TreeViewCheckActionTarget.Node && !isExpanderView)
						{
							ProcessCheckBoxInteraction(itemInfo.Node);
						}
					}

					bool isExpanded = false;
					// A tap on the expander icon of a parent node expands or collapses it, and the
					// method returns early when the call reports false.
					if (isExpanderView && itemInfo!.Node.HasChildNodes)
					{
						isExpanded = ProcessExpanderInteraction(itemInfo.Node);
						if (!isExpanded)
						{
							return;
						}
					}
					else if (!isExpanderView && itemInfo!.Node.HasChildNodes && TreeView.ExpandActionTarget == TreeViewExpandActionTarget.Node)
					{
						// The delay lets the tap ripple play before expanding changes the layout;
						// it is skipped when the ripple brush is transparent, and it is why this
						// handler is async.
						if ((TreeView.RippleColor as SolidColorBrush)?.Color != Colors.Transparent)
						{
							await Task.Delay((int)TreeView.RippleAnimationDuration);
						}

						// Expanding through a row tap passes processselection false, so collapsing
						// here keeps selected children selected.
						_ = ProcessExpanderInteraction(itemInfo.Node, false);
					}

					// A false result from RaiseItemTapped stops the tap from changing selection.
					var isItemTapped = TreeView.RaiseItemTapped(itemInfo?.Node, point);
					if (!isItemTapped)
					{
						return;
					}
					else if (itemInfo!.ItemType == TreeViewItemType.Node && TreeView.SelectionGesture == TreeViewTouchGesture.Tap)
					{
						this.ProcessSelection(itemInfo);
					}

					break;
				case TreeViewTouchGesture.DoubleTap:

					TreeView.RaiseItemDoubleTapped(itemInfo?.Node, point);
					break;
				case TreeViewTouchGesture.LongPress:

					TreeView.RaiseItemLongPress(itemInfo?.Node, point);

					break;
			}
		}

		/// <summary>
		/// Handle the selection based on key input
		/// </summary>
		/// <param name="key"></param>
		internal void HandleKeyInteraction(KeyboardKey key, bool isSingleKeyPressed)
		{
			var currentitem = this.TreeView.CurrentItem;
			// The current item's row index in View.RootNode is the one the arrow, page and home
			// keys move from; IndexOf gives a negative value when the item is not found.
			int itemindex = this.TreeView.View.RootNode.IndexOf(currentitem);

			// Negative value is returned when the specified item is not found in the SfTreeView
			if (currentitem == null || itemindex < 0)
			{
				return;
			}

			// In None mode keys change nothing, and IsInKeyFocus stays unchanged.
			if (this.TreeView != null && this.TreeView.SelectionMode == TreeViewSelectionMode.None)
			{
				return;
			}

			// Set before processing so that CurrentItem changes made by the key handlers don't go
			// through ProcessSelectionPropertiesChanged again.
			IsInKeyFocus = true;

			if (isSingleKeyPressed)
			{
				ProcessSingleKeyInteraction(key, isSingleKeyPressed, currentitem, itemindex);
			}
			else
			{
				ProcessMultipleKeyInteraction(key, currentitem, itemindex);
			}
		}

		/// <summary>
		/// Handles a key pressed with no modifier, or a modifier key combination forwarded by
		/// ProcessMultipleKeyInteraction; itemdata is the current item and itemindex its row.
		/// </summary>
		internal void ProcessSingleKeyInteraction(KeyboardKey key, bool isSingleKeyPressed, object? itemdata, int itemindex)
		{
			TreeViewSelectionMode selectionmode = TreeView.SelectionMode;

			switch (key)
			{
				case KeyboardKey.Down:
				case KeyboardKey.Up:
					// The target row is clamped to the list, for example with 5 rows and the
					// current item on row 4, Down gives row 4 again, the resolved item equals
					// itemdata and nothing happens.
					int rightDownIndex = itemindex;
					if (key == KeyboardKey.Down)
					{
						rightDownIndex = itemindex + 1;
						if (itemindex + 1 >= this.TreeView.View.RootNode.Count) // if index out of range - get last item
						{
							rightDownIndex = this.TreeView.View.RootNode.Count - 1;
						}
					}
					else
					{
						rightDownIndex = itemindex - 1;
						if (itemindex - 1 < 0) // if index out of range - get first item
						{
							rightDownIndex = 0;
						}
					}

					object? treeViewNode = this.ResolveTreeNodeContent(this.TreeView.View.RootNode?[rightDownIndex]);
					if (treeViewNode == itemdata)
					{
						return;
					}

					// Scrolling happens before the selection change so the newly focused row is
					// realised on screen.
					this.TreeView.BringIntoView(rightDownIndex, ScrollToPosition.MakeVisible);
					// Extended mode replaces the whole selection with the target, Single modes
					// swap the old item for the new one in one change, and Multiple mode only
					// moves the focus border without selecting.
					if (selectionmode == TreeViewSelectionMode.Extended)
					{
						ProcessSingleSelection(null, treeViewNode);
					}
					else if (selectionmode == TreeViewSelectionMode.Single || selectionmode == TreeViewSelectionMode.SingleDeselect)
					{
						ProcessItemSelection(treeViewNode, itemdata);
					}
					// Sets the current item without an explicit selection change
					else
					{
						SuspendSelection = true;
						HandleCurrentItemFocusBorder(itemdata, treeViewNode);
						SuspendSelection = false;
					}

					break;

				case KeyboardKey.Enter:
					// Enter toggles the current item in SingleDeselect and Multiple modes, but an
					// item that is selected and shows no focus border is left as is.
					var selectedItem = this.ResolveTreeNodeContent(this.TreeView.View.RootNode?[itemindex]);
					if (selectionmode == TreeViewSelectionMode.SingleDeselect || selectionmode == TreeViewSelectionMode.Multiple)
					{
						TreeViewItemInfoBase? itemInfo = this.TreeView?.LayoutManager?.GetItemInfo(selectedItem);
						if (itemInfo != null && !itemInfo.IsBorderSelected && itemInfo.IsSelectedItem)
						{
							return;
						}

						if (selectionmode == TreeViewSelectionMode.SingleDeselect)
						{
							ProcessSingleSelection(null, selectedItem);
						}
						else
						{
							ProcessMultipleSelection(null, selectedItem);
						}
					}
					else if (selectionmode == TreeViewSelectionMode.Single)
					{
						// In Single mode Enter only selects a row that shows the focus border,
						// that is one reached by moving focus without selecting.
						TreeViewItemInfoBase? itemInfo = this.TreeView?.LayoutManager?.GetItemInfo(selectedItem);
						if (itemInfo != null && itemInfo.IsBorderSelected)
						{
							ProcessSingleSelection(null, selectedItem);
						}
					}

					break;

				case KeyboardKey.Left:
				case KeyboardKey.Right:

					// Left collapses an expanded parent and Right expands a collapsed one; for any
					// other row the key selects the current row unless it shows the focus border.
					if (itemindex < this.TreeView?.View?.RootNode?.Count && itemindex >= 0)
					{
						TreeViewNode currentNode = this.TreeView.View.RootNode[itemindex];
						if (currentNode.HasChildNodes && (key == KeyboardKey.Left && currentNode.IsExpanded || key == KeyboardKey.Right && !currentNode.IsExpanded))
						{
							ProcessExpanderInteraction(currentNode);
							return;
						}

						var leftRightData = this.ResolveTreeNodeContent(currentNode);
						TreeViewItemInfoBase? leftRightItemInfo = this.TreeView?.LayoutManager?.GetItemInfo(leftRightData);
						if (leftRightItemInfo != null && leftRightItemInfo.IsBorderSelected)
						{
							return;
						}

						// Only adds the current row, with nothing removed, so in Single modes this
						// relies on the row usually being selected already.
						ProcessItemSelection(leftRightData, null);
					}

					break;

				case KeyboardKey.Home:
				case KeyboardKey.End:
				case KeyboardKey.PageUp:
				case KeyboardKey.PageDown:

					// GetCurrentItemIndex also scrolls the target row into view before it is
					// selected.
					itemindex = GetCurrentItemIndex(key, itemindex);
					var endHomeData = this.ResolveTreeNodeContent(this != null ? this.TreeView.View?.RootNode?[itemindex] : null);
					TreeViewItemInfoBase? homeEndItemInfo = this.TreeView?.LayoutManager?.GetItemInfo(endHomeData);
					if (homeEndItemInfo != null && homeEndItemInfo.IsBorderSelected)
					{
						return;
					}

					// Single modes move the selection to the target row; the other modes only move
					// the focus border and then refresh both rows and relayout so the border is
					// redrawn.
					if (selectionmode == TreeViewSelectionMode.Single || selectionmode == TreeViewSelectionMode.SingleDeselect)
					{
						ProcessItemSelection(endHomeData, itemdata);
					}
					else
					{
						SuspendSelection = true;
						HandleCurrentItemFocusBorder(itemdata, endHomeData);
						SuspendSelection = false;

						this.TreeView?.LayoutManager?.RefreshTreeViewItem(itemdata, null);
						this.TreeView?.LayoutManager?.RefreshTreeViewItem(endHomeData, null);
						this.TreeView?.TreeNodeContainer?.InvalidateForceLayout(false);
					}

					break;
			}
		}

		/// <summary>
		/// Handles keys pressed together with Shift or Ctrl; Single modes ignore modifier arrows,
		/// and Multiple mode treats most keys like a plain key press.
		/// </summary>
		internal void ProcessMultipleKeyInteraction(KeyboardKey key, object? itemdata, int itemindex)
		{
			TreeViewSelectionMode selectionmode = TreeView.SelectionMode;
			switch (key)
			{
				case KeyboardKey.Down:
				case KeyboardKey.Up:
					if (selectionmode == TreeViewSelectionMode.Single || selectionmode == TreeViewSelectionMode.SingleDeselect)
					{
						break;
					}
					else if (selectionmode == TreeViewSelectionMode.Multiple)
					{
						ProcessSingleKeyInteraction(key, true, itemdata, itemindex);
					}
					else
					{
						int rightDownIndex = itemindex;
						if (key == KeyboardKey.Down)
						{
							rightDownIndex = itemindex + 1;
							if (itemindex + 1 >= this.TreeView.View?.RootNode?.Count) // if index out of range - get last item
							{
								rightDownIndex = this.TreeView.View.RootNode.Count - 1;
							}
						}
						else
						{
							rightDownIndex = itemindex - 1;
							if (itemindex - 1 < 0) // if index out of range - get first item
							{
								rightDownIndex = 0;
							}
						}

						object? treeViewNode = this.ResolveTreeNodeContent(this != null ? this.TreeView.View?.RootNode?[rightDownIndex] : null);
						if (treeViewNode == itemdata)
						{
							return;
						}

						// Shift plus an arrow grows or shrinks the range in Extended mode.
						if (this.TreeView.IsShiftKeyPressed)
						{
							TreeViewItemInfoBase? itemInfo = this.TreeView.LayoutManager?.GetItemInfo(this.TreeView.CurrentItem!);

							// Focus border displayed when ctrl+click() on the item then press the shift and key down or right key press also we need to select the focus border item
							if (itemInfo != null && itemInfo.IsBorderSelected && !itemInfo.IsSelectedItem)
							{
								this.HandleShiftKeyPressed = true;
								ProcessExtendedSelection(null, true, treeViewNode);
								this.HandleShiftKeyPressed = false;
							}
							else if (key == KeyboardKey.Down)
							{
								// Moving onto a row that is already selected shrinks the range:
								// the target is passed as added, which changes nothing, and the
								// row being left is removed; otherwise the target is added to the
								// range.
								if (this.TreeView.SelectedItems != null && this.TreeView.SelectedItems.Contains(treeViewNode))
								{
									ProcessItemSelection(treeViewNode, itemdata, true, true);
								}
								else
								{
									ProcessItemSelection(treeViewNode, null, true, true);
								}
							}
							else if (key == KeyboardKey.Up)
							{
								if (this.TreeView.SelectedItems != null && this.TreeView.SelectedItems.Contains(treeViewNode))
								{
									ProcessItemSelection(treeViewNode, itemdata, true, true);
								}
								else
								{
									ProcessItemSelection(treeViewNode, null, true, true);
								}
							}
						}
						else if (this.TreeView.IsCtrlKeyPressed)
						{
							this.TreeView.BringIntoView(rightDownIndex, ScrollToPosition.MakeVisible);
							SuspendSelection = true;
							HandleCurrentItemFocusBorder(itemdata, treeViewNode);
							SuspendSelection = false;
						}
					}

					break;
				case KeyboardKey.Enter:
					if (selectionmode == TreeViewSelectionMode.Multiple)
					{
						ProcessSingleKeyInteraction(key, true, itemdata, itemindex);
					}
					else if (selectionmode == TreeViewSelectionMode.Extended)
					{
						// Ctrl or Shift plus Enter in Extended mode toggles the current item
						// without touching the rest of the selection.
						ProcessMultipleSelection(null, itemdata);
					}

					break;
				case KeyboardKey.A:
					if (selectionmode == TreeViewSelectionMode.Extended)
					{
						// Ctrl plus A selects all rows, but only in Extended mode.
						this.TreeView.SelectAll();
					}

					break;
				case KeyboardKey.PageUp:
				case KeyboardKey.PageDown:
				case KeyboardKey.End:
				case KeyboardKey.Home:
					// Shift plus a page or Home/End key in Extended mode selects from the anchor
					// through the new row; other combinations fall back to the single-key
					// handling.
					if (selectionmode == TreeViewSelectionMode.Extended && this.TreeView.IsShiftKeyPressed)
					{
						itemindex = GetCurrentItemIndex(key, itemindex);
						itemdata = ResolveTreeNodeContent(this.TreeView.View.RootNode?[itemindex]);
						ProcessExtendedSelection(null, true, itemdata);
					}
					else
					{
						bool singleKeyPressed = selectionmode == TreeViewSelectionMode.Multiple || this.TreeView.IsCtrlKeyPressed;
						ProcessSingleKeyInteraction(key, !singleKeyPressed, itemdata, itemindex);
					}

					break;
			}
		}

		/// <summary>
		/// Expands a collapsed node or collapses an expanded one; either step can be cancelled by
		/// the Expanding or Collapsing event handler, which makes the method return without
		/// changing the node.
		/// </summary>
		internal bool ProcessExpanderInteraction(TreeViewNode treeViewNode, bool processselection = true)
		{
			if (treeViewNode.IsExpanded)
			{
				var isCollapsing = this.TreeView.RaiseNodeCollapsingEvent(treeViewNode);
				if (!isCollapsing)
				{
					return false;
				}

				// Selection is adjusted before CollapseNode, while the children are still
				// reachable through the tree.
				if (processselection)
				{
					// should de-select the items of child nodes when collapsing the any parent node
					var removedItems = this.RemoveSelectedTreeNodeItems(treeViewNode);
					if (removedItems.Count > 0)
					{
						var removedItem = ResolveTreeNodeContent(treeViewNode);

						// If the parent node is selected, include it in the removal list.
						if (this.TreeView.SelectedItems != null && this.TreeView.SelectedItems.Contains(removedItem))
						{
							ProcessItemSelection(null, removedItems, false, false);
						}
						else
						{
							ProcessItemSelection(removedItem, removedItems, false, false);
						}
					}
				}

				this.TreeView.CollapseNode(treeViewNode);
				this.TreeView.RaiseNodeCollapsedEvent(treeViewNode);
			}
			else
			{
				var isExpanding = this.TreeView.RaiseNodeExpandingEvent(treeViewNode);
				if (!isExpanding)
				{
					return false;
				}

				this.TreeView.ExpandNode(treeViewNode);
				this.TreeView.RaiseNodeExpandedEvent(treeViewNode);
			}

			return false;
		}

		/// <summary>
		/// Chooses the selection rule for a tapped row from SelectionMode; Extended mode also
		/// passes the live Shift key state.
		/// </summary>
		internal void ProcessSelection(TreeViewItemInfoBase itemInfo, object? itemdata = null)
		{
			if (this.TreeView.SelectionMode != TreeViewSelectionMode.None)
			{
				switch (this.TreeView.SelectionMode)
				{
					case TreeViewSelectionMode.Single:
					case TreeViewSelectionMode.SingleDeselect:
						this.ProcessSingleSelection(itemInfo, itemdata);
						break;
					case TreeViewSelectionMode.Multiple:
						this.ProcessMultipleSelection(itemInfo, itemdata);
						break;
					case TreeViewSelectionMode.Extended:
						this.ProcessExtendedSelection(itemInfo, this.TreeView.IsShiftKeyPressed, itemdata);
						break;
				}
			}
		}

		/// <summary>
		/// Processes CheckBox Interaction based on CheckBoxMode
		/// </summary>
		/// <param name="treeViewNode"></param>
		internal void ProcessCheckBoxInteraction(TreeViewNode? treeViewNode)
		{
			if (treeViewNode == null || TreeView.CheckBoxMode == TreeNodeCheckBoxMode.None)
			{
				return;
			}

			// A null (indeterminate) or false state becomes true, and true becomes false.
			bool? isChecked = treeViewNode.IsChecked != null ? !treeViewNode.IsChecked : true;
			treeViewNode.IsChecked = isChecked;
		}

		/// <summary>
		/// Handles selection based on tap gesture
		/// </summary>
		/// <param name="itemInfo"></param>
		internal void ProcessSingleSelection(TreeViewItemInfoBase itemInfo, object? itemdata = null)
		{
			// Without itemdata the item comes from the tapped row, so one of the two arguments
			// must be non-null.
			itemdata = itemdata == null ? itemInfo.Node : itemdata;
			itemdata = ResolveTreeNodeContent(itemdata);

			if (this.TreeView.SelectedItems != null)
			{
				// With nothing selected the item is added; with one item, a tap on that item keeps
				// it in Single and Extended modes and deselects it in SingleDeselect, while a
				// different item replaces it.
				if (this.TreeView.SelectedItems.Count == 0)
				{
					ProcessItemSelection(itemdata, null);
				}
				else if (this.TreeView.SelectedItems.Count == 1)
				{
					if (this.TreeView.SelectedItems.Contains(itemdata)!)
					{
						if (this.TreeView.SelectionMode == TreeViewSelectionMode.Single
							|| this.TreeView.SelectionMode == TreeViewSelectionMode.Extended)
						{
							return;
						}
						else
						{
							ProcessItemSelection(null, itemdata);
						}
					}
					else
					{
						ProcessItemSelection(itemdata, this.TreeView.SelectedItems[this.TreeView.SelectedItems.Count - 1]);
					}
				}
				else if (this.TreeView.SelectedItems.Count > 1)
				{
					// In Extended mode a plain tap with several items selected keeps only the
					// tapped item; the comparison is by reference, so every other item is removed.
					if (this.TreeView.SelectionMode == TreeViewSelectionMode.Extended)
					{
						List<object> newRemovedItems = new List<object>();
						for (int index = 0; index < this.TreeView.SelectedItems.Count; index++)
						{
							var addedItem = this.TreeView.SelectedItems[index];
							if (addedItem != itemdata)
							{
								newRemovedItems.Add(addedItem);
							}
						}

						ProcessItemSelection(itemdata, newRemovedItems);
					}
					else if (this.TreeView.SelectionMode == TreeViewSelectionMode.Multiple)
					{
						ProcessMultipleSelection(null, itemdata);
					}
				}
			}
		}

		/// <summary>
		/// Toggles one item: a selected item is removed and anything else is added, leaving other
		/// selected items unchanged.
		/// </summary>
		internal void ProcessMultipleSelection(TreeViewItemInfoBase? itemInfo, object? itemdata = null)
		{
			itemdata = itemdata == null ? itemInfo?.Node : itemdata;
			itemdata = ResolveTreeNodeContent(itemdata);

			if (this.TreeView.SelectedItems != null && this.TreeView.SelectedItems.Contains(itemdata!))
			{
				ProcessItemSelection(null, itemdata, true, true);
			}
			else
			{
				ProcessItemSelection(itemdata, null);
			}
		}

		internal void ProcessExtendedSelection(TreeViewItemInfoBase? itemInfo, bool isShiftKeyPressed, object? itemdata = null)
		{
			// The node from itemInfo wins over itemdata when both are given.
			var node = itemInfo == null ? itemdata : itemInfo.Node;
			node = ResolveTreeNodeContent(node);

			// A Shift range needs an existing CurrentItem and SelectedItem to anchor it; otherwise
			// the tap behaves like Ctrl toggling or a plain single selection.
			if (this.TreeView.IsShiftKeyPressed && this.TreeView.CurrentItem != null && this.TreeView.SelectedItem != null)
			{
				// Every selected item starts in the removal list and each row inside the range is
				// taken out of it, so one change replaces the old selection with the range.
				List<object?> addedItemList = new List<object?>();
				List<object?> removedItemList = new List<object?>();
				if (this.TreeView.SelectedItems != null)
				{
					for (int index = 0; index < this.TreeView.SelectedItems.Count; index++)
					{
						removedItemList.Add(this.TreeView.SelectedItems[index]);
					}
				}

				var tempIndex = this.TreeView.View.RootNode.IndexOf(this.TreeView.CurrentItem);
				var nodeIndex = this.TreeView.View.RootNode.IndexOf(node);
				var selectionEndIndex = this.TreeView.View.RootNode.IndexOf(this.TreeView.SelectedItem);

				if (this.HandleShiftKeyPressed)
				{
					tempIndex = selectionEndIndex;
				}

				this.HandleShiftKeyPressed = true;
				// For example, with the anchor on row 2 and the target on row 5, rows 2 to 5 are
				// added and every other selected item is removed; a target above the anchor walks
				// from the target row down to the anchor.
				if (tempIndex < nodeIndex)
				{
					addedItemList.Add(node);
					for (int i = tempIndex; i <= nodeIndex; i++)
					{
						var selectedItem = this.TreeView.View.RootNode[i];
						var selectedContent = this.ResolveTreeNodeContent(selectedItem);
						if (!addedItemList.Contains(selectedContent))
						{
							addedItemList.Add(selectedContent);
						}

						if (removedItemList.Contains(selectedContent))
						{
							removedItemList.Remove(selectedContent);
						}
					}
				}
				else
				{
					while (nodeIndex <= tempIndex)
					{
						var selectedItem = this.TreeView.View.RootNode[nodeIndex];
						var selectedContent = this.ResolveTreeNodeContent(selectedItem);
						addedItemList.Add(selectedContent);
						if (removedItemList.Contains(selectedContent))
						{
							removedItemList.Remove(selectedContent);
						}

						nodeIndex++;
					}
				}

				ProcessItemSelection(addedItemList, removedItemList, true, true);
			}
			else
			{
				this.HandleShiftKeyPressed = false;
				if (this.TreeView.IsCtrlKeyPressed && this.TreeView.CurrentItem != null && this.TreeView.SelectedItem != null)
				{
					ProcessMultipleSelection(itemInfo, itemdata);
				}
				else
				{
					ProcessSingleSelection(itemInfo, itemdata);
				}
			}
		}

		/// <summary>
		/// Update Selection item properties and Invalidate
		/// </summary>
		/// <param name="itemdata"></param>
		internal void ProcessItemSelection(object? addedItem, object? removedItem, bool needtoforcelayout = true, bool needtoresetcurrentitem = false)
		{
			var addedItemList = new List<object?>();
			var removedItemList = new List<object?>();

			var addedItems = addedItem as List<object?>;
			var removedItems = removedItem as List<object?>;
			if (addedItems != null)
			{
				addedItemList = addedItems;
			}
			else if (addedItem != null)
			{
				addedItemList.Add(addedItem);
			}

			if (removedItems != null)
			{
				removedItemList = removedItems;
			}
			else if (removedItem != null)
			{
				removedItemList.Add(removedItem);
			}

			// A handler returning false from SelectionChanging cancels the whole change, so
			// neither SelectedItems nor the view is touched.
			var isSelectionChanging = this.TreeView.RaiseSelectionChangingEvent(addedItemList!, removedItemList!);
			if (!isSelectionChanging)
			{
				return;
			}

			// Guards the SelectedItems edits below from ProcessSelectedItemsCollectionChanged,
			// which would otherwise resync and redraw after each single Add or Remove.
			IsInSelection = true;

			// Each added or removed row is refreshed before the list changes; duplicates are not
			// added and items that are not selected are not removed.
			for (int index = 0; index < addedItemList.Count; index++)
			{
				var item = addedItemList[index];
				this.TreeView?.LayoutManager?.RefreshTreeViewItem(item, null);
				if (this.TreeView.SelectedItems != null && !this.TreeView.SelectedItems.Contains(item!))
				{
					this.TreeView?.SelectedItems.Add(item);
				}
			}

			for (int index = 0; index < removedItemList.Count; index++)
			{
				var item = removedItemList[index];
				this.TreeView?.LayoutManager?.RefreshTreeViewItem(item, null);
				if (this.TreeView.SelectedItems != null && this.TreeView.SelectedItems.Contains(item!))
				{
					this.TreeView?.SelectedItems.Remove(item);
				}
			}

			for (int index = 0; index < addedItemList.Count; index++)
			{
				TreeViewItemInfoBase? itemInfo = this.TreeView?.LayoutManager?.GetItemInfo(addedItemList[index])!;
				if (itemInfo != null && itemInfo.Element != null)
				{
					View? itemElement = this.TreeView!.FullRowSelect ? itemInfo.Element.Content : itemInfo.TreeNodeView?.ContentView;
				}
			}

			// Resyncs SelectedItem to the first and CurrentItem to the last selected item while
			// IsInSelection is still set.
			UpdateSelectionProperties(true, needtoresetcurrentitem);

			if (needtoforcelayout)
			{
				if (DeviceInfo.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.WinUI)
				{
					// Invalidating the layout when driving the selection from the Loaded event may cause crashes on Android and Windows because the native layout update can still cross the layout phase. Dispatching the invalidation to the UI thread defers the operation until after the current layout phase has completed.
					this.TreeView!.Dispatcher.Dispatch(() =>
					{
						this.TreeView?.TreeNodeContainer?.InvalidateForceLayout(false);
					});
				}
				else
				{
					this.TreeView?.TreeNodeContainer?.InvalidateForceLayout(false);
				}
			}

			// SelectionChanged is raised after the flag is cleared and, on Android and WinUI,
			// possibly before the dispatched relayout has run.
			IsInSelection = false;
			this.TreeView?.RaiseSelectionChangedEvent(addedItemList!, removedItemList!);
		}

		/// <summary>
		/// Process Selection based on Selection Properties 
		/// </summary>
		/// <param name="isSelectedItem"></param>
		internal void ProcessSelectionPropertiesChanged(object? oldValue, object? newValue, bool isSelectedItem)
		{
			// Syncs SelectedItems after SelectedItem (isSelectedItem true) or CurrentItem (false)
			// was set from outside.
			IsInSelection = true;
			if (this.TreeView.SelectedItems != null)
			{
				// In Single modes the list is cleared only when the old value was in it, so the
				// new value replaces it instead of joining it.
				if (this.TreeView.SelectionMode == TreeViewSelectionMode.Single
					|| this.TreeView.SelectionMode == TreeViewSelectionMode.SingleDeselect)
				{
					if (this.TreeView.SelectedItems.Contains(oldValue!))
					{
						this.TreeView?.LayoutManager?.RefreshTreeViewItem(oldValue, null);
						this.TreeView?.SelectedItems.Clear();
					}
				}

				if (newValue != null)
				{
					this.TreeView?.LayoutManager?.RefreshTreeViewItem(newValue, null);
					// A new SelectedItem is inserted at index 0 and a new CurrentItem is appended,
					// matching UpdateSelectionProperties, which reads the first item as
					// SelectedItem and the last as CurrentItem.
					if (isSelectedItem)
					{
						this.TreeView?.SelectedItems.Insert(0, newValue);
					}
					else
					{
						this.TreeView?.SelectedItems.Add(newValue);
					}
				}

				UpdateSelectionProperties();
				IsInSelection = false;
				if (this.TreeView?.TreeNodeContainer != null)
				{
					this.TreeView.TreeNodeContainer.InvalidateForceLayout(false);
				}
			}
		}

		/// <summary>
		/// Process Current item changed
		/// </summary>
		internal void ProcessCurrentItemChanged(object? oldValue, object? newValue)
		{
			TreeViewSelectionMode selectionMode = this.TreeView.SelectionMode;

			// When in key focus, selection is handled by the key interaction
			if (!IsInSelection && !IsInKeyFocus && !SuspendSelection)
			{
				this.ProcessSelectionPropertiesChanged(oldValue, newValue, false);
			}

			// In Multiple mode the new current row is redrawn so its focus visual moves.
			if (newValue != null && selectionMode == TreeViewSelectionMode.Multiple)
			{
				this.TreeView?.LayoutManager?.RefreshTreeViewItem(newValue, null);
			}

			// The assignment only happens when the value differs, which avoids raising the change
			// again for the same value.
			if (this.TreeView != null && this.TreeView.CurrentItem != newValue)
			{
				this.TreeView.CurrentItem = newValue;
			}
		}

		/// <summary>
		/// Process SelectedItem changed
		/// </summary>
		internal void ProcessSelectedItemChanged(object? oldValue, object? newValue)
		{
			// Skipped while the controller itself sets SelectedItem inside a selection change.
			if (!IsInSelection)
			{
				this.ProcessSelectionPropertiesChanged(oldValue, newValue, true);
			}

			if (this.TreeView != null && this.TreeView.SelectedItem != newValue)
			{
				this.TreeView.SelectedItem = newValue;
			}
		}

		/// <summary>
		/// Select all items in SfTreeView
		/// </summary>
		internal void SelectAll(TopLevelNode topLevelNode)
		{
			TreeViewSelectionMode selectionMode = this.TreeView.SelectionMode;
			IsInSelection = true;
			for (int index = 0; index < topLevelNode.Count; index++)
			{
				var treeViewNode = topLevelNode[index];
				object? item = this.TreeView.ItemsSource == null ? treeViewNode : treeViewNode.Content;
				if (this.TreeView.SelectedItems != null)
				{
					this.TreeView.SelectedItems.Add(item);
				}
			}

			// Rows are reset once after all adds rather than one refresh per item.
			this.TreeView?.LayoutManager?.ResetTreeViewItems(TreeViewItemType.Node, false);
			IsInSelection = false;
			this.TreeView?.TreeNodeContainer?.InvalidateForceLayout(false);
		}

		/// <summary>
		/// To manage binding for Selection Properties
		/// </summary>
		internal void UpdateSelectionProperties(bool canFocusTreeView = false, bool resetCurrentItem = false, object? currentitem = null)
		{
			if (this.TreeView.SelectedItems != null)
			{
				if (this.TreeView.SelectedItems.Count > 0)
				{
					var selectedItem1 = this.TreeView.SelectedItems[this.TreeView.SelectedItems.Count - 1];
					this.TreeView.CurrentItem = selectedItem1;
					var selectedItem2 = this.TreeView.SelectedItems[0];
					if (this.TreeView.SelectedItem != selectedItem2)
					{
						this.TreeView.SelectedItem = selectedItem2;
					}
				}
				else
				{
					this.TreeView.CurrentItem = null;
					this.TreeView.SelectedItem = null;
				}
			}
		}

		// Sets the current item without an explicit selection change
		internal bool HandleCurrentItemFocusBorder(object? previousitemdata, object? currentitemdata)
		{
			var addedItemList = new List<object?>();
			var removedItemList = new List<object?>();
			var isSelectionChanging = this.TreeView.RaiseSelectionChangingEvent(addedItemList!, removedItemList!);
			if (!isSelectionChanging)
			{
				return false;
			}

			if (previousitemdata != null)
			{
				TreeViewItemInfoBase? prevItemInfo = this.TreeView.LayoutManager?.GetItemInfo(previousitemdata);
				if (prevItemInfo != null)
				{
					prevItemInfo.IsBorderSelected = false;
				}
			}

			if (currentitemdata != null)
			{
				TreeViewItemInfoBase? itemInfo = this.TreeView.LayoutManager?.GetItemInfo(currentitemdata);
				if (itemInfo != null)
				{
					itemInfo.IsBorderSelected = true;
				}

				this.TreeView.CurrentItem = currentitemdata;
			}

			this.TreeView.RaiseSelectionChangedEvent(addedItemList!, removedItemList!);
			return true;
		}

		/// <summary>
		/// Turns a node or data item into the form stored in SelectedItems; null input gives null,
		/// an empty tree returns the input unchanged, and an item with no node also gives null.
		/// </summary>
		internal object? ResolveTreeNodeContent(object? itemdata)
		{
			if (itemdata == null)
			{
				return null;
			}

			if (this.TreeView.View.RootNode.Count == 0)
			{
				return itemdata;
			}

			TreeViewNode treeViewNode = this.TreeView.View.RootNode.GetNode(itemdata, false);

			// Based on ItemContent. So can't resolved, return null
			if (treeViewNode == null)
			{
				return null;
			}

			if (this.TreeView.ItemsSource != null)
			{
				return treeViewNode.Content;
			}

			return treeViewNode;
		}

		/// <summary>
		/// Process SelectedItems Change
		/// </summary>
		/// <param name="e"></param>
		protected internal virtual void ProcessSelectedItemsCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			_ = this.TreeView.SelectionMode;

			if (!IsInSelection)
			{
				IsInSelection = true;

				UpdateSelectionProperties();
				this.TreeView?.LayoutManager?.ResetTreeViewItems(TreeViewItemType.Node, false);
				this.TreeView?.RefreshTreeNodeContainer();

				IsInSelection = false;
			}
		}

		#endregion

		#region PrivateMethods
		/// <summary>
		/// Collects the selected descendants of a node depth first, so each child's descendants
		/// come before the child; for example, a selected child C with a selected grandchild G
		/// gives [G, C].
		/// </summary>
		private List<object?> RemoveSelectedTreeNodeItems(TreeViewNode treeViewNode)
		{
			List<object?> removedItemList = new List<object?>();
			for (int i = 0; i < treeViewNode.ChildNodes.Count; i++)
			{
				var childNode = treeViewNode.ChildNodes[i];
				if (childNode.HasChildNodes)
				{
					var selectedList = this.RemoveSelectedTreeNodeItems(childNode);
					for (int index = 0; index < selectedList.Count; index++)
					{
						removedItemList.Add(selectedList[index]);
					}

					var selectedItem = ResolveTreeNodeContent(childNode);
					if (this.TreeView.SelectedItems != null && this.TreeView.SelectedItems.Contains(selectedItem))
					{
						removedItemList.Add(selectedItem);
					}
				}
				else
				{
					var selectedItem = ResolveTreeNodeContent(childNode);
					if (this.TreeView.SelectedItems != null && this.TreeView.SelectedItems.Contains(selectedItem))
					{
						removedItemList.Add(selectedItem);
					}
				}
			}

			return removedItemList;
		}

		// This API gets called only from the key interaction
		private int GetCurrentItemIndex(KeyboardKey key, int itemindex)
		{
			// Despite its name this is the number of visible lines minus one, and it serves as the
			// page size below.
			var lastVisibleLineIndex = this.TreeView!.LayoutManager!.GetVisibleLines().Count - 1;
			var firstVisibleLineIndex = this.TreeView!.LayoutManager!.GetVisibleLines()[0].LineIndex;
			var lastVisibleLineIndex1 = this.TreeView!.LayoutManager!.GetVisibleLines()[this.TreeView!.LayoutManager!.GetVisibleLines().Count - 1].LineIndex;
			var position = ScrollToPosition.Start;
			if (key == KeyboardKey.PageDown)
			{
				if (itemindex >= firstVisibleLineIndex && itemindex < lastVisibleLineIndex1)
				{
					// Last visible support
					itemindex = lastVisibleLineIndex1;
				}
				else
				{
					itemindex = lastVisibleLineIndex1 + lastVisibleLineIndex; // lastVisibleLineIndex is equivalent to Scroll offset
				}

				if (itemindex >= this.TreeView?.View?.RootNode?.Count)
				{
					itemindex = this.TreeView.View.RootNode.Count - 1;
				}

				position = ScrollToPosition.End;
			}
			else if (key == KeyboardKey.PageUp)
			{
				if (itemindex > firstVisibleLineIndex && itemindex <= lastVisibleLineIndex1)
				{
					itemindex = firstVisibleLineIndex;
				}
				else
				{
					itemindex = firstVisibleLineIndex - lastVisibleLineIndex;
				}

				if (itemindex < 0)
				{
					itemindex = 0;
				}
			}
			else if (key == KeyboardKey.End)
			{
				itemindex = this.TreeView.View.RootNode.Count - 1;
				position = ScrollToPosition.End;
			}
			else if (key == KeyboardKey.Home)
			{
				itemindex = 0;
			}

			// PageDown and End align the target row to the end of the viewport, while PageUp and
			// Home align it to the start.
			this.TreeView.BringIntoView(itemindex, position);
			return itemindex;
		}

		#endregion
	}
}
