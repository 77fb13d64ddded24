/*
 * Static helpers for the guide pages: a value check that accepts only non-negative doubles, and
 * builders for storyboards that move an element vertically or horizontally. Each builder can first
 * hold the element at its start position for a wait time, then animates it linearly to the end
 * position. The key-frame animations target a TranslateTransform that sits fourth in the element's
 * TransformGroup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MireRa.Modules.GuidePages
{
    public static class ShareClass
    {
        #region 动态绑定框架受保护依赖属性方法

        /// <summary>
        /// 组件验证器，验证属性不能小于0
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static bool UnDoubleValueCheck(Object value)
        {
            // Only a boxed double passes. An int or float returns false even when non-negative, a
            // null value throws NullReferenceException at GetType, and NaN returns true because
            // NaN < 0 is false.
            if (value.GetType() == typeof(double))
            {
                if ((double)value < 0)
                {
                    return false;
                }
                else return true;
            }
            else return false;
        }
        #endregion

        #region 动画处理


        /// <summary>
        /// 创建静态动画
        /// </summary>
        /// <param name="element"></param>
        /// <param name="formY"></param>
        /// <param name="toY"></param>
        /// <param name="animationTime"></param>
        /// <param name="waitTime"></param>
        /// <returns></returns>
        internal static Storyboard CeaterAnimation_Ymove(DependencyObject element, double formY, double toY, double animationTime, double waitTime)
        {

            Storyboard storyBoard = new Storyboard();
            // The hold segment animates from formY to formY, pinning the element at its start for
            // waitTime ms instead of leaving it wherever it was.
            if (waitTime > 0)
            {
                var timeAnimation = moveAnimationY(element, formY, formY, waitTime);
                storyBoard.Children.Add(timeAnimation);
            }
            // With formY 0, toY 100, animationTime 300 and waitTime 200, the move starts at 200 ms
            // and reaches 100 at 500 ms. A negative waitTime starts it at 0. A negative
            // animationTime leaves only the hold, or an empty storyboard when there is no wait.
            if (animationTime >= 0)
            {
                var timeAnimation = moveAnimationY(element, formY, toY, animationTime);
                timeAnimation.BeginTime = TimeSpan.FromMilliseconds(Math.Max(waitTime, 0));
                storyBoard.Children.Add(timeAnimation);
            }

            return storyBoard;
        }


        /// <summary>
        /// y移动动画（从起点到指定位置）
        /// </summary>
        /// <param name="element">移动元素</param>
        /// <param name="formY">移动起点</param>
        /// <param name="toY">移动终点</param>
        /// <param name="moveAnimationTime">动画时间</param>
        /// <returns>返回可执行动画</returns>
        static DoubleAnimationUsingKeyFrames moveAnimationY(DependencyObject element, double formY, double toY, double moveAnimationTime)
        {

            DoubleAnimationUsingKeyFrames moveAnimation = new DoubleAnimationUsingKeyFrames();

            Storyboard.SetTarget(moveAnimation, element);
            // The path goes from RenderTransform to its Children collection, then to item 3's Y.
            // The element must therefore carry a TransformGroup whose fourth child is a
            // TranslateTransform, or the path cannot be resolved when the storyboard begins.
            Storyboard.SetTargetProperty(moveAnimation, new PropertyPath("(0).(1)[3].(2)",
                FrameworkElement.RenderTransformProperty,
                TransformGroup.ChildrenProperty,
                TranslateTransform.YProperty));
            // With no easing function these two frames interpolate linearly from formY at 0 ms to
            // toY at moveAnimationTime ms; the caller sets the animation's BeginTime.
            moveAnimation.KeyFrames.Add(new EasingDoubleKeyFrame(formY, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 0))));
            moveAnimation.KeyFrames.Add(new EasingDoubleKeyFrame(toY, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(moveAnimationTime))));
            return moveAnimation;


        }

        /// <summary>
        /// 创建水平移动动画（与 CeaterAnimation_Ymove 相同，沿 X 方向）
        /// </summary>
        internal static Storyboard CeaterAnimation_Xmove(DependencyObject element, double formX, double toX, double animationTime, double waitTime)
        {
            Storyboard storyBoard = new Storyboard();
            if (waitTime > 0)
            {
                storyBoard.Children.Add(moveAnimationX(element, formX, formX, waitTime));
            }
            // X and Y builders animate different properties of the same TranslateTransform, so one
            // storyboard of each can run together on an element without overriding the other.
            if (animationTime >= 0)
            {
                var moveAnimation = moveAnimationX(element, formX, toX, animationTime);
                moveAnimation.BeginTime = TimeSpan.FromMilliseconds(Math.Max(waitTime, 0));
                storyBoard.Children.Add(moveAnimation);
            }
            return storyBoard;
        }

        /// <summary>
        /// x移动动画（从起点到指定位置），目标同 moveAnimationY：TransformGroup 第四项的 TranslateTransform
        /// </summary>
        static DoubleAnimationUsingKeyFrames moveAnimationX(DependencyObject element, double formX, double toX, double moveAnimationTime)
        {
            DoubleAnimationUsingKeyFrames moveAnimation = new DoubleAnimationUsingKeyFrames();
            Storyboard.SetTarget(moveAnimation, element);
            Storyboard.SetTargetProperty(moveAnimation, new PropertyPath("(0).(1)[3].(2)",
                FrameworkElement.RenderTransformProperty,
                TransformGroup.ChildrenProperty,
                TranslateTransform.XProperty));
            // With moveAnimationTime 0 both frames fall at 0 ms and the element jumps straight to
            // toX.
            moveAnimation.KeyFrames.Add(new EasingDoubleKeyFrame(formX, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 0))));
            moveAnimation.KeyFrames.Add(new EasingDoubleKeyFrame(toX, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(moveAnimationTime))));
            return moveAnimation;
        }

        #endregion

       
    }
}
