/*
 * Loads view models one at a time in the background, starting each load when the view model
 * becomes active. All instances share one static queue and one worker flag under a single lock.
 * Activation queues the instance and starts a background worker if none is running, and
 * deactivation removes it again. The worker takes the head of the queue and calls BeginLoad. The
 * chain moves on only when the subclass calls EndLoad, which records success and takes the next
 * item.
 */
namespace Obrotro.Windows.Input;

using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

public abstract class LazyLoadViewModel : ActivateAwareViewModel
{
    /// <summary>
    /// Pending view models across every subclass, in activation order; read and written only under
    /// _syncWorker.
    /// </summary>
    private static readonly List<LazyLoadViewModel> _itemsToBeLazyLoaded = new List<LazyLoadViewModel>();
    private static readonly object _syncWorker = new object();
    /// <summary>
    /// True from the moment a worker is started until a dequeue finds the queue empty; it keeps
    /// LazyLoad from starting a second chain.
    /// </summary>
    private static bool WorkerActive;
    private bool _hasBeenLazyLoaded;

    private void LazyLoad()
    {
        lock (_syncWorker)
        {
            // An instance already waiting is not queued twice.
            if (_itemsToBeLazyLoaded.Contains(this))
            {
                return;
            }

            _itemsToBeLazyLoaded.Add(this);

            // A running chain will reach the newly added item, so no new worker is needed.
            if (WorkerActive)
            {
                return;
            }

            WorkerActive = true;
        }

        // Started outside the lock, since the worker's first ProcessNextItem takes the lock
        // itself.
        BackgroundWorker worker = new BackgroundWorker();
        worker.DoWork += ProcessItems;
        worker.RunWorkerAsync();
    }

    private void CancelLoad()
    {
        lock (_syncWorker)
        {
            // Has no effect once the worker has dequeued this instance and its load is under way.
            _itemsToBeLazyLoaded.Remove(this);
        }
    }

    /// <summary>
    /// Runs on a background thread; later steps of the chain run on whatever thread calls EndLoad.
    /// </summary>
    private static void ProcessItems(object sender, DoWorkEventArgs e)
    {
        ProcessNextItem();
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Should catch all remaining exceptions")]
    private static void ProcessNextItem()
    {
        LazyLoadViewModel viewModel;

        lock (_syncWorker)
        {
            if (_itemsToBeLazyLoaded.Count == 0)
            {
                WorkerActive = false;
                return;
            }

            viewModel = _itemsToBeLazyLoaded[0];
            _itemsToBeLazyLoaded.RemoveAt(0);
        }

        // Items loaded since being queued are skipped by moving straight on to the next one.
        if (viewModel.HasBeenLazyLoaded)
        {
            ProcessNextItem();
            return;
        }

        try
        {
            // BeginLoad must lead to an EndLoad call. Otherwise the queue stops with WorkerActive
            // still true, and no later activation starts a new worker.
            viewModel.BeginLoad();
        }
        catch (Exception)
        {
            // A load that throws counts as failed, so the queue goes on with the next view model.
            viewModel.EndLoad(false);
        }
    }

    protected virtual void EndLoad(bool success)
    {
        // A failed load leaves the flag false. If it was true before, OnPropertyChanged queues the
        // instance again while it is active.
        HasBeenLazyLoaded = success;

        // Continues the chain with the next queued view model.
        ProcessNextItem();
    }

    protected override void OnActivated()
    {
        // A loaded instance neither queues again nor reaches the base activation handler.
        if (HasBeenLazyLoaded)
        {
            return;
        }

        LazyLoad();

        base.OnActivated();
    }

    protected override void OnDeactivated()
    {
        if (HasBeenLazyLoaded)
        {
            return;
        }

        CancelLoad();

        base.OnDeactivated();
    }

    /// <summary>
    /// Starts loading; the implementation reports the outcome through EndLoad, possibly later and
    /// from another thread.
    /// </summary>
    protected abstract void BeginLoad();

    public bool HasBeenLazyLoaded
    {
        get
        {
            return _hasBeenLazyLoaded;
        }

        set
        {
            // The change notification fires only when the value actually changes.
            if (_hasBeenLazyLoaded != value)
            {
                _hasBeenLazyLoaded = value;
                OnPropertyChanged("HasBeenLazyLoaded");
            }
        }
    }

    [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0", Justification = "Parameter validation not neccesary.")]
    protected override void OnPropertyChanged(string propertyName)
    {
        base.OnPropertyChanged(propertyName);

        switch (propertyName)
        {
            case "HasBeenLazyLoaded":
                // Clearing the flag while active, for example to force a reload, puts the instance
                // back in the queue.
                if(!HasBeenLazyLoaded && IsActive)
                {
                    LazyLoad();
                }
                break;
        }
    }

    protected LazyLoadViewModel()
    {
    }
}
