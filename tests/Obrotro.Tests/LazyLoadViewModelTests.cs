/*
 * Tests LazyLoadViewModel through a subclass whose BeginLoad counts its calls, signals each start
 * and can throw on request. The test thread waits for a load to begin, then ends it with EndLoad,
 * succeeding or failing. Together the tests cover loading once, queueing in turn, dropping
 * deactivated models, treating a throw as a failed load, and reloading after a failure or a reset.
 */
using System;
using System.Threading;
using Obrotro.Windows.Input;
using Xunit;

namespace Obrotro.Tests
{
    public class LazyLoadViewModelTests
    {
        private sealed class LoadingViewModel : LazyLoadViewModel
        {
            /// <summary>
            /// Starts at zero. Each BeginLoad releases one count, so each WaitForLoad consumes
            /// exactly one started load.
            /// </summary>
            private readonly SemaphoreSlim _begun = new SemaphoreSlim(0);

            public int LoadCount;
            public bool Throws;

            protected override void BeginLoad()
            {
                // Interlocked keeps the count exact even though BeginLoad may run off the test
                // thread.
                Interlocked.Increment(ref LoadCount);
                _begun.Release();
                if (Throws)
                    throw new InvalidOperationException();
            }

            public bool WaitForLoad()
            {
                // Returns false if no load begins within ten seconds, so a missing load fails the
                // test instead of hanging it.
                return _begun.Wait(TimeSpan.FromSeconds(10));
            }

            public void Finish(bool success)
            {
                // EndLoad is protected, so this method exposes it to the tests.
                EndLoad(success);
            }
        }

        [Fact]
        public void ActivatingLoadsInTheBackgroundOnce()
        {
            var viewModel = new LoadingViewModel();
            viewModel.IsActive = true;

            Assert.True(viewModel.WaitForLoad());
            viewModel.Finish(true);
            Assert.True(viewModel.HasBeenLazyLoaded);

            viewModel.IsActive = false;
            // After a successful load, deactivating and activating again does not start another
            // load.
            viewModel.IsActive = true;
            Assert.Equal(1, viewModel.LoadCount);
        }

        [Fact]
        public void QueuedViewModelsLoadInTurnAndDeactivatedOnesAreDropped()
        {
            var first = new LoadingViewModel();
            var dropped = new LoadingViewModel();
            var last = new LoadingViewModel();
            first.IsActive = true;
            Assert.True(first.WaitForLoad());
            // These two are queued behind the unfinished first load.
            dropped.IsActive = true;
            last.IsActive = true;
            // Deactivated while still waiting, so its load never begins.
            dropped.IsActive = false;

            first.Finish(true);
            // As soon as first finishes, the load of the next active model in the queue has begun.
            Assert.Equal(1, last.LoadCount);
            last.Finish(true);
            Assert.Equal(0, dropped.LoadCount);
            Assert.False(dropped.HasBeenLazyLoaded);
        }

        [Fact]
        public void LoadThatThrowsCountsAsFailedAndTheQueueGoesOn()
        {
            var throwing = new LoadingViewModel { Throws = true };
            var next = new LoadingViewModel();
            throwing.IsActive = true;
            Assert.True(throwing.WaitForLoad());
            next.IsActive = true;

            // The throwing load did not block the queue: the next model's load still begins.
            Assert.True(next.WaitForLoad());
            next.Finish(true);
            // The exception counts as a failed load.
            Assert.False(throwing.HasBeenLazyLoaded);
        }

        [Fact]
        public void FailedOrResetLoadRunsAgainWhileActive()
        {
            var viewModel = new LoadingViewModel();
            viewModel.IsActive = true;
            Assert.True(viewModel.WaitForLoad());
            viewModel.Finish(false);
            Assert.False(viewModel.HasBeenLazyLoaded);

            viewModel.IsActive = false;
            // A failed load runs again when the model is activated again.
            viewModel.IsActive = true;
            Assert.True(viewModel.WaitForLoad());
            viewModel.Finish(true);

            // Clearing the flag while the model is active starts a new load at once. That makes
            // three loads in all: the first one, the reactivation and the reset.
            viewModel.HasBeenLazyLoaded = false;
            Assert.True(viewModel.WaitForLoad());
            viewModel.Finish(true);
            Assert.Equal(3, viewModel.LoadCount);
        }
    }
}
