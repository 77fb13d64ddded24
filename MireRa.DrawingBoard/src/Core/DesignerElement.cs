/*
 * Wraps a UIElement set as Child and shows it in the adorner layer above this element, not as an
 * ordinary visual child, while still registering it as a logical child. The Child changed callback
 * rewires at once if the element is loaded. Otherwise it detaches the old child and defers
 * attaching the new one to Loaded, because the adorner layer may not be found before the element
 * is in a tree. A child implementing IRemovable that raises Removed makes this wrapper call Remove
 * on itself.
 */
namespace MireRa.DrawingBoard.Core;

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Markup;
using MireRa.Windows.Controls;
using Windows.Controls.Primitives;

/// <summary>
///     DesignerElement为元素添加了辅助功能装饰器
/// </summary>
[ContentProperty("Child")]
[DefaultProperty("Child")]
public sealed class DesignerElement : FrameworkElement
{
    public static readonly DependencyProperty ChildProperty =
        DependencyProperty.Register("Child"
                                  , typeof(UIElement)
                                  , typeof(DesignerElement)
                                  , new PropertyMetadata(null, OnChildChanged));

    public UIElement Child
    {
        get => (UIElement)GetValue(ChildProperty);
        set => SetValue(ChildProperty, value);
    }

    public DesignerElement()
    {
    }

    public DesignerElement(UIElement child)
    {
        Child = child;
    }

    /// <summary>
    /// Only used once loaded; without an adorner layer it returns without touching either child.
    /// </summary>
    private void OnChildChanged(UIElement oldValue, UIElement newValue)
    {
        var adornerLayer = AdornerLayer.GetAdornerLayer(this);
        if (adornerLayer == null) return;
        if (oldValue != null)
        {
            // Unsubscribing first stops a replaced child from still removing this wrapper later.
            if (oldValue is IRemovable removable) removable.Removed -= Removable_Removed;
            RemoveAdorner(adornerLayer, oldValue);
            RemoveLogicalChild(oldValue);
        }

        if (newValue != null)
        {
            if (newValue is IRemovable removable) removable.Removed += Removable_Removed;
            AddAdorner(adornerLayer, newValue);
            AddLogicalChild(newValue);
        }
    }

    /// <summary>向AdornedLayer添加Adorner。</summary>
    private void AddAdorner(AdornerLayer adornerLayer, UIElement newValue)
    {
        adornerLayer.Add(new DesignerElementAdorner(this, newValue));
    }

    private void RemoveAdorner(AdornerLayer adornerLayer, UIElement oldValue)
    {
        // The child is the visual child of its DesignerElementAdorner, so walking up from the
        // child finds the adorner to take off the layer.
        var adorner = oldValue.FindParent<DesignerElementAdorner>();
        if (adorner != null) adornerLayer.Remove(adorner);
    }

    private void Removable_Removed(object? sender, EventArgs e)
    {
        this.Remove();
    }

    private static void AdornedControl_Loaded(object sender, RoutedEventArgs e)
    {
        if (sender is not DesignerElement adornedControl) return;
        var child = adornedControl.Child;
        // A child with no visual parent is not yet hosted by an adorner, so it is attached now;
        // passing null as the old value skips the detach branch. A child that already has a parent
        // is left alone, so a repeated Loaded does not add a second adorner.
        if (child != null && VisualTreeHelper.GetParent(child) == null) adornedControl.OnChildChanged(null, child);
    }

    /// <summary>
    ///     当Child属性发生变更后，处理相应逻辑
    /// </summary>
    private static void OnChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var self = (DesignerElement)d;
        if (self.IsLoaded)
            ((DesignerElement)d).OnChildChanged((UIElement)e.OldValue, (UIElement)e.NewValue);
        else
        {
            if (e.OldValue is UIElement oldChild)
            {
                if (oldChild is IRemovable removable) removable.Removed -= self.Removable_Removed;
                var adorner = oldChild.FindParent<DesignerElementAdorner>();
                // The layer is taken from the adorner's own visual parent, because looking it up
                // from this unloaded element may return null.
                if (adorner != null && VisualTreeHelper.GetParent(adorner) is AdornerLayer layer) layer.Remove(adorner);
                self.RemoveLogicalChild(oldChild);
            }

            // Removing before adding keeps a single Loaded handler even if Child changes several
            // times before loading.
            self.Loaded -= AdornedControl_Loaded;
            self.Loaded += AdornedControl_Loaded;
        }
    }
}

/// <summary>
/// Adds no members; it is an AdornerDecorator that also implements IInkCanvasAdornerDecorator.
/// </summary>
public sealed class DesignerElementAdornerDecorator : AdornerDecorator, IInkCanvasAdornerDecorator
{
}
