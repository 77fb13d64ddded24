/*
 * Searches the WPF logical tree with caller-supplied predicates, downward or upward. Downward
 * searches are depth-first and test a node before its descendants, so FindChild returns the first
 * match in that order and FindChilds appends matches in visit order. The upward search tests the
 * start object itself before walking to its parents. The generic overloads wrap the predicate
 * versions with a type test and cast the result, so a failed search yields null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace MireRa.CommonUtils
{
    public static class LogicalTreeHelperEx
    {
        /// <summary>
        /// Every child is offered to func, including children that are not DependencyObjects such
        /// as plain strings, but only DependencyObject children are descended into.
        /// </summary>
        public static void FindChilds(DependencyObject obj, IList output, Func<object, bool> func)
        {
            var items = LogicalTreeHelper.GetChildren(obj);
            if (items != null)
            {
                foreach (var item in items)
                {
                    if (func(item))
                        output.Add(item);
                    if (item is DependencyObject)
                    {
                        FindChilds((DependencyObject)item, output, func);
                    }
                }
            }
        }

        public static object FindParent(DependencyObject obj, Func<DependencyObject, bool> func)
        {
            var parent = obj;
            while (parent != null)
            {
                if (func(parent))
                    return parent;
                parent = LogicalTreeHelper.GetParent(parent);
            }
            return null;
        }

        public static T FindParent<T>(DependencyObject obj)
        {
            return (T)FindParent(obj, o => o is T);
        }

        public static T FindChild<T>(DependencyObject obj)
        {
            return (T)FindChild(obj, o => o is T);
        }
        /// <summary>
        /// Unlike FindChilds, only DependencyObject children are tested; other children are skipped
        /// without calling func.
        /// </summary>
        public static object FindChild(DependencyObject obj, Func<DependencyObject, bool> func)
        {
            var items = LogicalTreeHelper.GetChildren(obj);
            if (items != null)
            {
                foreach (var child in items)
                {
                    var o = child as DependencyObject;
                    if (o != null)
                    {
                        if (func(o))
                            return o;
                        var item = FindChild(o, func);
                        if (item != null)
                            return item;
                    }
                }
            }
            return null;
        }
    }
}
