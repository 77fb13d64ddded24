/*
 * Searches the WPF visual tree through VisualTreeHelper, either upward from a node toward the root
 * or downward depth-first through its children. The predicate-based FindParent, FindChild and
 * FindChilds do all the walking. The generic overloads only build predicates from the type, Name
 * or DataContext and cast the result. FindChildsDataContext collects descendants' DataContext
 * objects through FindChildsFrameworkElement.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MireRa.DrawingBoard.BasicElements.Common
{
    public static class VisualTreeHelperEx
    {
        public static object FindParent(DependencyObject obj, Func<DependencyObject, bool> func)
        {
            // The walk starts at obj itself, so obj is returned when it matches. It ends at the
            // root, where GetParent gives null.
            for (DependencyObject parent = obj; parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (func(parent))
                {
                    return parent;
                }
            }
            return null;
        }
        public static void FindChilds(DependencyObject obj, System.Collections.IList output, Func<DependencyObject, bool> func)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(obj);

            for (int i = 0; i < childCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (func(child))
                {
                    output.Add(child);
                }

                // Recursion continues below a matching child too, so nested matches are also
                // added, in depth-first pre-order. The obj passed in is never tested itself.
                FindChilds(child, output, func);
            }
        }

        public static void FindChildsFrameworkElement(DependencyObject obj, Action<FrameworkElement, object> action)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(obj);

            for (int i = 0; i < childCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                // Only FrameworkElement children are visited and descended into. The subtree under
                // any other kind of node is skipped entirely.
                if (child is FrameworkElement)
                {
                    action((FrameworkElement)child, ((FrameworkElement)child).DataContext);
                    FindChildsFrameworkElement(child, action);
                }
            }
        }


        public static void FindChildsDataContext<T>(DependencyObject obj, System.Collections.Generic.IList<T> output)
        {
            FindChildsFrameworkElement(obj, (fe, data) =>
            {
                // Elements inherit DataContext, so many share one object, and Contains keeps each
                // object once. A null DataContext fails the is-test and is not added.
                if (data is T && !output.Contains((T)data))
                    output.Add((T)data);
            });
        }
        public static object FindChild(DependencyObject obj, Func<DependencyObject, bool> func)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(obj);

            for (int i = 0; i < childCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (func(child))
                {
                    return child;
                }

                // Depth-first: a match deep inside an earlier child's subtree wins over a later
                // sibling.
                object result = FindChild(child, func);

                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }
        public static T FindParent<T>(DependencyObject obj)
        {
            // With no match, the cast of null gives null for reference types and throws for value
            // types.
            return (T)FindParent(obj, (o) => o is T);
        }
        public static bool IsChild(object parent, DependencyObject child)
        {
            // Because FindParent starts at child, an element counts as a child of itself.
            return FindParent(child, o => o == parent) == parent;
        }
        public static void FindChilds<T>(FrameworkElement obj, System.Collections.Generic.IList<T> output, string name)
        {
            FindChilds(obj, (System.Collections.IList)output, o => o is T && o is FrameworkElement && (o as FrameworkElement).Name == name);
        }
        public static void FindChilds<T>(DependencyObject obj, System.Collections.Generic.IList<T> output)
        {
            FindChilds(obj, (System.Collections.IList)output, o => o is T);
        }
        public static T FindChild<T>(DependencyObject obj)
        {
            return (T)FindChild(obj, (o) => o is T);
        }
        public static T FindChild<T>(FrameworkElement obj, string name, object datacontext)
        {
            // DataContext is compared by reference with ==, not with Equals.
            return (T)FindChild(obj, o => o is T && o is FrameworkElement && (o as FrameworkElement).Name == name && (o as FrameworkElement).DataContext == (datacontext));
        }
        public static T FindChild<T>(FrameworkElement obj, string name)
        {
            return (T)FindChild(obj, o => o is T && o is FrameworkElement && (o as FrameworkElement).Name == name);
        }
        public static T FindChild<T>(FrameworkElement obj, object datacontext)
        {
            return (T)FindChild(obj, o => o is T && o is FrameworkElement && (o as FrameworkElement).DataContext == datacontext);
        }
    }
}
