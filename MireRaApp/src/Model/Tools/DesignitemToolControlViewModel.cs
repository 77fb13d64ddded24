/*
 * Drives the image preview window (ZoomOutNew) for images on the current course board and applies
 * what the user does there back to the canvas item. ZoomOut gathers the board's visible image
 * items and opens one shared window, or hands a different item to the window already open. The
 * window calls back to change the image or rotation, to request favourite status and to close. The
 * fields zo, isFirstFavorate and _firstPath hold the open window and the favourite baseline, which
 * SetResourceStatus compares against to choose Upload or Cancel on ResourceUploaderManager.
 * Closing sets zo to null, so the next ZoomOut builds a new window and takes a new baseline.
 */
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.DrawingBoard.BasicElements.FileControls;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Model.FileControls;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Core.PageManager;
using MireRa.RemoteControl;
using MireRa.Services;
using MireRa.View;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MireRa.Model.Tools
{
    /// <summary>
    /// 自定义工具栏上方法的model
    /// </summary>
    public class DesignitemToolControlViewModel: ObservableObject
    {
        /// <summary>
        /// The open preview window, or null when none is open; ShowPreview creates it only while it
        /// is null.
        /// </summary>
        public ZoomOutNew zo;
        /// <summary>
        /// Favourite state and upload path when the preview first showed an image, or after the last save.
        /// SetResourceStatus compares against these to decide between upload and cancel.
        /// </summary>
        private bool isFirstFavorate;
        private string _firstPath;
        /// <summary>
        /// The item passed to the most recent ZoomOut; zo_OnClosePreview clears its preview flag.
        /// </summary>
        DesignerItem CurrentItem;
        /// <summary>
        /// 构造函数
        /// </summary>
        public DesignitemToolControlViewModel()
        {
        }
        /// <summary>
        /// 打开图片预览窗口
        /// </summary>
        public void ZoomOut(DesignerItem item)
        {
            CurrentItem = item;
             // The list is built before ShowPreview so the window receives every visible image on
             // the board, not only the clicked one.
             List<DesignerItem> listItem = GetImagesFromCurrCanvas(item);
            ShowPreview(item, listItem);
            item.IsPreviewForImage = true;
        }

        /// <summary>
        /// 显示预览窗口
        /// </summary>
        /// <param name="item"></param>
        public void ShowPreview(DesignerItem item,List<DesignerItem> listItem)
        {
            try
            {
                if (zo == null)
                {
                    zo = new ZoomOutNew(item, listItem) { Owner = Window.GetWindow(item) };
                    zo.OnClosePreview += zo_OnClosePreview;
                    zo.OnSetImage += zo_OnSetImage;
                    zo.OnGetImageFavStatus += Zo_OnGetImageFavStatus;
                    zo.PreviewMouseLeftButtonDown += zo_PreviewMouseLeftButtonDown;
                    // Baseline favourite snapshot, taken before Show so the first change compares
                    // against the state at open.
                    zo._viewModel.IsFavorate = GetImageStatus(item);
                    isFirstFavorate = zo._viewModel.IsFavorate;
                    _firstPath = item.UpLoadPath;
                    zo.Show();
                }
                else if (zo.currentItem.ID != item.ID)
                {
                    // A window that is already open and showing an item with a different ID is
                    // reused and given the new item; an item with the same ID leaves the window as
                    // it is.
                    zo.ZoomOutByMobile(item);
                }
            }
            catch (OutOfMemoryException)
            {
                // Running out of memory while building or showing the window produces a modal,
                // auto-hiding error message owned by the item's window; other exceptions are
                // logged and not rethrown.
                var win = new MireRa.CommonUtils.PopWindow.MessageWindowAutoHide("电脑内存不够了，请关闭其他应用后再重试。",
                                                                                            CommonUtils.PopWindow.EMessageType.Error) { Owner = Window.GetWindow(item) };
                win.ShowDialog();
            }
            catch (System.Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void zo_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MobilePlatformController.Instance.OnMouseButtonStatusHooked();
        }

        private void Zo_OnGetImageFavStatus(DesignerItem item)
        {
            if (zo != null && zo._viewModel != null)
            {
                // The window calls this when it needs an item's favourite state; besides
                // refreshing the flag, it resets the baseline, so a later SetResourceStatus
                // compares against this item rather than the one first opened.
                zo._viewModel.IsFavorate = GetImageStatus(item);
                isFirstFavorate = zo._viewModel.IsFavorate;
                _firstPath = item.UpLoadPath;
            }
        }

        /// <summary>
        /// 获取当前画布上的图片
        /// </summary>
        /// <returns></returns>
        private List<DesignerItem> GetImagesFromCurrCanvas(DesignerItem Currenitem)
        {
            List<DesignerItem> list = new List<DesignerItem>();
            // Walks the board's children in order and keeps the image items that are hit-test
            // visible.
            foreach (DesignerItem ele in Course.Instance.CurrentBoard.DesingerCanvas.Children.OfType<DesignerItem>())
            {
                if (ele.ChildTypeExtend == DesignerItemType.Image && ele.IsHitTestVisible)
                {
                    list.Add(ele);
                }
            }
            return list;
        }

        private bool GetImageStatus(DesignerItem item)
        {
            // An image counts as favourited whenever its upload path has any uploader state other
            // than None.
            return ResourceUploaderManager.GetResourceState(item.UpLoadPath) != ResourceUploaderManager.ResourceUploaderState.None;
        }
        private void RotateLeft()
        {
            // Acts only when exactly one item is selected. The angle drops by 90 on each call with
            // no wrapping, so 0 becomes -90 and then -180.
            if (Course.Instance.CurrentBoard.DesingerCanvas.SelectionService.CurrentSelection.Count != 1)
            {
                return;
            }
            DesignerItem SelItem = Course.Instance.CurrentBoard.DesingerCanvas.SelectionService.CurrentSelection[0] as DesignerItem;
            SelItem.ItemArrangementModel.RotateAngle -= 90;
            SetItemToCenter(SelItem);
        }

        /// <summary>
        /// 改图片方法
        /// </summary>
        private void zo_OnSetImage(DesignerItem item, string uri, double dAngle)
        {
            // An empty uri keeps the current image, and only the rotation and later steps apply. A
            // non-empty uri updates the item's path together with the displayer's name and the
            // FileModel's name and path.
            if (!string.IsNullOrEmpty(uri))
            {
                item.ImagePath = uri;
                (item.Content as ImageDisplayer).ResourceName = Path.GetFileName(uri);
                ((item.Content as System.Windows.Controls.Control).DataContext as FileModel).SourceName = System.IO.Path.GetFileName(uri);
                ((item.Content as System.Windows.Controls.Control).DataContext as FileModel).SourcePath = uri;
            }
            item.ItemArrangementModel.RotateAngle = dAngle;
            SetItemToCenter(item);
            Course.Instance.CanSave = true;
            if (string.IsNullOrEmpty(item.UpLoadPath))
            {
                // This must happen before SetResourceStatus, which returns early on an empty
                // UpLoadPath. The new path puts the image's file name, such as photo.png, inside a
                // new GUID-named folder under the temp folder.
                item.UpLoadPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + "\\" + Path.GetFileName(item.ImagePath);
            }
            SetResourceStatus(item);
        }
        /// <summary>
        /// 设置收藏和未收藏状态
        /// </summary>
        /// <param name="item"></param>
        private void SetResourceStatus(DesignerItem item)
        {
            // There is nothing to compare when no window is open or the item has no upload path.
            if (zo == null || string.IsNullOrEmpty(item.UpLoadPath))
            {
                return;
            }
            var isFavorate = zo._viewModel.IsFavorate;
            // Switching the favourite on calls Upload and switching it off calls Cancel. If the
            // favourite is unchanged but the upload path has moved while favourited, the new path
            // is uploaded and the old one cancelled. Unchanged and not favourited does nothing.
            // Example: opened unfavourited, then favourited and saved, so Upload runs once for the
            // current path.
            if (isFavorate != isFirstFavorate)
            {
                if (isFavorate)
                    ResourceUploaderManager.Upload(item.UpLoadPath);
                else
                    ResourceUploaderManager.Cancel(item.UpLoadPath);
            }
            else
            {
                if (_firstPath != item.UpLoadPath)
                {
                    if (isFavorate)
                    {
                        ResourceUploaderManager.Upload(item.UpLoadPath);
                        ResourceUploaderManager.Cancel(_firstPath);
                    }
                        
                }
            }
            // Moving the baseline to the current state means saving again without changes triggers
            // no further calls.
            isFirstFavorate = isFavorate;
            _firstPath = item.UpLoadPath;
        }

        private bool IsitemOutofBoard(DesignerItem item)
        {
            // At 0 or 180 degrees of either sign, width and height are used as stored; at other
            // angles they swap. Only the left and top sides are tested: LocationX -500 with width
            // 400 gives -100, so the item counts as off the board.
            if (Math.Abs(item.ItemArrangementModel.RotateAngle % 180) == 0)
            {
                return item.ItemArrangementModel.LocationX + item.ItemArrangementModel.Width < 0 || item.ItemArrangementModel.LocationY + item.ItemArrangementModel.Height < 0;
            }
            return item.ItemArrangementModel.LocationX + item.ItemArrangementModel.Height < 0 || item.ItemArrangementModel.LocationY + item.ItemArrangementModel.Width < 0;
        }

        private void SetItemToCenter(DesignerItem item)
        {
            if (IsitemOutofBoard(item))
            {
                // Centres using the stored, unswapped width and height: a canvas 1000 wide and an
                // item 400 wide put LocationX at 300.
                item.ItemArrangementModel.LocationX = (Course.Instance.CurrentBoard.DesingerCanvas.ActualWidth - item.ItemArrangementModel.Width) / 2;
                item.ItemArrangementModel.LocationY = (Course.Instance.CurrentBoard.DesingerCanvas.ActualHeight - item.ItemArrangementModel.Height) / 2;
            }
        }

        private void zo_OnDeleteClick(DesignerItem item)
        {
            // Removes the item from the current board's canvas.
            Course.Instance.CurrentBoard.DesingerCanvas.Children.Remove(item);
        }

        /// <summary>
        /// 关闭预览时还原选中时工具栏
        /// </summary>
        public void zo_OnClosePreview()
        {
            // Clears the last previewed item's flag, then closes the window and drops it so the
            // next ZoomOut creates a new one.
            if (CurrentItem != null)
            {
                CurrentItem.IsPreviewForImage = false;
            }
            if (zo != null)
            {
                zo.CloseZoomPreview();
                zo = null;
            }
        }
    }
}
