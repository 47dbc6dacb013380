namespace DORLAVIO.Threading {
using System;
using System.Security;
using System.Security.Permissions;
using System.Threading;

/// <summary>
/// Permission objects are built on first use and cached in the static fields.
/// </summary>
internal static class SecurityHelper
{

    //
    // These permissions are used for common Demands.
    // Instantiated lazily.
    //
    static internal Boolean CheckUnmanagedCodePermission()
    {
        // Turns a failed demand into false; other exceptions still propagate.
        try
        {
            DemandUnmanagedCode();
        }
        catch (SecurityException)
        {
            return false;
        }

        return true;
    }

    static internal void DemandUnmanagedCode()
    {
        if (_unmanagedCodePermission == null)
        {
            _unmanagedCodePermission = new SecurityPermission(SecurityPermissionFlag.UnmanagedCode);
        }
        // Demand walks the call stack and throws SecurityException if any caller lacks the
        // permission.
        _unmanagedCodePermission.Demand();
    }

    static internal void DemandUIWindowPermission()
    {
        if (_allWindowsUIPermission == null)
        {
            _allWindowsUIPermission = new UIPermission(UIPermissionWindow.AllWindows);
        }
        _allWindowsUIPermission.Demand();
    }
    
    static internal void DemandUnrestrictedUIPermission()
    {
        if (_unrestrictedUIPermission == null)
        {
            _unrestrictedUIPermission = new UIPermission(PermissionState.Unrestricted);
        }
        _unrestrictedUIPermission.Demand();
    }
    
    private static SecurityPermission _unmanagedCodePermission = null; 
    private static UIPermission _allWindowsUIPermission = null;
    private static UIPermission _unrestrictedUIPermission = null;
}

public sealed class DispatcherSynchronizationContext : SynchronizationContext
{
    internal Dispatcher _dispatcher;
    /// <summary> 
    /// Calling this constructor creates a DispatcherSynchronizationContext 
    /// based on the Dispatcher of the current thread. 
    /// </summary> 
    /// <SecurityNote> 
    ///   This code is safe to do, because we are retrieving the Dispatcher
    ///   for the current thread, which means the Dispatcher is already
    ///   created, and we are not granting more permissions to use it.
    /// </SecurityNote> 
    public DispatcherSynchronizationContext() : this(Dispatcher.CurrentDispatcher) {}

    /// <summary> 
    /// Creates a DispatcherSynchronizationContext based on the given 
    /// <paramref name="dispatcher"/>.  <c>null</c> is invalid. 
    /// </summary> 
    /// <param name="dispatcher"> 
    /// DispatcherObject reference to the associated Dispatcher. 
    /// </param> 
    /// <exception cref="ArgumentNullException">The parameter <paramref name="dispatcher"/> is null. </exception> 
    /// <SecurityNote> 
    ///   We are accepting one of our DispatcherObjects as a parameter here
    ///   which means the Dispatcher is already created.  We do not grant
    ///   expanded permissions to this DispatcherObject.
    /// </SecurityNote> 
    public DispatcherSynchronizationContext(Dispatcher dispatcher) 
    { 
        // Rejecting null here lets Send, Post, Wait and CreateCopy use _dispatcher without checks.
        if (dispatcher == null) 
        {
            throw new ArgumentNullException("dispatcher"); 
        }

        _dispatcher = dispatcher;

        // With this set, the runtime routes blocking waits on a thread with this context current
        // through the Wait override below.
        SetWaitNotificationRequired(); 
    } 

    /// <summary> 
    /// When overridden in a derived class, dispatches a synchronous message to a synchronization context. 
    /// </summary> 
    /// <SecurityNote> 
    ///     Critical: This code calls into Dispatcher.Invoke which is critical, but it doesn't allow 
    ///                 destabilizing parameters or expanded permissions.
    ///     Safe: Doesn't orchestrate anything, doesn't accept parameters from the client.
    /// </SecurityNote> 
    public override void Send(SendOrPostCallback d, Object state) 
    { 
        // Blocks the caller until the dispatcher has run the callback at Normal priority.
        _dispatcher.Invoke(DispatcherPriority.Normal, d, state); 
    }

    /// <summary> 
    /// When overridden in a derived class, dispatches an asynchronous message to a synchronization context. 
    /// </summary> 
    /// <SecurityNote>
    ///     Critical: This code calls into Dispatcher.BeginInvoke which is critical, but it doesn't allow 
    ///                 destabilizing parameters or expanded permissions.
    ///     Safe: Doesn't orchestrate anything, doesn't accept parameters from the client.
    /// </SecurityNote> 
    public override void Post(SendOrPostCallback d, Object state) 
    { 
        // Returns at once; the callback is queued at Normal priority. An AsyncOperation created
        // while this context is current posts through here.
        _dispatcher.BeginInvoke(DispatcherPriority.Normal, d, state);
    }

    /// <SecurityNote> 
    ///     Critical: Performs an elevated operation.  Invokes another method that does an elevation. 
    /// </SecurityNote>
    [SecurityCritical]
    [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.ControlEvidence | SecurityPermissionFlag.ControlPolicy)] 
    public override int Wait(IntPtr[] waitHandles, Boolean waitAll, Int32 millisecondsTimeout)
    {
        // While dispatcher processing is disabled, no handle is waited on and 1 is returned at
        // once.
        if(_dispatcher._disableProcessingCount > 0) 
        {
            return 1; 
        } 
        else
        { 
            // Otherwise the wait on the handles is done by the base SynchronizationContext helper.
            return SynchronizationContext.WaitHelper(waitHandles, waitAll, millisecondsTimeout);
        }
    }

    /// <summary> 
    /// When overridden in a derived class, creates a copy of the synchronization context. 
    /// </summary>
    /// <returns> 
    /// A new SynchronizationContext object.
    /// </returns>
    /// <SecurityNote>
    ///   This code is safe to do, because we are creating a new context, not 
    ///   granting it expanded permissions.
    /// </SecurityNote> 
    public override SynchronizationContext CreateCopy() 
    {
        // The copy shares the same dispatcher. Going through the constructor also sets wait
        // notification on the copy.
        DispatcherSynchronizationContext context = new DispatcherSynchronizationContext(_dispatcher);
        return context;
    }
}
}
