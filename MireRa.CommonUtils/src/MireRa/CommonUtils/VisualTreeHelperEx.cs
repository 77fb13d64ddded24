/*
 * Searches the WPF visual tree with predicates, walking each node's children by index through
 * VisualTreeHelper. Downward searches are depth-first and test a node before its descendants;
 * FindChild stops at the first match, while FindChilds collects every match in visit order. The
 * name and DataContext overloads build predicates on FrameworkElement properties and delegate to
 * these core walks, and FindChildsDataContext gathers distinct DataContext objects through
 * FindChildsFrameworkElement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace MireRa.CommonUtils
{


    public static class VisualTreeHelperEx
    {
        /// <summary>
        /// The start object is tested first, so a match on obj itself returns obj.
        /// </summary>
        public static object FindParent(DependencyObject obj, Func<DependencyObject, bool> func)
        {
            var parent = obj;
            while (parent != null)
            {
                if (func(parent))
                    return parent;
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }

        public static void FindChilds(DependencyObject obj, IList output, Func<DependencyObject, bool> func)
        {
            int count = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < count; i++)
            {
                DependencyObject item = VisualTreeHelper.GetChild(obj, i);
                if (func(item))
                    output.Add(item);
                FindChilds(item, output, func);
            }
        }

        /// <summary>
        /// Only FrameworkElement children are passed to action and descended into, so a visual that
        /// is not a FrameworkElement ends the walk along its branch and nothing beneath it is
        /// reached.
        /// </summary>
        public static void FindChildsFrameworkElement(DependencyObject obj, Action<FrameworkElement, object> action)
        {
            int count = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < count; i++)
            {
                DependencyObject item = VisualTreeHelper.GetChild(obj, i);
                if (item is FrameworkElement)
                {
                    action((FrameworkElement)item, ((FrameworkElement)item).DataContext);
                    // 递归
                    FindChildsFrameworkElement(item, action);
                }
            }
        }

        /// <summary>
        /// Contains uses the list's equality, so a DataContext inherited by many elements is added
        /// once; for example, ten TextBlocks in one panel that share the panel's DataContext add a
        /// single entry.
        /// </summary>
        public static void FindChildsDataContext<T>(DependencyObject obj, IList<T> output)
        {
            FindChildsFrameworkElement(obj, (fe, data) =>
            {
                if (data is T && !output.Contains((T)data))
                    output.Add((T)data);
            });
        }

        public static object FindChild(DependencyObject obj, Func<DependencyObject, bool> func)
        {
            int count = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < count; i++)
            {
                DependencyObject item = VisualTreeHelper.GetChild(obj, i);
                if (func(item))
                    return item;
                object child = FindChild(item, func);
                if (child != null)
                    return child;
            }
            return null;
        }
        public static T FindParent<T>(DependencyObject obj)
        {
            return (T)FindParent(obj, o => o is T);
        }
        /// <summary>
        /// Walks up from child and compares each ancestor by reference with parent; because the
        /// start object is tested first, passing the same object as parent and child returns true.
        /// </summary>
        public static bool IsChild(object parent, DependencyObject child)
        {
            return FindParent(child, o => o == parent) == parent;
        }

        public static void FindChilds<T>(FrameworkElement obj, IList<T> output, string name)
        {
            // Only FrameworkElements are matched, and Name is compared with case-sensitive string
            // equality.
            FindChilds(obj, (IList)output, o => o is T && o is FrameworkElement && ((FrameworkElement)o).Name == name);
        }

        public static void FindChilds<T>(DependencyObject obj, IList<T> output)
        {
            FindChilds(obj, (IList)output, o => o is T);
        }

        public static T FindChild<T>(DependencyObject obj)
        {
            return (T)FindChild(obj, o => o is T);
        }

        public static T FindChild<T>(FrameworkElement obj, string name, object datacontext)
        {
            // The DataContext is compared by reference, so a separate data object with equal
            // contents does not match.
            return (T)FindChild(obj, o => o is T && o is FrameworkElement && ((FrameworkElement)o).Name == name && ((FrameworkElement)o).DataContext == datacontext);
        }

        public static T FindChild<T>(FrameworkElement obj, string name)
        {
            return (T)FindChild(obj, o => o is T && o is FrameworkElement && ((FrameworkElement)o).Name == name);
        }
        public static T FindChild<T>(FrameworkElement obj, object datacontext)
        {
            return (T)FindChild(obj, o => o is T && o is FrameworkElement && ((FrameworkElement)o).DataContext == datacontext);
        }
    }


}
