/*
 * Attached properties that add behavior to WPF elements. BehaviorCode makes a button click, or a
 * left mouse press on other elements, publish the code string through the default messenger.
 * IsEnabledTouchScroll pins the element's ScrollViewer panning mode to Both, and
 * InterceptManipulation cancels every manipulation stage; both suppress boundary feedback.
 * MultiDevicesSupport binds touch, stylus and mouse hover into a private array property, whose
 * change handler maintains the read-only AreAnyDeviceOver flag. Each change callback subscribes
 * static handlers when a property is turned on and detaches them when it is turned off.
 */
#nullable disable

namespace MireRa.Windows
{

    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;

    using MireRa.Windows.Messaging;

    /// <summary>
    /// 用于处理 UIElement 的依赖属性的工具类。
    /// </summary>
	public static class UIElementService
	{

        /// <summary>
        /// Setting a code that is not blank subscribes a handler; null or whitespace only removes
        /// it.
        /// </summary>
        public static readonly DependencyProperty BehaviorCodeProperty = DependencyProperty.RegisterAttached(
            "BehaviorCode", typeof(string), typeof(UIElementService), new PropertyMetadata(null, OnBehaviorCodeChanged));

        public static string GetBehaviorCode(this UIElement element)
        {
            return (string)element.GetValue(BehaviorCodeProperty);
        }

        public static void SetBehaviorCode(this UIElement element, string value)
        {
            element.SetValue(BehaviorCodeProperty, value);
        }

        /// <summary>
        /// True forces PanningMode.Both and suppresses boundary feedback.
        /// </summary>
        public static readonly DependencyProperty IsEnabledTouchScrollProperty = DependencyProperty.RegisterAttached(
            "IsEnabledTouchScroll", typeof(bool), typeof(UIElementService), new PropertyMetadata(BooleanBoxes.FalseBox, OnIsEnabledTouchScrollChanged));

        public static bool GetIsEnabledTouchScroll(this UIElement element)
        {
            return (bool)element.GetValue(IsEnabledTouchScrollProperty);
        }

        public static void SetIsEnabledTouchScroll(this UIElement element, bool value)
        {
            element.SetValue(IsEnabledTouchScrollProperty, value);
        }

        /// <summary>
        /// Private mirror of ScrollViewer.PanningMode, bound one-way to the element itself so that
        /// its callback sees every change.
        /// </summary>
        private static readonly DependencyProperty PanningModeProperty = DependencyProperty.RegisterAttached(
            "PanningMode", typeof(PanningMode), typeof(UIElementService), new PropertyMetadata(PanningMode.None, OnPanningModeChanged));

        /// <summary>
        /// True enables manipulation, then cancels and handles each manipulation event.
        /// </summary>
        public static readonly DependencyProperty InterceptManipulationProperty = DependencyProperty.RegisterAttached(
            "InterceptManipulation", typeof(bool), typeof(UIElementService), new PropertyMetadata(BooleanBoxes.FalseBox, OnInterceptManipulationChanged));

        public static bool GetInterceptManipulation(this UIElement element)
        {
            return (bool)element.GetValue(InterceptManipulationProperty);
        }

        public static void SetInterceptManipulation(this UIElement element, bool value)
        {
            element.SetValue(InterceptManipulationProperty, value);
        }

        /// <summary>
        /// True derives AreAnyDeviceOver from touch, stylus and mouse hover.
        /// </summary>
        public static readonly DependencyProperty MultiDevicesSupportProperty = DependencyProperty.RegisterAttached(
            "MultiDevicesSupport", typeof(bool), typeof(UIElementService), new PropertyMetadata(BooleanBoxes.FalseBox, OnMultiDevicesSupportChanged));

        public static bool GetMultiDevicesSupport(this UIElement element)
        {
            return (bool)element.GetValue(MultiDevicesSupportProperty);
        }

        public static void SetMultiDevicesSupport(this UIElement element, bool value)
        {
            element.SetValue(MultiDevicesSupportProperty, value);
        }

        /// <summary>
        /// Holds [touches over, stylus over, mouse over] in binding order, as produced by
        /// MultiDevicesOverConverter.
        /// </summary>
        private static readonly DependencyProperty AreAnyDeviceOverCoreProperty = DependencyProperty.RegisterAttached(
            "AreAnyDeviceOverCore",
            typeof(bool[]),
            typeof(UIElementService),
            new PropertyMetadata(default(bool[]), OnAreAnyDeviceOverCoreChanged));

        /// <summary>
        /// Read-only, so only code holding the private key can set it; the public property is
        /// exposed below.
        /// </summary>
        private static readonly DependencyPropertyKey AreAnyDeviceOverPropertyKey = DependencyProperty.RegisterAttachedReadOnly(
            "AreAnyDeviceOver", typeof(bool), typeof(UIElementService), new PropertyMetadata(BooleanBoxes.FalseBox));
        public static readonly DependencyProperty AreAnyDeviceOverProperty = AreAnyDeviceOverPropertyKey.DependencyProperty;

        public static bool GetAreAnyDeviceOver(this UIElement element)
        {
            return (bool)element.GetValue(AreAnyDeviceOverProperty);
        }

        private static void SetAreAnyDeviceOver(this UIElement element, bool value)
        {
            element.SetValue(AreAnyDeviceOverPropertyKey, value);
        }

        private static void OnBehaviorCodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // 必须先解除上一次添加的事件。
            UnsubscribeBehaviorEvents(d);

            // 确认是添加事件还是取消事件。
            var behaviorCode = (string)e.NewValue;
            if (!string.IsNullOrWhiteSpace(behaviorCode))
            {
                // Buttons use Click, so keyboard activation also counts; other elements use
                // MouseLeftButtonDown.
                if (d is ButtonBase element)
                {
                    element.Click += UIElement_Behaviour;
                }
                else if (d is UIElement elementForMouseDown)
                {
                    elementForMouseDown.MouseLeftButtonDown += UIElement_Behaviour;
                }
                else
                {
                    // Only a non-blank code on an object that is not a UIElement throws; clearing
                    // the code on such an object does nothing.
                    throw new InvalidOperationException("仅允许附加于 UIElement 对象。");
                }
            }
        }

        private static void OnIsEnabledTouchScrollChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast throws for objects that are not UIElements.
            var element = (UIElement)d;
            // The value is set to Both before the binding is made, so the mirror's first value is
            // already Both and its callback changes nothing.
            if ((bool)e.NewValue)
            {
                // SetCurrentValue changes the effective value without replacing a binding or style
                // setter on it.
                d.SetCurrentValue(ScrollViewer.PanningModeProperty, PanningMode.Both);

                // 绑定到自身，始终保持为 PanningMode.Both。
                BindingOperations.SetBinding(d, PanningModeProperty, new Binding
                {
                    Path = new PropertyPath(ScrollViewer.PanningModeProperty),
                    Mode = BindingMode.OneWay,
                    Source = d
                });

                // 订阅事件。
                element.ManipulationBoundaryFeedback += UIElement_ManipulationBoundaryFeedback;
            }
            else
            {
                // 取消绑定属性值。
                d.ClearValue(ScrollViewer.PanningModeProperty);

                // 取消事件。
                UnsubscribeManipulationEvents(element);
            }
        }

        /// <summary>
        /// Fires through the one-way binding whenever the element's ScrollViewer.PanningMode
        /// changes; e.g. a style setting VerticalOnly while touch scroll is on is reset to Both at
        /// once.
        /// </summary>
        private static void OnPanningModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // 保持为 PanningMode.Both。
            if (d is UIElement element && element.GetIsEnabledTouchScroll() && (PanningMode)e.NewValue != PanningMode.Both)
            {
                d.SetCurrentValue(ScrollViewer.PanningModeProperty, PanningMode.Both);
            }
        }

        private static void OnInterceptManipulationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            // e.NewValue is the boxed true, so IsManipulationEnabled becomes true; turning the
            // property off does not reset IsManipulationEnabled.
            if ((bool)e.NewValue)
            {
                // 允许操作。
                element.SetCurrentValue(UIElement.IsManipulationEnabledProperty, e.NewValue);

                // 订阅事件。
                element.ManipulationStarting += UIElement_ManipulationStarting;
                element.ManipulationStarted += UIElement_ManipulationStarted;
                element.ManipulationDelta += UIElement_ManipulationDelta;
                element.ManipulationInertiaStarting += UIElement_ManipulationInertiaStarting;
                element.ManipulationCompleted += UIElement_ManipulationCompleted;
                element.ManipulationBoundaryFeedback += UIElement_ManipulationBoundaryFeedback;
            }
            else
            {
                // 取消事件。
                UnsubscribeManipulationEvents(element);
            }
        }

        private static void OnMultiDevicesSupportChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // The three bindings feed the converter in the order touch, stylus, mouse, which
                // fixes the array indexes read by OnAreAnyDeviceOverCoreChanged.
                BindingOperations.SetBinding(d, AreAnyDeviceOverCoreProperty, new MultiBinding
                {
                    Converter = MultiDevicesOverConverter.Default,
                    Bindings =
                    {
                        new Binding
                        {
                            Path = new PropertyPath(UIElement.AreAnyTouchesOverProperty),
                            Mode = BindingMode.OneWay,
                            Source = d
                        },
                        new Binding
                        {
                            Path = new PropertyPath(UIElement.IsStylusOverProperty),
                            Mode = BindingMode.OneWay,
                            Source = d
                        },
                        new Binding
                        {
                            Path = new PropertyPath(UIElement.IsMouseOverProperty),
                            Mode = BindingMode.OneWay,
                            Source = d
                        }
                    }
                });
            }
            else
            {
                BindingOperations.ClearBinding(d, AreAnyDeviceOverCoreProperty);
            }
        }

        private static void OnAreAnyDeviceOverCoreChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Nothing is written while either array is null, including the first array after the
            // binding is set, since the old value is then the null default.
            var oldValue = e.OldValue as bool[];
            if (oldValue != null)
            {
                var newValue = e.NewValue as bool[];
                if (newValue != null)
                {
                    // Any changed device rewrites the flag as true when any device is over;
                    // for example, with old [T,F,F] and new [F,T,F], the stylus is over, and the
                    // result is true.
                    for (int i = 0; i < 3; i++)
                    {
                        // Only an element that differs triggers a write; identical arrays write
                        // nothing.
                        if (oldValue[i] != newValue[i])
                        {
                            // The result depends on the whole new array, not only on the element
                            // that changed.
                            if (newValue.Contains(true))
                            {
                                // Setting true, and clearing otherwise, returns the flag to its
                                // false default instead of storing false.
                                d.SetValue(AreAnyDeviceOverPropertyKey, BooleanBoxes.TrueBox);
                            }
                            else
                            {
                                d.ClearValue(AreAnyDeviceOverPropertyKey);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Publishes the element's code as a string message with BehaviorCodeProperty as the token,
        /// so it reaches only string handlers registered with that same token.
        /// </summary>
        private static void UIElement_Behaviour(object sender, EventArgs e)
        {
            var element = (UIElement)sender;
            Messenger.Default.Send(element.GetBehaviorCode(), BehaviorCodeProperty);
        }

        /// <summary>
        /// Each stage cancels the manipulation and marks the event handled, so it routes no
        /// further.
        /// </summary>
        private static void UIElement_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            e.Cancel();

            e.Handled = true;
        }

        private static void UIElement_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            e.Cancel();

            e.Handled = true;
        }

        private static void UIElement_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            e.Cancel();

            e.Handled = true;
        }

        private static void UIElement_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            // 取消惯性。
            e.Cancel();

            e.Handled = true;
        }

        private static void UIElement_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            e.Cancel();

            e.Handled = true;
        }

        private static void UIElement_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // 不允许显示任何视觉指示。
            e.Handled = true;
        }

        private static void FrameworkElement_Unloaded_For_BehaviorCode(object sender, RoutedEventArgs e)
        {
            UnsubscribeBehaviorEvents(sender);
        }

        private static void FrameworkElement_Unloaded(object sender, RoutedEventArgs e)
        {
            UnsubscribeManipulationEvents((UIElement)sender);
        }

        /// <summary>
        /// Detaches whichever behavior handler matches the object's type; removing a handler that
        /// was never added has no effect.
        /// </summary>
        private static void UnsubscribeBehaviorEvents(object d)
        {
            if (d is ButtonBase button)
            {
                button.Click -= UIElement_Behaviour;
            }
            else if (d is UIElement element)
            {
                element.MouseLeftButtonDown -= UIElement_Behaviour;
            }

            if (d is FrameworkElement frameworkElement)
            {
                frameworkElement.Unloaded -= FrameworkElement_Unloaded_For_BehaviorCode;
            }
        }

        /// <summary>
        /// Shared by IsEnabledTouchScroll and InterceptManipulation, so turning either one off
        /// removes the handlers that both may have added.
        /// </summary>
        private static void UnsubscribeManipulationEvents(UIElement element)
        {
            element.ManipulationStarting -= UIElement_ManipulationStarting;
            element.ManipulationStarted -= UIElement_ManipulationStarted;
            element.ManipulationDelta -= UIElement_ManipulationDelta;
            element.ManipulationInertiaStarting -= UIElement_ManipulationInertiaStarting;
            element.ManipulationCompleted -= UIElement_ManipulationCompleted;
            element.ManipulationBoundaryFeedback -= UIElement_ManipulationBoundaryFeedback;
            if (element is FrameworkElement frameworkElement)
            {
                frameworkElement.Unloaded -= FrameworkElement_Unloaded;
            }
        }

        /// <summary>
        /// Turns the three bound hover values into a bool array; conversion is one-way only.
        /// </summary>
        private sealed class MultiDevicesOverConverter : IMultiValueConverter
        {
            public static MultiDevicesOverConverter Default { get; } = new MultiDevicesOverConverter();

            private MultiDevicesOverConverter()
            {
            }

            object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // The cast throws unless every value is a bool.
                return values.Cast<bool>().ToArray();
            }

            object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

    }

}
