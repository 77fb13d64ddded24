/*
 * Three DataTemplateSelectors pick menu item templates by looking up named resources from the
 * item's container, keyed by numeric fields of the bound model. FuncMenuTemplateSelector uses
 * FuncModel.Kind and Flag, FuncHtmlMenuTemplateSelector uses FuncModel.Tag, and
 * SubMenuTemplateSelector uses SubModel.SubFlag. Each selector returns null when the container is
 * not a FrameworkElement or the item is null or of another type. It also returns null when a
 * number matches no case, or when the resource is missing or is not a DataTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Model;

namespace MireRa.DrawingBoard.Core
{
    public class FuncMenuTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Kind picks a family of resource keys: 0 the Normal keys, 1 CopyTemplate alone, and 2 the
        /// Interactive keys; Flag then picks within the family.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var control = container as FrameworkElement;
            if (null != control && null != item)
            {
                if (item is FuncModel)
                {
                    var model = item as FuncModel;
                    if (model.Kind == 0)
                    {
                        object returnTemplate = null;
                        // Flags 0 to 3 map to NormalTemplate, NormalFirstTemplate,
                        // NormalLastTemplate and NormalOneTemplate; for example, Kind 0 with Flag
                        // 2 yields the resource keyed NormalLastTemplate.
                        if (model.Flag == 0)
                        {
                            // TryFindResource searches from the container upward through its
                            // resources and then the application's, returning null instead of
                            // throwing when the key is absent.
                            returnTemplate = control.TryFindResource("NormalTemplate");
                        }
                        else if (model.Flag == 1)
                        {
                            returnTemplate = control.TryFindResource("NormalFirstTemplate");
                        }
                        else if (model.Flag == 2)
                        {
                            returnTemplate = control.TryFindResource("NormalLastTemplate");
                        }
                        else if (model.Flag == 3)
                        {
                            returnTemplate = control.TryFindResource("NormalOneTemplate");
                        }
                        // A resource found under the key that is not a DataTemplate becomes null
                        // through the as cast.
                        return returnTemplate as DataTemplate;
                    }
                    else if (model.Kind == 1)
                    {
                        // Flag is ignored for Kind 1, and a missing resource falls through to the
                        // final null.
                        object returnTemplate = control.TryFindResource("CopyTemplate");
                        if (null != returnTemplate)
                        {
                            return returnTemplate as DataTemplate;
                        }
                    }
                    else if (model.Kind == 2)
                    {
                        object returnTemplate = null;
                        // Only Flags 0 to 2 have keys here, so Kind 2 with Flag 3 yields null.
                        if (model.Flag == 0)
                        {
                            returnTemplate = control.TryFindResource("InteractiveTemplate");
                        }
                        else if (model.Flag == 1)
                        {
                            returnTemplate = control.TryFindResource("InteractiveFirstTemplate");
                        }
                        else if (model.Flag == 2)
                        {
                            returnTemplate = control.TryFindResource("InteractiveLastTemplate");
                        }
                        return returnTemplate as DataTemplate;
                    }
                }
            }
            return null;
        }
    }

    public class FuncHtmlMenuTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var control = container as FrameworkElement;
            if (null != control && null != item)
            {
                if (item is FuncModel)
                {
                    var model = item as FuncModel;
                    // Tags 1 to 3 each map to one key, and any other Tag, including 0, yields
                    // null.
                    if (model.Tag == 1)
                    {
                        // Uses TryFindResource, the same lookup as the other selectors, so a
                        // missing key ends in null rather than an exception.
                        object returnTemplate = control.TryFindResource("OnlyOneTemplate");
                        if (null != returnTemplate)
                        {
                            return returnTemplate as DataTemplate;
                        }
                    }
                    else if (model.Tag == 2)
                    {
                        object returnTemplate = control.TryFindResource("TwoTopTemplate");
                        if (null != returnTemplate)
                        {
                            return returnTemplate as DataTemplate;
                        }
                    }
                    else if (model.Tag == 3)
                    {
                        object returnTemplate = control.TryFindResource("TwoBottomTemplate");
                        if (null != returnTemplate)
                        {
                            return returnTemplate as DataTemplate;
                        }
                    }
                }
            }
            return null;
        }
    }

    public class SubMenuTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var control = container as FrameworkElement;
            if (null != control && null != item)
            {
                // An item that is not a SubModel, such as a FuncModel, gets no template from this
                // selector.
                if (item is SubModel)
                {
                    var model = item as SubModel;
                    object returnTemplate = null;
                    // Follows the same four-way scheme as the Kind 0 function menu. NormalTemplate
                    // is the very key FuncMenuTemplateSelector uses for Kind 0 with Flag 0, so
                    // both resolve to the same resource when looked up from the same scope.
                    if (model.SubFlag == 0)
                    {
                        returnTemplate = control.TryFindResource("NormalTemplate");
                    }
                    else if (model.SubFlag == 1)
                    {
                        // SubFlags 1 to 3 map to FirstTemplate, LastTemplate and OneTemplate; for
                        // example, SubFlag 3 yields the resource keyed OneTemplate.
                        returnTemplate = control.TryFindResource("FirstTemplate");
                    }
                    else if (model.SubFlag == 2)
                    {
                        returnTemplate = control.TryFindResource("LastTemplate");
                    }
                    else if (model.SubFlag == 3)
                    {
                        returnTemplate = control.TryFindResource("OneTemplate");
                    }
                    // Any SubFlag outside 0 to 3 leaves returnTemplate null, so null is returned.
                    return returnTemplate as DataTemplate;
                }
            }
            return null;
        }
    }
}
