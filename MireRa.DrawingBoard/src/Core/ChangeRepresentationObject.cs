/*
 * Plain data record made only of public fields: an ActionType plus sizes, margin point, angles,
 * old and new content, group items with their parent canvas, and a style name/value pair, so one
 * object can describe several kinds of change.
 */
namespace MireRa.DrawingBoard.Core;

using System.Collections.Generic;
using System.Windows;
using MireRa.DrawingBoard.Core.Model;

public class ChangeRepresentationObject
{
    public ActionType Action;
    public double height;
    public Point Margin;
    public FrameworkElement OldContent;
    public FrameworkElement UiElement;
    public double Width;
    public double OriginAngle;
    public Point OriginPoint;
    public double FinalAngle;
    public FrameworkElement GroupItem;
    public List<FrameworkElement> OldChildItems;
    public List<FrameworkElement> ChildItems;
    public DesignerCanvas GroupItemParent;
    public string StyleName;
    public string StyleValue;
}
