/*
 * Builds the WPF DataObject for a drag operation by filling a caller-supplied DraggedData with the
 * selection of the control the drag started on and storing it under CurrentFormat. GetDataObject
 * picks a branch by the element's runtime type: a whole ListBox or TreeView, or an item inside a
 * ListView, ListBox or TreeView, whose parent control is found by walking up the tree. For
 * ListView items it also derives one MediaType from the selected items' MediaElementType values.
 * CurrentFormat should be set before the call, since it is the key the payload is stored under.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Documents;
using UI;
using UI.ViewUtil;
using System.Windows.Media.Media3D;

namespace UI.Controls
{
    public class DragSourceAdvisor
    {
        private String currentFormat;

        public System.Windows.UIElement SourceUI { get; set; }

        public String CurrentFormat
        {
            get { return currentFormat; }
            set { currentFormat = value; }
        }

        public System.Windows.DataTemplate NotDropAdorner { get; set; }

        public bool IsMoveTopWindow { get; set; }

        public String MediaType { get; set; }

        /// <summary>
        /// Returns a new DataObject on every call; when the element matches no branch, draggedData
        /// is stored exactly as passed in.
        /// </summary>
        public DataObject GetDataObject(UIElement uiElement, DraggedData draggedData)
        {

            ArrayList selectedData = new ArrayList();
            #region Files Component Drog
            if (uiElement is ListBox)
            {
                // AddRange copies the selected references into a new ArrayList, so the payload
                // does not follow later changes to the live SelectedItems collection.
                selectedData.AddRange(((ListBox)uiElement).SelectedItems);
                draggedData.Data = selectedData;
                draggedData.DataCount = ((ListBox)uiElement).SelectedItems.Count;
            }
            else if (uiElement is TreeView)
            {
                // A TreeView has one selected item, so the count is fixed at 1 and the item
                // itself, not a list, is the payload.
                draggedData.Data = ((TreeView)uiElement).SelectedItem;
                draggedData.DataCount = 1;
            }
            #endregion
            #region Dragged From The List
            else if (uiElement is ListViewItem)
            {
                // ListViewItem derives from ListBoxItem, so this branch must come before the
                // ListBoxItem one or list view items would skip the media-type pass.
                ListView parentListView = (ListView)UI.ViewUtil.Helper.FindByParentType(uiElement, typeof(ListView));

                selectedData.AddRange(parentListView.SelectedItems);
                draggedData.Data = selectedData;
                draggedData.DataCount = parentListView.SelectedItems.Count;

                String checkType = "";

                // The first MediaElementType seen becomes the reference: Video, Video gives
                // "Video"; Video then Music gives "Complex" and stops the loop; a single "UNKNOWN"
                // also gives "Complex".
                if (parentListView.SelectedItems.Count > 0)
                {
                    foreach(Object dragData in parentListView.SelectedItems)
                    {
                        if (ReflectionHelper.GetPropertyValue(dragData, "MediaElementType") != null)
                        {
                            String currentType = "";
                            currentType = ReflectionHelper.GetPropertyValue(dragData, "MediaElementType").ToString();
                            if (checkType == "") 
                            { 
                                checkType = currentType; 
                            }
                            if (checkType != currentType)
                            {
                                draggedData.MediaType = "Complex";
                                break;
                            }
                            else
                            {
                                if (checkType == "UNKNOWN") { draggedData.MediaType = "Complex"; }
                                else { draggedData.MediaType = checkType; }
                            }
                        }
                        else
                        {
                            // An item with no MediaElementType value sets the media type to
                            // Complex.
                            draggedData.MediaType = "Complex";
                        }
                    }
                }
                else { draggedData = null; }
               
            }
            else if (uiElement is ListBoxItem)
            {
                ListBox parentListBox = (ListBox)UI.ViewUtil.Helper.FindByParentType(uiElement, typeof(ListBox));

                // With no parent ListBox found, draggedData is left unchanged and still stored
                // below.
                if (parentListBox != null)
                {
                    selectedData.AddRange(parentListBox.SelectedItems);
                    draggedData.Data = selectedData;
                    draggedData.DataCount = parentListBox.SelectedItems.Count;
                }
                
            }
            else if (uiElement is TreeViewItem)
            {
                // The TreeViewItem container itself is the payload here, unlike the TreeView
                // branch, which passes the selected item.
                draggedData.Data = uiElement;
                draggedData.DataCount = 1;
            }
            #endregion
            #region Final Process
            DataObject dataObject = new DataObject();
            // A ListView drag with nothing selected has set draggedData to null, so the returned
            // DataObject carries no data.
            if (draggedData != null)
            {
                dataObject.SetData(CurrentFormat, draggedData);
            }
            return dataObject;
            #endregion
        }
    }
}
