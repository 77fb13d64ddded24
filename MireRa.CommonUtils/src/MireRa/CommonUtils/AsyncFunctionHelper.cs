/*
 * Runs work on the thread pool and delivers the outcome to a callback on the caller's
 * synchronization context. Each overload captures that context before starting and runs the
 * delegate with TaskScheduler.Default. A continuation on the captured scheduler then packs the
 * error, the cancel flag and any result into AsyncCompletedEventArgs or AsyncEventArgs<T>. The two
 * cancellable overloads return a CancellationTokenSource whose token is passed to both the
 * delegate and the task.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// 异步执行帮助类
    /// </summary>
    /// <example>
    /// 以下几种类型的调用都支持，基本满足各种需求：
    /// 1、有返回值但不需要取消：
    ///  AsyncHelper.DoAsync(() => true, new Action<AsyncEventArgs<bool>>(AsyncCallBack));
    ///  AsyncHelper.DoAsync<bool>(() => true, new Action<AsyncEventArgs<bool>>(delegate (AsyncEventArgs<bool> e0) { }));
    /// 2、无返回值且不需要取消 
    ///  AsyncHelper.DoAsync(() => { }, new Action<AsyncCompletedEventArgs>(delegate (AsyncCompletedEventArgs ee) { }));
    /// 3、需要取消
    ///  var cancelToken = AsyncHelper.DoAsync((token) => { }, (AsyncCompletedEventArgs args) => { });
    ///  cancelToken.Cancel();
    /// </example>
    public static class AsyncHelper
    {
        /// <summary>
        /// 执行异步函数
        /// </summary>
        /// <typeparam name="T">The return type of the Function.</typeparam>
        /// <param name="funcAction">当funcAction.hasReturn时传入</param>
        /// <param name="callBackAction">异步函数执行完成后回调函数，可用于更新UI</param>
        public static void DoAsync<T>(Func<T> funcAction, Action<AsyncEventArgs<T>> callBackAction = null)
        {
            // FromCurrentSynchronizationContext throws InvalidOperationException when the calling
            // thread has no SynchronizationContext, so these methods must be called from a thread
            // that has one, such as a UI thread.
            var context = TaskScheduler.FromCurrentSynchronizationContext();
            Task.Factory.StartNew<T>(funcAction, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default).ContinueWith((ee) =>
            {
                // A faulted task carries an AggregateException, and the callback gets its first
                // inner exception; Result is read only when there is no error, since reading it on
                // a faulted task would throw.
                var error = ee.Exception != null ? ee.Exception.InnerException : null;
                T result = default;
                if (error == null && ee.Result != null)
                {
                    result = ee.Result;
                }
                var args = new AsyncEventArgs<T>(error, ee.IsCanceled, null, result);
                // With no callback, the outcome, including any exception, is dropped.
                callBackAction?.Invoke(args);
            }, context);
        }

        /// <summary>
        /// 执行无返回值的异步函数
        /// </summary>
        /// <param name="action">无返回值函数时传入</param>
        public static void DoAsync(Action action, Action<AsyncCompletedEventArgs> callBackAction = null)
        {
            var context = TaskScheduler.FromCurrentSynchronizationContext();
            Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default).ContinueWith(ee =>
            {
                var args = new AsyncCompletedEventArgs(ee.Exception != null ? ee.Exception.InnerException : null, ee.IsCanceled, null);
                callBackAction?.Invoke(args);
            }, context);
        }

        /// <summary>
        /// 执行异步函数
        /// </summary>
        /// <typeparam name="T">The return type of the Function.</typeparam>
        /// <returns>返回CancellationTokenSource用于取消该异步方法</returns>
        public static CancellationTokenSource DoAsync<T>(Func<CancellationToken, T> funcAction, Action<AsyncEventArgs<T>> callBackAction = null)
        {
            var cts = new CancellationTokenSource();
            var ct = cts.Token;
            var context = TaskScheduler.FromCurrentSynchronizationContext();
            // Passing ct to StartNew means a cancel requested before the task starts leaves it
            // Canceled without running funcAction.
            Task.Factory.StartNew(() =>
            {
                var result = funcAction(ct);
                // Throwing with the same token after funcAction returns marks the task Canceled
                // rather than Faulted, so the callback sees Cancelled true and a default result
                // even if funcAction finished its work.
                if (ct.IsCancellationRequested)
                {
                    ct.ThrowIfCancellationRequested();
                }
                return result;
            }, ct, TaskCreationOptions.None, TaskScheduler.Default).ContinueWith(ee =>
            {
                var error = ee.Exception != null ? ee.Exception.InnerException : null;
                T result = default;
                // Result would throw on a canceled task, hence the IsCanceled check.
                if (error == null && !ee.IsCanceled && ee.Result != null)
                {
                    result = ee.Result;
                }
                var args = new AsyncEventArgs<T>(error, ee.IsCanceled, null, result);
                callBackAction?.Invoke(args);
            }, context);
            // The caller owns the returned source and calls Cancel on it; funcAction must check
            // the token itself to stop early.
            return cts;
        }

        /// <summary>
        /// 执行异步函数
        /// </summary>
        /// <param name="action">Action to be performed asynchronously.</param>
        /// <returns>返回CancellationTokenSource用于取消该异步方法</returns>
        public static CancellationTokenSource DoAsync(Action<CancellationToken> action, Action<AsyncCompletedEventArgs> callBackAction = null)
        {
            var cts = new CancellationTokenSource();
            var ct = cts.Token;
            var context = TaskScheduler.FromCurrentSynchronizationContext();
            Task.Factory.StartNew(() =>
            {
                // As above, a cancel requested while the action runs is reported as Cancelled once
                // it returns.
                action(ct);
                if (ct.IsCancellationRequested)
                {
                    ct.ThrowIfCancellationRequested();
                }
            }, ct, TaskCreationOptions.None, TaskScheduler.Default).ContinueWith(ee =>
            {
                var args = new AsyncCompletedEventArgs(ee.Exception != null ? ee.Exception.InnerException : null, ee.IsCanceled, null);
                callBackAction?.Invoke(args);
            }, context);
            return cts;
        }
    }

    /// <summary>
    /// Provides data for use by (event-based?) Asynchronous handlers.
    /// </summary>
    public class AsyncEventArgs<T> : AsyncCompletedEventArgs
    {
        /// <summary>
        /// 异步完成初始化
        /// </summary>
        /// <param name="error">异常信息</param>
        /// <param name="cancelled">是否取消</param>
        /// <param name="userState">自定义对象</param>
        /// <param name="result">异步返回对象</param>
        public AsyncEventArgs(Exception error, bool cancelled, object userState, T result) : base(error, cancelled, userState)
        {
            Result = result;
        }

        /// <summary>
        /// Error and Cancelled are copied from args, but userState comes from the parameter, not
        /// from args.UserState.
        /// </summary>
        public AsyncEventArgs(AsyncCompletedEventArgs args, T result, object userState) : base(args.Error, args.Cancelled, userState)
        {
            Result = result;
        }

        public T Result { get; private set; }
    }
}
