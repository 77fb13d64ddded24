/*
 * Places shape and line items on a DesignerCanvas and builds the function menu that each item
 * shows. CreateShape either wraps given path data or drops a named shape at a point in one call.
 * The press-drag-release path goes through shared fields: CreateShapeByMouseMove stores the canvas
 * and shape name and installs GetPosition as the canvas's GetDrawPosition callback. GetPosition
 * creates the item and installs DrawLine or DrawShape plus DrawComplete. Those callbacks resize
 * the item from MouseDownPosition, and DrawComplete falls back to a default size if the pointer
 * barely moved, then clears every callback and field. Each creation path raises "AddShape", and
 * AddFuncModel fills the menu.
 */
using MireRa.CommonUtils;
using AppContext = MireRa.Framework.AppContext;
using PageManager = MireRa.DrawingBoard.Core.PageManager;
using MireRa.DrawingBoard.BasicElements.Menu;
using MireRa.DrawingBoard.BasicElements.Menu.SubMenu;
using MireRa.DrawingBoard.BasicElements.Shapes.View;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.Model;
using MireRa.Framework;
using MireRa.Framework.Events;
using MireRa.Globalization;
using MireRa.Interface;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MireRa.DrawingBoard.BasicElements.Shapes.ViewModel
{
    /// <summary>
    /// 形状的管理器类
    /// </summary>
    public class ShapeManager
    {
        /// <summary>
        /// Canvas of the drag currently in progress; it is null outside a drag, which makes
        /// GetPosition a no-op.
        /// </summary>
        private DesignerCanvas ShapeCanvas;
        /// <summary>
        /// Line being dragged; it is set only when GetPosition creates a line, and DrawLine needs
        /// it.
        /// </summary>
        TwoNodeLine Line;
        string ShapeName;
        /// <summary>
        /// Item most recently created by any creation path; the drag callbacks resize and move it.
        /// </summary>
        DesignerItem Item;
        /// <summary>
        /// Canvas point where the current drag started; DrawLine, DrawShape and the threshold test
        /// all measure from it.
        /// </summary>
        Point MouseDownPosition;

        public delegate void ShapeItem(DesignerItem item);
        /// <summary>
        /// Raised in AddFuncModel after the bring-to-front entry, so subscribers can append their
        /// own menu entries to the item.
        /// </summary>
        public event Action<DesignerItem> OnAddMoreMenuEvent;
        /// <summary>
        /// Optional callback run with each item that CreateShape(name) or GetPosition creates,
        /// before "AddShape" is raised.
        /// </summary>
        public ShapeManager.ShapeItem PostShapeItem;

        /// <summary>
        /// Stays true from GetPosition until the pointer moves more than the threshold;
        /// DrawComplete then applies the default size instead of the dragged one.
        /// </summary>
        private bool IsCreatDefaultShape = true;

        /// <summary>
        /// 为权重按钮绑定删除事件
        /// </summary>
        /// <param name="item"></param>
        /// <param name="model"></param>
        public void AddFuncDelCommand(DesignerItem item, FuncModel model)
        {
            // The item is removed through the current board's canvas delete handler if a board
            // exists, then "DeleteShape" is raised with the item in either case.
            model.FuncCommand = new DelegateCommand(() =>
            {
                if (PageManager.Course.Instance.CurrentBoard != null && PageManager.Course.Instance.CurrentBoard.DesingerCanvas != null)
                {
                    PageManager.Course.Instance.CurrentBoard.DesingerCanvas.Delete_Executed(null, null);
                }
                AppContext.EventFacade.Action("DeleteShape", item);
            });
        }

        /// <summary>
        /// 添加功能菜单
        /// </summary>
        /// <param name="item"></param>
        /// <param name="ob"></param>
        public void AddFunc(DesignerItem item, object ob)
        {
            // A menu that is already populated is left as is, so repeated calls do not add
            // duplicate entries.
            if (item.ItemFuncModel.Count > 0)
                return;
            AddFuncModel(item);
        }

        /// <summary>
        /// 添加功能菜单模型
        /// </summary>
        /// <param name="item"></param>
        public void AddFuncModel(DesignerItem item)
        {
            if (item == null)
                return;
            // The delete entry is always added first, whatever the item type.
            FuncModel funcModel = new FuncModel();
            funcModel.Flag = 1;
            funcModel.Title = R.Get("Board_Button_Content1");
            funcModel.ImagePath = "/MireRa.DrawingBoard;component/BasicElements/Images/FuncMenu/删除.tiff";
            AddFuncDelCommand(item, funcModel);
            item.ItemFuncModel.Add(funcModel);

            // Shapes get copy, rotate, stroke and fill entries; lines get only copy and stroke;
            // other types skip straight to the shared entries.
            if (item.ChildTypeExtend == DesignerItemType.Shape)
            {
                FuncModel model = new FuncModel();
                model.Title = R.Get("Board_Button_Content5");
                model.Kind = 1;
                model.ImagePath = "/MireRa.DrawingBoard;component/BasicElements/Images/FuncMenu/复制.tiff";
                // Each press toggles CanCopy and subscribes or unsubscribes AddFunc on the item;
                // removing with a new delegate instance works because delegates compare equal on
                // target and method.
                model.FuncCommand = new DelegateCommand(() =>
                {
                    if (!item.CanCopy)
                    {
                        item.CanCopy = true;
                        item.AddFunc += new Action<DesignerItem, object>(AddFunc);
                    }
                    else
                    {
                        item.CanCopy = false;
                        item.AddFunc -= new Action<DesignerItem, object>(AddFunc);
                    }
                });
                item.ItemFuncModel.Add(model);

                //添加旋转权重按钮
                FuncModel rotateFuncModel = new FuncModel();
                rotateFuncModel.Title = R.Get("Board_Button_Content6");
                rotateFuncModel.ImagePath = "/MireRa.DrawingBoard;component/BasicElements/Images/FuncMenu/旋转.tiff";
                rotateFuncModel.FuncCommand = new DelegateCommand(() =>
                {
                    // The angle snaps down to a multiple of 90 and then advances one step, e.g. 45
                    // becomes 90, 90 becomes 180 and 270 becomes 360; it is not wrapped back to 0.
                    item.ItemArrangementModel.RotateAngle = ((int)item.ItemArrangementModel.RotateAngle / 90 + 1) * 90;
                });
                item.ItemFuncModel.Add(rotateFuncModel);

                //添加边框按钮，添加子菜单
                FuncModel boundryModel = new FuncModel();
                boundryModel.Title = "边框";
                boundryModel.Kind = 2;
                boundryModel.ImagePath = "/MireRa.DrawingBoard;component/BasicElements/Images/FuncMenu/边框.tiff";
                // Kind 2 with SubContent opens a submenu instead of running a command; a fresh
                // StrokeSubMenu is created per item.
                boundryModel.SubContent = new StrokeSubMenu();
                item.ItemFuncModel.Add(boundryModel);

                //添加填充按钮，添加子菜单
                FuncModel lockModel = new FuncModel();
                lockModel.Title = "填充";
                lockModel.Kind = 2;
                lockModel.ImagePath = "/MireRa.DrawingBoard;component/BasicElements/Images/FuncMenu/填充.tiff";
                lockModel.SubContent = new FillSubMenu();
                item.ItemFuncModel.Add(lockModel);

            }
            else if (item.ChildTypeExtend == DesignerItemType.Line)
            {
                FuncModel model = new FuncModel();
                model.Title = R.Get("Board_Button_Content5");
                model.Kind = 1;
                model.ImagePath = "/MireRa.DrawingBoard;component/BasicElements/Images/FuncMenu/复制.tiff";
                model.FuncCommand = new DelegateCommand(() =>
                {
                    if (!item.CanCopy)
                    {
                        item.CanCopy = true;
                        item.AddFunc += new Action<DesignerItem, object>(AddFunc);
                    }
                    else
                    {
                        item.CanCopy = false;
                        item.AddFunc -= new Action<DesignerItem, object>(AddFunc);
                    }
                });
                item.ItemFuncModel.Add(model);

                //添加边框按钮，添加子菜单
                FuncModel boundryModel = new FuncModel();
                boundryModel.Title = "边框";
                boundryModel.Kind = 2;
                boundryModel.ImagePath = "/MireRa.DrawingBoard;component/BasicElements/Images/FuncMenu/边框.tiff";
                boundryModel.SubContent = new StrokeSubMenu();
                item.ItemFuncModel.Add(boundryModel);
            }

            // Bring-to-front is added for every type and runs the canvas's static BringToFront
            // command.
            FuncModel bringToFrontModel = new FuncModel();
            bringToFrontModel.Flag = 0;
            bringToFrontModel.Title = R.Get("Board_Button_Content15");
            bringToFrontModel.ImagePath = "/MireRa.DrawingBoard;component/BasicElements/Images/FuncMenu/置顶.tiff";
            bringToFrontModel.FuncCommand = new DelegateCommand(() =>
            {
                DesignerCanvas.BringToFront.Execute(null, null);
            });
            item.ItemFuncModel.Add(bringToFrontModel);

            if (OnAddMoreMenuEvent != null)
            {
                OnAddMoreMenuEvent(item);
            }

            // The unlock entry goes to the separate ItemFuncModel2 list; its command clears IsLock
            // and drops the item from the current board's selection.
            FuncModel unlockModel = new FuncModel();
            unlockModel.Title = R.Get("");
            unlockModel.ImagePath = "/MireRa.DrawingBoard;component/BasicElements/Images/FuncMenu/解锁.tiff";
            unlockModel.FuncCommand = new DelegateCommand(() =>
                {
                    item.IsLock = false;
                    //清除选择的item
                    PageManager.Course.Instance.CurrentBoard.DesingerCanvas.SelectionService.RemoveFromSelection(item);            
                }
            );
            item.ItemFuncModel2.Add(unlockModel);
        }

        /// <summary>
        /// 创建形状
        /// </summary>
        /// <param name="pathName">曲线路径</param>
        /// <param name="hotPoints">热点</param>
        /// <param name="center">中心点</param>
        public bool CreateShape(string pathName, PointCollection hotPoints, Point center, Color color, double thickness)
        {
            // Builds a shape from path data and returns false without creating an item when no
            // geometry results.
            bool isSuccess = false;
            var cShape = new CommonShape();

            CommonShapeViewModel cViewModel = cShape.DataContext as CommonShapeViewModel;

            cViewModel.CreateNormalPath(pathName, hotPoints, center, color, thickness);

            if (cViewModel.ShapeModel.ShapeGraph != null)
            {
                // The canvas item type is set before the item is created, as in the other creation
                // paths.
                PageManager.Course.Instance.CurrentBoard.DesingerCanvas.designerItemType = DesignerItemType.Shape;
                // Created without selecting it, then sized and placed from the geometry's Bounds
                // so the item covers exactly the drawn path.
                Item = PageManager.Course.Instance.CurrentBoard.DesingerCanvas.CreateDesignerItemNoSelected(cShape);
                AddFuncModel(Item);
                cViewModel.Item = Item;

                Item.Width = cViewModel.ShapeModel.ShapeGraph.Bounds.Width;
                Item.Height = cViewModel.ShapeModel.ShapeGraph.Bounds.Height;
                Canvas.SetLeft(Item, cViewModel.ShapeModel.ShapeGraph.Bounds.X);
                Canvas.SetTop(Item, cViewModel.ShapeModel.ShapeGraph.Bounds.Y);
                isSuccess = true;
                AppContext.EventFacade.Action("AddShape", Item);
            }
            return isSuccess;
        }

        /// <summary>
        /// Single-call placement: creates the named line or shape with its top-left at position and
        /// a default size.
        /// </summary>
        public void CreateShape(string shapeName, Point position, DesignerCanvas canvas)
        {
            // An empty name or a missing canvas creates nothing and raises no event.
            if (string.Empty == shapeName || null == canvas)
                return;

            // This line list matches the lists in GetPosition and DrawComplete.
            if (shapeName == "直线" || shapeName == "虚线" || shapeName == "单箭头" || shapeName == "双箭头" || shapeName == "贝塞尔单箭头" || shapeName == "贝塞尔双箭头" || shapeName == "弧线")
            {
                // Line names produce a TwoNodeLine; its view model gets the item before
                // DrawLineType so the drawing can refer to it.
                var twoNodeLine = new TwoNodeLine(canvas, shapeName);
                canvas.designerItemType = DesignerItemType.Line;
                Item = canvas.CreateDesignerItem(twoNodeLine);

                (twoNodeLine.DataContext as NodeLineViewModel).Item = Item;
                (twoNodeLine.DataContext as NodeLineViewModel).DrawLineType();
                twoNodeLine.SetShapeSize();

                Canvas.SetLeft(Item, position.X);
                Canvas.SetTop(Item, position.Y);

                // Lines never show the resize or drag decorators, so these three flags are turned
                // off together.
                Item.ShowDecorator = false;
                Item.HideDecoratorAlways = true;
                Item.ShowDragDecorator = false;

                AddFuncModel(Item);
            }
            else
            {
                // Any name not in the line list becomes a CommonShape, which starts at 100 by 100.
                var commonShape = new CommonShape();
                canvas.designerItemType = DesignerItemType.Shape;
                Item = canvas.CreateDesignerItem(commonShape);
                (commonShape.DataContext as CommonShapeViewModel).Item = Item;
                (commonShape.DataContext as CommonShapeViewModel).CreateNormalPath(shapeName);
                Item.Height = 100;
                Item.Width = 100;

                Canvas.SetLeft(Item, position.X);
                Canvas.SetTop(Item, position.Y);

                AddFuncModel(Item);
                //对形状进行适当的调整
                if (shapeName == "正方形" || shapeName == "圆形" || shapeName == "等腰直角三角形" || shapeName == "正三角形" || shapeName == "正五边形" || shapeName == "正六边形" || shapeName == "五角星形")
                {
                    // Fixed-ratio shapes keep their proportions; 86.6 is 100 times the 0.866…
                    // ratio DrawShape uses, and 95 corresponds to 0.951…, so width 100 gives the
                    // same shape as a drag would.
                    Item.IsFixScale = true;
                    if (shapeName == "正三角形" || shapeName == "正六边形")
                        Item.Height = 86.6;
                    else if (shapeName == "正五边形" || shapeName == "五角星形")
                        Item.Height = 95;
                }
                else if (shapeName == "矩形" || shapeName == "圆角矩形" || shapeName == "椭圆" || shapeName == "直角三角形")
                {
                    // These shapes start at 100 by 60; any other name keeps 100 by 100.
                    Item.Height = 60;
                }
            }
            if (PostShapeItem != null)
            {
                PostShapeItem(Item);
            }

            AppContext.EventFacade.Action("AddShape", Item);
        }

        /// <summary>
        /// 通过鼠标按下和移动创建自定义矩形
        /// </summary>
        /// <param name="shapeName"></param>
        /// <param name="canvas"></param>
        public void CreateShapeByMouseMove(string shapeName, DesignerCanvas canvas)
        {
            // Nothing is created yet: focus, the canvas and the name are stored, and GetPosition
            // waits as the canvas callback until the first point arrives.
            canvas.Focus();
            ShapeCanvas = canvas;
            ShapeName = shapeName;
            canvas.GetDrawPosition = GetPosition;
            canvas.SetCursorStyle();
        }

        /// <summary>
        /// 线画图到鼠标现在的位置
        /// </summary>
        /// <param name="position"></param>
        public void DrawLine(Point position)
        {
            // Does nothing until GetPosition has created a line.
            if (null == Line || null == Item)
                return;

            // Squared distance against 5, i.e. about 2.24 px: an offset of (2,1) gives 5 and keeps
            // the default, (2,2) gives 8 and marks a real drag. Once false it stays false until
            // the next GetPosition.
            if ((position.X - MouseDownPosition.X) * (position.X - MouseDownPosition.X) + (position.Y - MouseDownPosition.Y) * (position.Y - MouseDownPosition.Y) > 5)
            {
                IsCreatDefaultShape = false;
            }

            // Endpoints are first set in canvas coordinates, then Left/Top become the bounding-box
            // corner and the points are shifted into item-local space; e.g. a press at (50,80)
            // with the pointer at (20,100) gives Left 20, Top 80, size 30×20, Point1 (30,0),
            // Point2 (0,20).
            Line.IsDraging = true;
            Line.Point1_X = this.MouseDownPosition.X;
            Line.Point1_Y = this.MouseDownPosition.Y;
            Line.Point2_X = position.X;
            Line.Point2_Y = position.Y;
            double width = Math.Abs(position.X - MouseDownPosition.X);
            double height = Math.Abs(position.Y - MouseDownPosition.Y);
            Line.Left = Math.Min(Line.Point1_X, Line.Point2_X);
            Line.Top = Math.Min(Line.Point1_Y, Line.Point2_Y);
            Line.SetShapeSize(width, height);
            Line.Point1_X -= Line.Left;
            Line.Point2_X -= Line.Left;
            Line.Point1_Y -= Line.Top;
            Line.Point2_Y -= Line.Top;
            Line.SetPointInfo();
            // The item follows the line's bounding box so the local points land on the canvas
            // where the pointer is.
            Canvas.SetLeft(Item, Line.Left);
            Canvas.SetTop(Item, Line.Top);
            (Line.DataContext as NodeLineViewModel).DrawLineType();
        }

        /// <summary>
        /// 获取鼠标按下的位置
        /// </summary>
        /// <param name="position"></param>
        public void GetPosition(Point position)
        {
            // ShapeCanvas is null outside a drag, which DrawComplete restores, so a stray call
            // creates nothing.
            if (null == ShapeCanvas)
                return;
            MouseDownPosition = position;
            // Each new press starts out assuming a click until DrawLine or DrawShape sees
            // movement.
            IsCreatDefaultShape = true;
            if (ShapeName == "直线" || ShapeName == "虚线" || ShapeName == "单箭头" || ShapeName == "双箭头" || ShapeName == "贝塞尔单箭头" || ShapeName == "贝塞尔双箭头" || ShapeName == "弧线")
            {
                // Lines are resized by DrawLine; Line is kept so DrawLine and DrawComplete can
                // edit its points.
                ShapeCanvas.DrawLineMethod = DrawLine;
                var twoNodeLine = new TwoNodeLine(ShapeCanvas, ShapeName);
                ShapeCanvas.designerItemType = DesignerItemType.Line;
                Item = ShapeCanvas.CreateDesignerItem(twoNodeLine);

                (twoNodeLine.DataContext as NodeLineViewModel).Item = Item;
                (twoNodeLine.DataContext as NodeLineViewModel).DrawLineType();

                Canvas.SetLeft(Item, position.X);
                Canvas.SetTop(Item, position.Y);
                Line = twoNodeLine;

                Item.ShowDecorator = false;
                Item.HideDecoratorAlways = true;
                Item.ShowDragDecorator = false;

                AddFuncModel(Item);
            }
            else
            {
                // Shapes are resized by DrawShape and start at zero size at the press point.
                ShapeCanvas.DrawLineMethod = DrawShape;
                var commonShape = new CommonShape();
                ShapeCanvas.designerItemType = DesignerItemType.Shape;
                Item = ShapeCanvas.CreateDesignerItem(commonShape);
                (commonShape.DataContext as CommonShapeViewModel).Item = Item;
                (commonShape.DataContext as CommonShapeViewModel).CreateNormalPath(ShapeName);

                Canvas.SetLeft(Item, position.X);
                Canvas.SetTop(Item, position.Y);
                Item.Width = 0;
                Item.Height = 0;

                AddFuncModel(Item);
            }
            // DrawComplete is installed for both kinds so every drag ends with the same reset.
            ShapeCanvas.DrawCompleteLineMethod = DrawComplete;
            if (PostShapeItem != null)
            {
                PostShapeItem(Item);
            }

            // "AddShape" is raised at press time, before the final size is known.
            AppContext.EventFacade.Action("AddShape", Item);

        }

        /// <summary>
        /// 画出矩形
        /// </summary>
        /// <param name="position"></param>
        public void DrawShape(Point position)
        {
            if (null == Item)
                return;

            if ((position.X - MouseDownPosition.X) * (position.X - MouseDownPosition.X) + (position.Y - MouseDownPosition.Y) * (position.Y - MouseDownPosition.Y) > 5)
            {
                IsCreatDefaultShape = false;
            }
            // The drag rectangle's top-left corner, whichever direction the pointer moves.
            Double xx = Math.Min(position.X, MouseDownPosition.X);
            Double yy = Math.Min(position.Y, MouseDownPosition.Y);
            Item.Width = Math.Abs(position.X - MouseDownPosition.X);
            Item.Height = Math.Abs(position.Y - MouseDownPosition.Y);
            // For fixed-ratio shapes only the drag height counts and the width is derived from it;
            // a triangle of height 86.6 gets width 100 and a square gets width equal to height.
            if (ShapeName == "正方形" || ShapeName == "圆形" || ShapeName == "等腰直角三角形" || ShapeName == "正三角形" || ShapeName == "正五边形" || ShapeName == "正六边形" || ShapeName == "五角星形")
            {
                Double initWidth = Item.Width;
                Item.IsFixScale = true;
                if (ShapeName == "正三角形" || ShapeName == "正六边形")
                    Item.Width = Item.Height / 0.8660254038;
                else if (ShapeName == "正五边形" || ShapeName == "五角星形")
                    Item.Width = Item.Height / 0.9510565163;
                else
                    Item.Width = Item.Height;
                // When dragging left, the right edge is kept at the press point; e.g. a press at x
                // 200 with the pointer at x 150 and triangle height 86.6 gives initWidth 50, Width
                // 100 and left edge 150+50−100 = 100, so the right edge stays at 200.
                if (MouseDownPosition.X > position.X)
                    xx = xx + initWidth - Item.Width;
            }
            Canvas.SetLeft(Item, xx);
            Canvas.SetTop(Item, yy);
        }

        /// <summary>
        /// 画图完成
        /// </summary>
        /// <param name="canvas"></param>
        public void DrawComplete(DesignerCanvas canvas)
        {
            // A click without a real drag gets the same default sizes as CreateShape(name): lines
            // end at local point (100,100) and shapes get 100 by 100, 86.6, 95 or 60.
            if (IsCreatDefaultShape)
            {
                if (ShapeName == "直线" || ShapeName == "虚线" || ShapeName == "单箭头" || ShapeName == "双箭头" || ShapeName == "贝塞尔单箭头" || ShapeName == "贝塞尔双箭头" || ShapeName == "弧线")
                {
                    Line.Data.LineModel.Point2_X = 100;
                    Line.Data.LineModel.Point2_Y = 100;
                    Line.Data.DrawLineType();
                    Line.SetShapeSize();
                }
                else
                {
                    Item.Height = 100;
                    Item.Width = 100;
                    //对形状进行适当的调整
                    if (ShapeName == "正方形" || ShapeName == "圆形" || ShapeName == "等腰直角三角形" || ShapeName == "正三角形" || ShapeName == "正五边形" || ShapeName == "正六边形" || ShapeName == "五角星形")
                    {
                        Item.IsFixScale = true;
                        if (ShapeName == "正三角形" || ShapeName == "正六边形")
                            Item.Height = 86.6;
                        else if (ShapeName == "正五边形" || ShapeName == "五角星形")
                            Item.Height = 95;
                    }
                    else if (ShapeName == "矩形" || ShapeName == "圆角矩形" || ShapeName == "椭圆" || ShapeName == "直角三角形")
                    {
                        Item.Height = 60;
                    }
                }

            }

            // Ends the line's dragging state set in DrawLine.
            if (null != Line)
            {
                Line.IsDraging = false;
            }
            //恢复画笔的鼠标样式
            canvas.GetDrawPosition = null;
            // All drag callbacks and shared fields are cleared so later pointer input no longer
            // affects this item; a new drag needs CreateShapeByMouseMove again.
            canvas.DrawLineMethod = null;
            canvas.DrawShapeMethod = null;
            canvas.DrawCompleteLineMethod = null;
            ShapeCanvas = null;
            ShapeName = string.Empty;
            Item = null;
            Line = null;
            canvas.SetDefaultCursorStyle();
            // Records one use of the shape drawing module for statistics.
            AppContext.EventFacade.GetEvent<ModuleStatisticsEvent>().Behavior(ICModuleEnum.DrawShapeModule);
        }
    }
}
