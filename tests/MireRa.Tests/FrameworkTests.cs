/*
 * Exercises the event facade and function registry reached through the shared AppContext. The
 * tests cover a statistics event delivered on the publisher's thread, a background subscription
 * delivered on another thread, filtering and unsubscribing by token, and named functions being
 * added and removed. Every test goes through Facade, which creates the single AppHost under a lock
 * on first use.
 */
using System;
using System.Threading;
using MireRa.Framework;
using MireRa.Framework.Events;
using MireRa.Interface;
using Xunit;
using AppContext = MireRa.Framework.AppContext;

namespace MireRa.Tests
{
    public class FrameworkTests
    {
        /// <summary>
        /// Guards the check-then-create of AppContext.Current so tests running in parallel do not
        /// build two hosts.
        /// </summary>
        private static readonly object HostLock = new object();

        // The program sets AppContext.Current once at start-up; the tests share one host the same way.
        private static IEventFacade Facade
        {
            get
            {
                lock (HostLock)
                {
                    if (AppContext.Current == null)
                        AppContext.Current = new AppHost();
                }
                // Read outside the lock; once Current is set, this getter never replaces it.
                return AppContext.EventFacade;
            }
        }

        [Fact]
        public void StatisticsBehaviorReachesSubscriberOnPublisherThread()
        {
            ModuleStatisticsArgs received = null;
            int thread = 0;
            Action<ModuleStatisticsArgs> handler = a => { received = a; thread = Thread.CurrentThread.ManagedThreadId; };
            var statistics = Facade.GetEvent<ModuleStatisticsEvent>();
            statistics.Subscribe(handler);

            // Behavior publishes a statistics argument for the module; the handler runs before
            // Behavior returns, so received is already set on the next line.
            statistics.Behavior(ICModuleEnum.Login);

            // GetEvent returns the same instance on each call, so a subscription made through one
            // call is seen through the next.
            Assert.Same(statistics, Facade.GetEvent<ModuleStatisticsEvent>());
            Assert.Equal(ICModuleEnum.Login, received.ModuleEnum);
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread);
            statistics.Unsubscribe(handler);
            // Keeps the handler reachable until after Unsubscribe, so it is not collected while
            // still subscribed.
            GC.KeepAlive(handler);
        }

        [Fact]
        public void BackgroundSubscriberRunsOffThePublisherThread()
        {
            var done = new ManualResetEventSlim();
            int thread = Thread.CurrentThread.ManagedThreadId;
            // Delivered on a background thread, and the filter lets only "background" events
            // through; thread starts as the test's own id, so the assert fails if the handler
            // never runs.
            var token = Facade.GetEvent<GeneralEvent>().Subscribe(p => { thread = Thread.CurrentThread.ManagedThreadId; done.Set(); },
                ThreadOption.BackgroundThread, true, p => p.EventName == "background");

            Facade.GetEvent<GeneralEvent>().Publish(new EventParameter("background"));

            // Waits up to five seconds for the background delivery.
            Assert.True(done.Wait(5000));
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, thread);
            Facade.GetEvent<GeneralEvent>().Unsubscribe(token);
        }

        [Fact]
        public void FilterAndUnsubscribeByTokenStopDelivery()
        {
            var general = Facade.GetEvent<GeneralEvent>();
            string got = null;
            // The filter drops the "other" event, so only "wanted" events set got.
            var token = general.Subscribe(p => got = p.Parameter, ThreadOption.PublisherThread, true, p => p.EventName == "wanted");

            general.Publish(new EventParameter("other", "1"));
            Assert.Null(got);
            general.Publish(new EventParameter("wanted", "2"));
            Assert.Equal("2", got);

            general.Unsubscribe(token);
            // After unsubscribing, Contains reports the token gone, and a later "wanted" publish
            // leaves got at "2".
            Assert.False(general.Contains(token));
            general.Publish(new EventParameter("wanted", "3"));
            Assert.Equal("2", got);
        }

        [Fact]
        public void FunctionRegistryThroughFacade()
        {
            // The facade also implements IFuncAggregator, so functions are registered through a
            // cast.
            var funcs = (IFuncAggregator)Facade;
            funcs.AddFunc<string>("ConfigParam", key => "value of " + key);

            Assert.Equal("value of a", funcs.Func<string>("ConfigParam", "a"));
            // An unknown name gives the type's default value: null for string and false for bool.
            Assert.Null(funcs.Func<string>("NoSuchName", "a"));
            Assert.False(Facade.Func<bool>("NoSuchName"));

            // After Remove, the name behaves like an unknown one.
            funcs.Remove("ConfigParam");
            Assert.Null(funcs.Func<string>("ConfigParam", "a"));
        }
    }
}
