/*
 * Relays input between one attached input module and any number of listeners. AttachModule stores
 * the module and gives it a reference back to this host through SetTarget. UpdateModule,
 * TryHandleMessage and IsModuleActive forward to that module, and each does nothing or returns
 * false while no module is attached, so AttachModule must come first. The Raise methods and
 * SetCurrentState send values out to the subscribers of the matching event. CurrentState is the
 * only value the host keeps between calls, and it raises StateChanged only when it actually
 * changes.
 */
using Elements;
using Core2;
using Serialization;
using System;
using System.Collections.Generic;

namespace Input
{
/// <summary>
/// Process-wide relay between the active input module and listeners. It holds at most one module
/// and forwards pointer, keyboard, message, lifecycle and state events to subscribers.
/// </summary>
public class ModuleHost
{
    /// <summary>
    /// The one attached module. It stays null until AttachModule receives a non-null module, and
    /// every method that uses it checks for null first.
    /// </summary>
    protected             InputComponentBase                                   HostModule;
    
    /// <summary>
    /// Each delegate field holds the combined subscriber list for one public event. Null means
    /// there are no subscribers, which is why every Raise method tests for null before invoking.
    /// </summary>
    protected             StateChangedHandler                                  StateChangedDelegate;
    protected             StateHandler                                 ObjectEnteredDelegate;
    protected             ObjectExitedHandler                                  ObjectExitedDelegate;
    protected             ObjectMovedHandler                                   ObjectMovedDelegate;
    protected             UpdatedHandler                                       UpdatedDelegate;
    protected             ObjectSelectedHandler                                ObjectSelectedDelegate;
    protected             ObjectDeselectedHandler                              ObjectDeselectedDelegate;
    protected             ObjectHiddenHandler                                  ObjectHiddenDelegate;
    protected             CharTypedHandler                                     CharacterTypedDelegate;
    
    protected             MessageSentHandler                                   MessageSentDelegate;
    
    protected             LifecycleHandler                                     StartedDelegate;
    protected             LifecycleHandler                                     StoppedDelegate;

    /// <summary>
    /// Starts at Point.Zero. In this class it is changed only through SetCurrentState.
    /// </summary>
    protected             Geometry.Point                                       CurrentState;

    /// <summary>
    /// Read-only from outside; the module can be replaced only through AttachModule.
    /// </summary>
    public                 InputComponentBase                                   Module
    {
        get
        {   
            return (HostModule);
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public Geometry.Point GetCurrentState()
    {
        return (CurrentState);
    }

    /// <summary>
    /// Every add accessor in this class removes the handler first, so a handler subscribed twice
    /// still receives each event once.
    /// </summary>
    public                event                            StateChangedHandler      StateChanged
    {
        add
        {
            StateChangedDelegate = (StateChangedHandler)System.Delegate.Remove(StateChangedDelegate, value);
            StateChangedDelegate = (StateChangedHandler)System.Delegate.Combine(StateChangedDelegate, value);
        }
        remove
        {
            StateChangedDelegate = (StateChangedHandler)System.Delegate.Remove(StateChangedDelegate, value);
        }
    }
    /// <summary>
    /// RaiseObjectEntered calls these subscribers with a pointer event and a point, the same
    /// arguments that ObjectExited receives.
    /// </summary>
    public                event                            StateHandler     ObjectEntered
    {
        add
        {
            ObjectEnteredDelegate = (StateHandler)System.Delegate.Remove(ObjectEnteredDelegate, value);
            ObjectEnteredDelegate = (StateHandler)System.Delegate.Combine(ObjectEnteredDelegate, value);
        }
        remove
        {
            ObjectEnteredDelegate = (StateHandler)System.Delegate.Remove(ObjectEnteredDelegate, value);
        }
    }
    public                event                            ObjectExitedHandler      ObjectExited
    {
        add
        {
            ObjectExitedDelegate = (ObjectExitedHandler)System.Delegate.Remove(ObjectExitedDelegate, value);
            ObjectExitedDelegate = (ObjectExitedHandler)System.Delegate.Combine(ObjectExitedDelegate, value);
        }
        remove
        {
            ObjectExitedDelegate = (ObjectExitedHandler)System.Delegate.Remove(ObjectExitedDelegate, value);
        }
    }
    public                event                            ObjectMovedHandler       ObjectMoved
    {
        add
        {
            ObjectMovedDelegate = (ObjectMovedHandler)System.Delegate.Remove(ObjectMovedDelegate, value);
            ObjectMovedDelegate = (ObjectMovedHandler)System.Delegate.Combine(ObjectMovedDelegate, value);
        }
        remove
        {
            ObjectMovedDelegate = (ObjectMovedHandler)System.Delegate.Remove(ObjectMovedDelegate, value);
        }
    }
    public                event                            UpdatedHandler           Updated
    {
        add
        {
            UpdatedDelegate = (UpdatedHandler)System.Delegate.Remove(UpdatedDelegate, value);
            UpdatedDelegate = (UpdatedHandler)System.Delegate.Combine(UpdatedDelegate, value);
        }
        remove
        {
            UpdatedDelegate = (UpdatedHandler)System.Delegate.Remove(UpdatedDelegate, value);
        }
    }
    /// <summary>
    /// ObjectSelected, ObjectDeselected and ObjectHidden each receive only the pointer event passed
    /// to their Raise method.
    /// </summary>
    public                event                            ObjectSelectedHandler    ObjectSelected
    {
        add
        {
            ObjectSelectedDelegate = (ObjectSelectedHandler)System.Delegate.Remove(ObjectSelectedDelegate, value);
            ObjectSelectedDelegate = (ObjectSelectedHandler)System.Delegate.Combine(ObjectSelectedDelegate, value);
        }
        remove
        {
            ObjectSelectedDelegate = (ObjectSelectedHandler)System.Delegate.Remove(ObjectSelectedDelegate, value);
        }
    }
    public                event                            ObjectDeselectedHandler  ObjectDeselected
    {
        add
        {
            ObjectDeselectedDelegate = (ObjectDeselectedHandler)System.Delegate.Remove(ObjectDeselectedDelegate, value);
            ObjectDeselectedDelegate = (ObjectDeselectedHandler)System.Delegate.Combine(ObjectDeselectedDelegate, value);
        }
        remove
        {
            ObjectDeselectedDelegate = (ObjectDeselectedHandler)System.Delegate.Remove(ObjectDeselectedDelegate, value);
        }
    }
    public                event                            ObjectHiddenHandler      ObjectHidden
    {
        add
        {
            ObjectHiddenDelegate = (ObjectHiddenHandler)System.Delegate.Remove(ObjectHiddenDelegate, value);
            ObjectHiddenDelegate = (ObjectHiddenHandler)System.Delegate.Combine(ObjectHiddenDelegate, value);
        }
        remove
        {
            ObjectHiddenDelegate = (ObjectHiddenHandler)System.Delegate.Remove(ObjectHiddenDelegate, value);
        }
    }
    public                event                            CharTypedHandler         CharacterTyped
    {
        add
        {
            CharacterTypedDelegate = (CharTypedHandler)System.Delegate.Remove(CharacterTypedDelegate, value);
            CharacterTypedDelegate = (CharTypedHandler)System.Delegate.Combine(CharacterTypedDelegate, value);
        }
        remove
        {
            CharacterTypedDelegate = (CharTypedHandler)System.Delegate.Remove(CharacterTypedDelegate, value);
        }
    }
    public                event                            MessageSentHandler       MessageSent
    {
        add
        {
            MessageSentDelegate = (MessageSentHandler)System.Delegate.Remove(MessageSentDelegate, value);
            MessageSentDelegate = (MessageSentHandler)System.Delegate.Combine(MessageSentDelegate, value);
        }
        remove
        {
            MessageSentDelegate = (MessageSentHandler)System.Delegate.Remove(MessageSentDelegate, value);
        }
    }
    
    /// <summary>
    /// Started and Stopped share the same handler type but keep separate lists, so subscribing to
    /// one does not subscribe to the other.
    /// </summary>
    public                event                            LifecycleHandler         Started
    {
        add
        {
            StartedDelegate = (LifecycleHandler)System.Delegate.Remove(StartedDelegate, value);
            StartedDelegate = (LifecycleHandler)System.Delegate.Combine(StartedDelegate, value);
        }
        remove
        {
            StartedDelegate = (LifecycleHandler)System.Delegate.Remove(StartedDelegate, value);
        }
    }
    public                event                            LifecycleHandler         Stopped
    {
        add
        {
            StoppedDelegate = (LifecycleHandler)System.Delegate.Remove(StoppedDelegate, value);
            StoppedDelegate = (LifecycleHandler)System.Delegate.Combine(StoppedDelegate, value);
        }
        remove
        {
            StoppedDelegate = (LifecycleHandler)System.Delegate.Remove(StoppedDelegate, value);
        }
    }

    /// <summary>
    /// Single shared instance; the constructor is protected, so other code uses Instance or a
    /// subclass.
    /// </summary>
    public static readonly ModuleHost Instance=new ModuleHost();
    
    protected ModuleHost()
    {
        // Because the state starts at zero, a first SetCurrentState call with Point.Zero raises no
        // StateChanged.
        CurrentState = Geometry.Point.Zero;
    }
    
    /// <summary>
    /// Replaces any previous module without detaching it. Passing null detaches nothing but leaves
    /// the host with no module, and the module-based calls then do nothing.
    /// </summary>
    public                 void                                                 AttachModule(InputComponentBase a)
    {
        HostModule = a;
        // A null module skips SetTarget, so the host keeps no module and passes nothing on.
        if(HostModule != null)
        {
            // Gives the module a reference back to this host. The host does not clear the target
            // of a module it replaces.
            HostModule.SetTarget(this);
        }
    }
    
    /// <summary>
    /// Returns false when no module is attached, as well as when the module does not handle the
    /// message.
    /// </summary>
    public                 bool                                                 TryHandleMessage(string a, KeyboardKind b)
    {
        // The && short-circuits, so ShouldOpenKeyboard is never called on a null module.
        return (HostModule != null && HostModule.ShouldOpenKeyboard(a, b));
    }
    
    public                 bool                                                 IsModuleActive()
    {
        // The same null guard applies here: with no module, capture is reported as inactive rather
        // than queried.
        return (HostModule != null && HostModule.IsCaptureActive());
    }
    
    /// <summary>
    /// Subscribers run synchronously in the order they subscribed. An exception in one handler goes
    /// to the caller and skips the handlers after it.
    /// </summary>
    public                 void                                                 RaiseStarted()
    {
        if(StartedDelegate != null)
        {
            StartedDelegate();
        }
    }
    
    public                 void                                                 RaiseStopped()
    {
        if(StoppedDelegate != null)
        {
            StoppedDelegate();
        }
    }
    
    /// <summary>
    /// The message string reaches subscribers as given, including null or empty values.
    /// </summary>
    public                 void                                                 RaiseMessage(string a)
    {
        if(MessageSentDelegate != null)
        {
            MessageSentDelegate(a);
        }
    }
    
    /// <summary>
    /// Forwards the frame time to the module. With no module attached, the call is dropped. It does
    /// not raise Updated; that is done only by RaiseUpdated.
    /// </summary>
    public                 void                                                 UpdateModule(float a)
    {
        if(HostModule != null)
        {
            HostModule.Update(a);
        }
    }
    
    /// <summary>
    /// StateChanged fires only when the value actually changes; setting the same point again is
    /// ignored.
    /// </summary>
    public                 void                                                 SetCurrentState(Geometry.Point a)
    {
        // The comparison uses Point's == operator on the stored and new values. Equal values
        // return early, before anything is stored or raised.
        if(CurrentState == a)
        {
            return;
        }
        // The new value is stored before subscribers are called, so a handler that calls
        // GetCurrentState reads the value it was given.
        CurrentState = a;
        if(StateChangedDelegate != null)
        {
            // Handlers receive only the new value. The previous state has already been overwritten
            // and is not passed on.
            StateChangedDelegate(a);
        }
    }
    
    /// <summary>
    /// Passes the pointer event and point to subscribers unchanged. With no subscribers, the event
    /// is dropped.
    /// </summary>
    public                 void                                                 RaiseObjectEntered(PointerEvent a, Geometry.Point b)
    {
        if(ObjectEnteredDelegate != null)
        {
            ObjectEnteredDelegate(a, b);
        }
    }
    
    public                 void                                                 RaiseObjectExited(PointerEvent a, Geometry.Point b)
    {
        if(ObjectExitedDelegate != null)
        {
            ObjectExitedDelegate(a, b);
        }
    }
    
    /// <summary>
    /// The third integer argument is passed on exactly as given; the host does not read or check
    /// it.
    /// </summary>
    public                 void                                                 RaiseObjectMoved(PointerEvent a, Geometry.Point b, int g)
    {
        if(ObjectMovedDelegate != null)
        {
            ObjectMovedDelegate(a, b, g);
        }
    }
    
    /// <summary>
    /// Separate from UpdateModule: calling one does not trigger the other in this class.
    /// </summary>
    public                 void                                                 RaiseUpdated(float a)
    {
        if(UpdatedDelegate != null)
        {
            UpdatedDelegate(a);
        }
    }
    
    public                 void                                                 RaiseObjectSelected(PointerEvent a)
    {
        if(ObjectSelectedDelegate != null)
        {
            ObjectSelectedDelegate(a);
        }
    }
    
    public                 void                                                 RaiseObjectDeselected(PointerEvent a)
    {
        if(ObjectDeselectedDelegate != null)
        {
            ObjectDeselectedDelegate(a);
        }
    }
    
    /// <summary>
    /// With no subscribers, a hidden notification is dropped without error, as with every other
    /// Raise method here.
    /// </summary>
    public                 void                                                 RaiseObjectHidden(PointerEvent a)
    {
        if(ObjectHiddenDelegate != null)
        {
            ObjectHiddenDelegate(a);
        }
    }
    
    /// <summary>
    /// Sends one character per call, so typed text reaches subscribers one character at a time in
    /// call order.
    /// </summary>
    public                 void                                                 RaiseCharacterTyped(char a)
    {
        if(CharacterTypedDelegate != null)
        {
            CharacterTypedDelegate(a);
        }
    }
}
}
