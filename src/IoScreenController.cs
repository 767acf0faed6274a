/*
 * Keeps a scrolling window over the I/O signals that the controller's I/O system returns for a
 * chosen category, and raises a model-updated event whenever the window, the selection, a watched
 * signal value, or the controller mode or state changes. SelectCategory loads the full list,
 * GetSignalsToView copies the slice from TopSignal onward into the view list, and value-change
 * subscriptions are kept only on that slice. Subscribe and unsubscribe requests go through queues
 * that thread-pool workers drain. Navigate moves the selected line and the window: single-line
 * steps swap one signal in and out of the view, while page, home, end and shift steps rebuild the
 * whole view and its subscriptions. The selection queries combine a signal's type, quality, access
 * level and blocked flag with the controller's mode and state to decide what the user may change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Resources;

using RobController = DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller;
using RobIOSignal = DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem.IOSignal;
using RobIOSignalType = DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem.IOSignalType;
using RobIOFilterType = DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem.IOFilterType;
using RobIOSignalAccessLevel = DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem.Internal.RobIOSignalAccessLevel;
using RobIOSignalValueQuality = DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem.Internal.RobIOSignalValueQuality;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.IO
{
    public class IoScreenController
    {
        /// <summary>
        /// Full list for the current category, replaced as a whole by SelectCategory; _selectedLine
        /// and TopSignal index into this list, not into the view.
        /// </summary>
        private IList<RobIOSignal> _signalsFromIOSystem = new List<RobIOSignal>();
        /// <summary>
        /// Slice of _signalsFromIOSystem currently shown; it also serves as its own lock when
        /// GetSignalsToView and the Navigate helpers rebuild it.
        /// </summary>
        private List<RobIOSignal> _signalsInView = new List<RobIOSignal>();
        /// <summary>
        /// Signals waiting for a worker to attach the ValueChanged handler; its lock also guards
        /// _addSubRunning.
        /// </summary>
        private Queue<RobIOSignal> _subscribeQueue = new Queue<RobIOSignal>();
        /// <summary>
        /// Signals whose ValueChanged handler is attached right now; every Add and Remove happens
        /// under its lock after an IndexOf check, so a handler is never attached twice.
        /// </summary>
        private List<RobIOSignal> _subscribedList = new List<RobIOSignal>();
        /// <summary>
        /// Signals waiting for a worker to detach the handler; its lock also guards
        /// _unsubAllRunning.
        /// </summary>
        private Queue<RobIOSignal> _unsubscribeQueue = new Queue<RobIOSignal>();
        /// <summary>
        /// Guards the event accessors and the GetFirstSignal, GetLastSignal and GetSelectedSignal
        /// reads.
        /// </summary>
        private object _lockObject = new object();
        /// <summary>
        /// Stays -1 until SetVisibleLines with a positive count, a category change, Home or
        /// SetSelectedLine sets it; -1 means no selection for GetSelectedSignal.
        /// </summary>
        private int _selectedLine = -1;
        /// <summary>
        /// True while a worker drains _unsubscribeQueue, so at most one such worker runs; the
        /// worker clears it when it finds the queue empty.
        /// </summary>
        private bool _unsubAllRunning = false;
        /// <summary>
        /// Same role as _unsubAllRunning, for _subscribeQueue.
        /// </summary>
        private bool _addSubRunning = false;
        private RobController _controller;
        /// <summary>
        /// Mode and state hold their default values until the first controller event arrives.
        /// </summary>
        private ControllerMode _controllerMode;
        private ControllerState _controllerState;
        private Resources.Resources _resources;
        /// <summary>
        /// Set only after the constructor has attached all handlers; the mode and state handlers
        /// check it before raising ModelUpdated.
        /// </summary>
        private bool init = false;

        // Text constants
        private string _simulateText = string.Empty;
        /// <summary>
        /// Each text field caches a resource string. Empty means not loaded, so the matching getter
        /// fetches it again; Instance_LanguageChanged empties these caches so they reload in the
        /// new language.
        /// </summary>
        private string _invalidSignalText = string.Empty;
        private string _headerNameText = string.Empty;
        private string _headerValueText = string.Empty;
        private string _headerTypeText = string.Empty;
        private string _noSignalsText = string.Empty;
        private string _viewText = string.Empty;

        /// <summary>
        /// Backing delegate for ModelUpdated; FireModelUpdated copies it before invoking.
        /// </summary>
        private event EventHandler _modelUpdated;

        /// <summary>
        /// Hooks controller mode, controller state and language events, but loads no signals: the
        /// view stays empty until SelectCategory and SetVisibleLines are called.
        /// </summary>
        public IoScreenController(RobController controller) 
        {
            this._controller = controller;
            this._controller.ModeChanged += new Handler<RobController, ControllerMode, AutoConditionRequest[]>(_controller_ModeChanged);
            this._controller.StateChanged += new Handler<RobController, ControllerState>(_controller_StateChanged);
            ResourceManager.Instance.LanguageChanged += new Handler<ResourceManager, Language>(Instance_LanguageChanged);
            init = true;
        }


        /// <summary>
        /// Index in the full list of the first visible row; Navigate clamps it to the range 0 to
        /// Count - VisibleSignals.
        /// </summary>
        public int TopSignal { get; private set; }
        /// <summary>
        /// Number of rows the view holds; only SetVisibleLines changes it.
        /// </summary>
        public int VisibleSignals { get; private set; }


        /// <summary>
        /// Subscribe to events on model change.
        /// </summary>
        public event EventHandler ModelUpdated 
        {
            add {
                lock (this._lockObject) 
                {
                    // Adding and removing handlers happens under the same lock, so the null check
                    // in remove sees a consistent delegate.
                    this._modelUpdated += value;
                }
            }
            remove 
            {
                lock (this._lockObject) 
                {
                    this._modelUpdated -= value;
                    // Once the last listener is gone, every subscribed signal is queued for
                    // detaching, so no signal handlers stay attached with nobody to notify.
                    if (this._modelUpdated == null) 
                    {
                        this.UnsubscribeAllSignals();
                    }
                }
            }
        }

        public IList<DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem.IOSignal> Signals
        {
            // Returns a copy so callers can enumerate it while Navigate or the workers change the
            // view list.
            get { return _signalsInView.ToList();  }
        }

        /// <summary>
        /// Rebuilds the view from TopSignal for VisibleSignals rows and skips indexes past the end,
        /// so near the end the view is shorter. Example: 10 signals, TopSignal 8, VisibleSignals 5
        /// gives indexes 8 and 9 only.
        /// </summary>
        private void GetSignalsToView()
        {
            lock (_signalsInView) 
            {
                _signalsInView.Clear();

                for (int i = this.TopSignal; i < (this.TopSignal + this.VisibleSignals); i++)
                {
                    if (i <= (_signalsFromIOSystem.Count - 1))
                    {
                        _signalsInView.Add(_signalsFromIOSystem[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Works in two phases: queue every subscribed signal for detaching, then start a drain
        /// worker unless one is already running.
        /// </summary>
        private void UnsubscribeAllSignals() 
        {
            lock (_unsubscribeQueue) 
            {
                lock (_subscribedList) 
                {
                    foreach (RobIOSignal signal in _subscribedList) 
                    {
                        signal.SetSubscriptionInProgress(false);
                        // Repeated calls before the worker catches up would otherwise queue the
                        // same signal several times.
                        if (!_unsubscribeQueue.Contains(signal)) 
                        {
                            _unsubscribeQueue.Enqueue(signal);
                        }      
                    }
                }
            }
            
            // The flag is tested and set in one lock, so only one worker starts; if one is already
            // running it picks up the newly queued entries.
            lock (_unsubscribeQueue) 
            {
                if (_unsubAllRunning) 
                {
                    return;
                }
                _unsubAllRunning = true;
            }

            System.Threading.ThreadPool.QueueUserWorkItem((e) => 
            {
                while (true) 
                {
                    RobIOSignal signal = null;
                    lock (_unsubscribeQueue) 
                    {
                        if (_unsubscribeQueue.Count > 0) 
                        {
                            signal = _unsubscribeQueue.Dequeue();
                        }
                        // The flag is cleared under the same lock as the empty check, so a caller
                        // that has just enqueued either sees the running worker, which will
                        // dequeue its entry, or sees the flag clear and starts a new worker.
                        if (signal == null) 
                        {
                            _unsubAllRunning = false;
                        }
                    }

                    if (signal == null) 
                    {
                        return;
                    }

                    // Called outside the queue lock, so enqueuing threads are not blocked while
                    // the handler is detached.
                    UnsubscribeSignal(signal);
                }                
            });            
        }

        /// <summary>
        /// Detaches only signals found in _subscribedList, so null, never-subscribed or
        /// already-removed signals are ignored.
        /// </summary>
        private void UnsubscribeSignal(DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem.IOSignal ioSignal) 
        {
            if (ioSignal == null) 
            {
                return;
            }

            lock (_subscribedList) 
            {
                if (_subscribedList.IndexOf(ioSignal) != -1) 
                {
                    // A new delegate for the same method and target compares equal to the one
                    // added in SubscribeSignal, so this removes that handler.
                    ioSignal.ValueChanged -= new Handler<RobIOSignal, double>(ValueChanged);
                    _subscribedList.Remove(ioSignal);
                }
            }
        }

        /// <summary>
        /// Marks every visible signal as in progress and queues it, then starts a drain worker
        /// unless one is running. Duplicate queue entries do no harm because SubscribeSignal skips
        /// signals already in _subscribedList.
        /// </summary>
        private void AddSubscriptionToSignalsInView() 
        {
            lock (_signalsInView) 
            {
                lock (_subscribeQueue) 
                {
                    foreach (RobIOSignal signal in _signalsInView) 
                    {
                        signal.SetSubscriptionInProgress(true);
                        _subscribeQueue.Enqueue(signal);
                    }
                }
            }
            
            // Same single-worker handshake as in UnsubscribeAllSignals, here on _subscribeQueue
            // and _addSubRunning.
            lock (_subscribeQueue) 
            {
                if (_addSubRunning) 
                {
                    return;
                }
                _addSubRunning = true;
            }

            System.Threading.ThreadPool.QueueUserWorkItem((e) => 
            {
                while (true) 
                {
                    RobIOSignal signal = null;
                    lock (_subscribeQueue) 
                    {
                        if (_subscribeQueue.Count > 0) 
                        {
                            signal = _subscribeQueue.Dequeue();
                        }
                        if (signal == null) 
                        {
                            // Cleared under the queue lock for the same reason as
                            // _unsubAllRunning.
                            _addSubRunning = false;
                        }
                    }

                    if (signal == null) 
                    {
                        return;
                    }

                    // a signal still queued for unsubscription would otherwise lose this subscription
                    System.Threading.SpinWait.SpinUntil(() => !_unsubAllRunning);
                    SubscribeSignal(signal);
                }                
            });
        }

        /// <summary>
        /// Attaches the handler at most once per signal; the IndexOf check and the Add run under
        /// one lock.
        /// </summary>
        private void SubscribeSignal(DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem.IOSignal ioSignal) 
        {
            if (ioSignal == null) 
            {
                return;
            }

            lock (_subscribedList) 
            {
                if (_subscribedList.IndexOf(ioSignal) == -1) 
                {
                    ioSignal.ValueChanged += new Handler<RobIOSignal, double>(ValueChanged);
                    _subscribedList.Add(ioSignal);
                }
            }
        }

        /// <summary>
        /// The new value is not used; any change on any subscribed signal refreshes the whole
        /// model.
        /// </summary>
        private void ValueChanged(DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem.IOSignal sender, double value) 
        {
            FireModelUpdated();
        }

        private void FireModelUpdated() 
        {                        
            // Copying the delegate means a concurrent remove cannot make it null between the check
            // and the call. Handlers run on whichever thread calls this, which can be a signal,
            // controller or worker thread.
            EventHandler modelUpdated = this._modelUpdated;
            if (modelUpdated != null) 
            {
                modelUpdated(this, new EventArgs());
            }
        }

        /// <summary>
        /// Moves the selection and window for one key action, clamps both to the list, updates the
        /// view and subscriptions, then raises ModelUpdated.
        /// </summary>
        public void Navigate(NavigationDirection direction) 
        {                 
            // Nothing happens while the view is empty, for example before a category is loaded or
            // when VisibleSignals is 0.
            if (_signalsInView == null || _signalsInView.Count == 0) 
            {
                return;
            }

            switch (direction) 
            {
                case NavigationDirection.Up:
                    _selectedLine--;
                    break;
                case NavigationDirection.Down:
                    _selectedLine++;
                    break;
                case NavigationDirection.ScrollPageDown:
                    // Page moves shift the selection and the window by the same amount, so the
                    // selection keeps its row on screen unless clamping moves it.
                    _selectedLine += this.VisibleSignals;
                    this.TopSignal += this.VisibleSignals;
                    break;
                case NavigationDirection.ScrollPageUp:
                    _selectedLine -= this.VisibleSignals;                    
                    this.TopSignal -= this.VisibleSignals;
                    break;
                case NavigationDirection.End:
                    _selectedLine = (_signalsFromIOSystem.Count - 1);
                    // Can be negative when the list is shorter than the window; the clamp below
                    // raises it to 0.
                    this.TopSignal = (_signalsFromIOSystem.Count - this.VisibleSignals);
                    break;
                case NavigationDirection.Home:
                    _selectedLine = 0;
                    this.TopSignal = 0;
                    break;
                case NavigationDirection.ShiftRight:
                    // The signal found becomes the first visible row.
                    _selectedLine = this.NavigateShiftRight();
                    this.TopSignal = _selectedLine;
                    break;
                case NavigationDirection.ShiftLeft:
                    _selectedLine = this.NavigateShiftLeft();
                    this.TopSignal = _selectedLine;
                    break;
                default:
                    return;
            }

            // With an empty list the selection is left as it is, because there is no valid last
            // index.
            if (_selectedLine > (_signalsFromIOSystem.Count - 1)) 
            {
                if (_signalsFromIOSystem.Count > 0) 
                {
                    _selectedLine = (_signalsFromIOSystem.Count - 1);
                }
            } 
            else if (_selectedLine < 0) 
            {
                _selectedLine = 0;
            }
            
            // Example: 20 signals and 8 rows give a largest TopSignal of 12; with 5 signals and 8
            // rows this gives -3, which the next check turns into 0.
            if (this.TopSignal > (_signalsFromIOSystem.Count - this.VisibleSignals)) 
            {
                this.TopSignal = (_signalsFromIOSystem.Count - this.VisibleSignals);
            }

            if (this.TopSignal < 0) 
            {
                this.TopSignal = 0;
            }

            if (direction == NavigationDirection.Down || direction == NavigationDirection.Up) 
            {
                if (_selectedLine < this.TopSignal || _selectedLine > this.TopSignal + this.VisibleSignals - 1) 
                {
                    if (direction == NavigationDirection.Down) 
                    {
                        this.TopSignal += 1;
                    } 
                    else if (direction == NavigationDirection.Up) 
                    {
                        this.TopSignal -= 1;
                    }   
                    
                    // The view is non-empty here, so the list has entries and the clamped
                    // _selectedLine is a valid index.
                    RobIOSignal signal = _signalsFromIOSystem[_selectedLine];
                    int signalIndex = _signalsInView.IndexOf(signal);
                    // When clamping at the end keeps the selection on an already visible signal,
                    // no swap is made.
                    if (signalIndex == -1) 
                    {
                        this.UpdateSubscription(signal, direction);
                    }
                }
            }
            else 
            {
                // Pending subscriptions from the old window are dropped first. Otherwise a worker
                // could attach them after UnsubscribeAllSignals has queued them for removal. The
                // view is then rebuilt and subscribed again, in that order.
                lock (_subscribeQueue) 
                {
                    _subscribeQueue.Clear();
                }
                this.UnsubscribeAllSignals();
                this.GetSignalsToView();
                this.AddSubscriptionToSignalsInView();
            }

            // On the Up and Down swap path, UpdateSubscription has already raised the event once,
            // so listeners get two notifications.
            FireModelUpdated();
        }
       
        /// <summary>
        /// Swaps one signal into the view at the edge the selection moved past; other directions
        /// only raise the event.
        /// </summary>
        private void UpdateSubscription(RobIOSignal ioSignal, NavigationDirection direction) 
        {
            switch (direction) 
            {
                case NavigationDirection.Up:
                    this.NavigateUp(ioSignal);
                    break;
                case NavigationDirection.Down:
                    this.NavigateDown(ioSignal);
                    break;
            }
            
            FireModelUpdated();
        }

        /// <summary>
        /// Drops the bottom visible signal and puts the new one at the top. Detaching the old
        /// handler and attaching the new one run as separate thread-pool items, so they may finish
        /// in either order.
        /// </summary>
        private void NavigateUp(RobIOSignal ioSignal) 
        {
            // Null when the view is empty; Remove(null) and UnsubscribeSignal(null) then do
            // nothing.
            RobIOSignal oldIoSignal = this.GetLastSignal();

            System.Threading.ThreadPool.QueueUserWorkItem((e) => 
            {
                this.UnsubscribeSignal(oldIoSignal);
            });

            lock (_signalsInView) 
            {
                _signalsInView.Remove(oldIoSignal);
                _signalsInView.Insert(0, ioSignal);
            }    
            
            System.Threading.ThreadPool.QueueUserWorkItem((e) => 
            {                
                this.SubscribeSignal(ioSignal);
            });
        }

        /// <summary>
        /// Mirror of NavigateUp: drops the top visible signal and appends the new one at the
        /// bottom.
        /// </summary>
        private void NavigateDown(RobIOSignal ioSignal) 
        {
            RobIOSignal oldIoSignal = this.GetFirstSignal();

            System.Threading.ThreadPool.QueueUserWorkItem((e) => 
            {                
                this.UnsubscribeSignal(oldIoSignal);                                
            });

            lock (_signalsInView) 
            {
                _signalsInView.Remove(oldIoSignal);
                _signalsInView.Add(ioSignal);
            }

            System.Threading.ThreadPool.QueueUserWorkItem((e) => 
            {
                this.SubscribeSignal(ioSignal);
            });            
        }

        private int NavigateShiftRight() 
        {                
            int newSelectedline = _selectedLine;                    
            string signalName = this.GetSelectedSignalName();

            // With no selection or an empty name the line is returned unchanged.
            if (!string.IsNullOrEmpty(signalName)) 
            {
                char first = signalName.ToLower()[0];

                while (newSelectedline < _signalsFromIOSystem.Count - 1) 
                {                        
                    string line = _signalsFromIOSystem[++newSelectedline].Name;
                    if (!string.IsNullOrEmpty(line) && first != line.ToLower()[0]) 
                    {
                        break;
                    }
                }                    
            }

            return newSelectedline;
        }

        private int NavigateShiftLeft() 
        {                
            int newSelectedline = _selectedLine;                    
            string signalName = this.GetSelectedSignalName();

            if (!string.IsNullOrEmpty(signalName)) 
            {
                char first = signalName.ToLower()[0];

                while (newSelectedline > 0) 
                {                        
                    string line = _signalsFromIOSystem[--newSelectedline].Name;
                    if (!string.IsNullOrEmpty(line) && first != line.ToLower()[0]) 
                    {
                        break;
                    }
                }                    
            }

            return newSelectedline;
        }

        /// <summary>
        /// Null when the view is empty.
        /// </summary>
        private RobIOSignal GetFirstSignal() 
        {
            lock (_lockObject) 
            {
                if (_signalsInView.Count == 0) 
                {
                    return null;
                }
                return _signalsInView[0];
            }
        }

        private RobIOSignal GetLastSignal() 
        {
            lock (_lockObject) 
            {
                if (_signalsInView.Count == 0) 
                {
                    return null;
                }
                return _signalsInView[_signalsInView.Count - 1];
            }
        }

        /// <summary>
        /// Null when _selectedLine is out of range, including the initial -1.
        /// </summary>
        private RobIOSignal GetSelectedSignal() 
        {
            lock (_lockObject) 
            {
                if (_selectedLine >= 0 && _selectedLine <= _signalsFromIOSystem.Count - 1) 
                {
                    return _signalsFromIOSystem[_selectedLine];
                }
                return null;
            }
        }



        /// <summary>
        /// Undefined when nothing is selected.
        /// </summary>
        public RobIOSignalType SelectedSignalType 
        {
            get
            {
                RobIOSignal signal = this.GetSelectedSignal();
                if (signal != null) 
                {
                    return signal.Type;
                }
                return RobIOSignalType.Undefined;
            }
        }


        public int SelectedLine
        {
            get { return _selectedLine; }
        }

        /// <summary>
        /// An unchanged count is a no-op. Otherwise it detaches everything and resets the window
        /// and selection to the top when the count is positive; with 0 rows the view becomes empty
        /// and positions stay as they were.
        /// </summary>
        public void SetVisibleLines(int value)
        {
            if (this.VisibleSignals == value) 
            {
                return;
            }
            
            this.UnsubscribeAllSignals();
            this.VisibleSignals = value;            
            if (value > 0) 
            {
                this.TopSignal = 0;
                _selectedLine = 0;
            }
            
            this.GetSignalsToView();
            this.AddSubscriptionToSignalsInView();
            FireModelUpdated();
        }

        /// <summary>
        /// Size of the full category list, not of the view.
        /// </summary>
        public int TotalSignalsCounts
        {
            get
            {
                return _signalsFromIOSystem.Count;
            }            
        }

        /// <summary>
        /// Writes through the signal's Value setter, so a signal must be selected.
        /// </summary>
        internal void SetSelectedSignal(double value)
        {
            RobIOSignal signal = this.GetSelectedSignal();
            signal.Value = value;
            FireModelUpdated();
        }

        /// <summary>
        /// Also requires a selected signal.
        /// </summary>
        internal void SetSelectedSignalBlocked(bool value)
        {
            RobIOSignal signal = this.GetSelectedSignal();
            signal.Blocked = value;
            FireModelUpdated();
        }

        /// <summary>
        /// False when nothing is selected.
        /// </summary>
        internal bool IsSelectedSignalBlocked()
        {
            RobIOSignal signal = this.GetSelectedSignal();
            if (signal == null) 
            {
                return false;
            }
            return signal.Blocked;
        }

        /// <summary>
        /// Not settable while motors are on or the signal is restricted. An input is settable only
        /// while blocked: an unblocked digital input returns false and a blocked one returns true.
        /// </summary>
        internal bool IsSelectedSignalSettable()
        {
            RobIOSignal signal = this.GetSelectedSignal();
            if (this._controllerState.Equals(ControllerState.MotorsOn)) 
            {
                return false;
            }
            if (this.IsSelectedSignalRestricted())
            {
                return false;
            }
            if ((signal.Type & RobIOSignalType.Input) == RobIOSignalType.Input && !signal.Blocked) 
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Restricted while motors are on, when the value quality is not Ok, when the access level
        /// ranks below ReadOnly, or in Auto mode when the access level lacks the Auto flag.
        /// AccessLevel is used both as an ordered value and as a flag set.
        /// </summary>
        public bool IsSelectedSignalRestricted() 
        {
            if (this._controllerState.Equals(ControllerState.MotorsOn)) 
            {
                return true;
            }
            RobIOSignal signal = this.GetSelectedSignal();            
            if (signal.Quality != RobIOSignalValueQuality.Ok) 
            {
                return true;
            }
            if (signal.AccessLevel < RobIOSignalAccessLevel.ReadOnly) 
            {
                return true;    
            }
            if (this._controllerMode == ControllerMode.Auto && (signal.AccessLevel & RobIOSignalAccessLevel.Auto) != RobIOSignalAccessLevel.Auto) 
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Requires a selected signal, because Quality is read without a null check.
        /// </summary>
        internal bool IsSelectedSignalQualityGood() 
        {
            RobIOSignal signal = this.GetSelectedSignal();            
            return signal.Quality == RobIOSignalValueQuality.Ok;
        }

        internal bool IsThereASelectedSignal() 
        {
            return this.GetSelectedSignal() != null;
        }

        /// <summary>
        /// Bit test on SelectedSignalType; the other Is...Signal type checks below work the same
        /// way.
        /// </summary>
        internal bool IsSelectedSignalDigital() 
        {
            return (this.SelectedSignalType & RobIOSignalType.Digital) > 0;
        }

        internal bool IsSelectedSignalAnalog() 
        {
            return (this.SelectedSignalType & RobIOSignalType.Analog) > 0;         
        }

        internal bool IsSelectedSignalGroup() 
        {
            return (this.SelectedSignalType & RobIOSignalType.Group) > 0; 
        }

        internal bool IsSelectedSignalOutput() 
        {
            return (this.SelectedSignalType & RobIOSignalType.Output) > 0;
        }

        /// <summary>
        /// NaN stands for no selection.
        /// </summary>
        internal double GetSelectedSignalValue()         
        {
            RobIOSignal signal = this.GetSelectedSignal();
            if (signal != null) 
            {
                return signal.Value;
            }
            return Double.NaN;
        }

        internal string GetSelectedSignalName() 
        {
            RobIOSignal signal = this.GetSelectedSignal();
            if (signal != null) 
            {
                return signal.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Maps the screen's selection to an I/O filter, reloads the list, and rebuilds the view
        /// and its subscriptions. AllSignals and SimulatedSignals both use the Undefined filter;
        /// simulated signals differ only by the two extra true arguments to GetSignals.
        /// </summary>
        internal void SelectCategory(IoSelection ioSelection) 
        {
            RobIOFilterType robIoSelectionType = RobIOFilterType.Undefined;
            switch (ioSelection) 
            {
                case IoSelection.MostCommon:
                    robIoSelectionType = RobIOFilterType.MostCommon;
                    break;
                case IoSelection.AllSignals:
                    robIoSelectionType = RobIOFilterType.Undefined;
                    break;
                case IoSelection.DigitalInputs:
                    robIoSelectionType = RobIOFilterType.DigitalInput;
                    break;
                case IoSelection.DigitalOutputs:
                    robIoSelectionType = RobIOFilterType.DigitalOutput;
                    break;
                case IoSelection.AnalogInputs:
                    robIoSelectionType = RobIOFilterType.AnalogInput;
                    break;
                case IoSelection.AnalogOutputs:
                    robIoSelectionType = RobIOFilterType.AnalogOutput;
                    break;
                case IoSelection.GroupsInput:
                    robIoSelectionType = RobIOFilterType.GroupInput;
                    break;
                case IoSelection.GroupsOutput:
                    robIoSelectionType = RobIOFilterType.GroupOutput;
                    break;
                case IoSelection.SafetySignals:
                    robIoSelectionType = RobIOFilterType.SafetyStates;
                    break;
                case IoSelection.SimulatedSignals:
                    robIoSelectionType = RobIOFilterType.Undefined;
                    break;
                default:
                    break;
            }

            // Same order as the rebuild in Navigate: drop pending subscriptions, detach
            // everything, then swap the list.
            lock (_subscribeQueue) 
            {
                _subscribeQueue.Clear();
            }
            this.UnsubscribeAllSignals();

            // Position resets only when the category changes; reloading the same category keeps
            // TopSignal and the selection.
            if (this.IoSelection != ioSelection) 
            {
                _selectedLine = 0;
                this.TopSignal = 0;
            }

            IList<RobIOSignal> signals;
            if (ioSelection == IoSelection.SimulatedSignals) 
            {
                signals = _controller.IOSystem.GetSignals(robIoSelectionType, true, true);
            }
            else 
            {
                signals = _controller.IOSystem.GetSignals(robIoSelectionType);
            }
            _signalsFromIOSystem = signals;

            this.GetSignalsToView();
            this.AddSubscriptionToSignalsInView();
            // Stored after the rebuild, so the comparison above still sees the previous category.
            this.IoSelection = ioSelection;
            this.FireModelUpdated();

        }

        /// <summary>
        /// Only digital signals toggle: 0 becomes 1 and any other value, for example 1, becomes 0.
        /// </summary>
        internal void ToggleDigitalValue()
        {
            RobIOSignal signal = this.GetSelectedSignal();
           
            if ((signal.Type & RobIOSignalType.Digital) == RobIOSignalType.Digital) 
            {
                if (this.GetSelectedSignalValue() == 0) 
                {
                    SetSelectedSignal(1);
                } 
                else 
                {
                    SetSelectedSignal(0);
                }                
            }            
        }             

        /// <summary>
        /// Reads the bound from the selected signal, which must exist; the max getter below does
        /// the same.
        /// </summary>
        internal double GetSelectedSignalMinValue()
        {
            RobIOSignal signal = this.GetSelectedSignal();
            return signal.ReadSignalMinValue();
        }

        internal double GetSelectedSignalMaxValue()
        {
            RobIOSignal signal = this.GetSelectedSignal();
            return signal.ReadSignalMaxValue();
        }

        /// <summary>
        /// Until this is called, every text getter returns its cache or an empty string.
        /// </summary>
        public void SetResources(Resources.Resources resources) 
        {
            _resources = resources;
        }

        internal DRAVEVIO.Robotics.Paint.Resources.Resources Resources
        {
            get { return _resources; }
        }

        public IoSelection IoSelection
        {
            get;
            private set;
        }

        #region Texts

        /// <summary>
        /// Loads on first use and caches; the other cached text getters below follow the same
        /// pattern.
        /// </summary>
        internal string GetSimulateText() 
        {
            if (string.IsNullOrEmpty(_simulateText) && _resources != null) 
            {
                _simulateText = _resources.GetString("SimulateText");
            }
            return _simulateText;
        }

        internal string GetInvalidSignalText() 
        {
            if (string.IsNullOrEmpty(_invalidSignalText) && _resources != null) 
            {
                _invalidSignalText = _resources.GetString("InvalidSignalText");
            }
            return _invalidSignalText;
        }

        internal string GetHeaderNameText() 
        {
            if (string.IsNullOrEmpty(_headerNameText) && _resources != null) 
            {
                _headerNameText = _resources.GetString("HeaderName");
            }
            return _headerNameText;
        }

        internal string GetHeaderValueText() 
        {
            if (string.IsNullOrEmpty(_headerValueText) && _resources != null) 
            {
                _headerValueText = _resources.GetString("HeaderValue");
            }
            return _headerValueText;
        }

        internal string GetHeaderTypeText() 
        {
            if (string.IsNullOrEmpty(_headerTypeText) && _resources != null) 
            {
                _headerTypeText = _resources.GetString("HeaderType");
            }
            return _headerTypeText;
        }

        internal string GetViewText() 
        {
            if (string.IsNullOrEmpty(_viewText) && _resources != null) 
            {
                _viewText = _resources.GetString("View");
            }
            return _viewText;
        }

        /// <summary>
        /// Not cached: rebuilt on each call. If the text contains {0}, the localized name of the
        /// current category is inserted, looked up with the enum name as key, for example
        /// DigitalInputs.
        /// </summary>
        internal string GetNoSignalsText() 
        {
            if (_resources != null) 
            {
                _noSignalsText = _resources.GetString("ViewHasNoIoSignals");
                if (_noSignalsText.IndexOf("{0}") != -1) 
                {
                    _noSignalsText = string.Format(_noSignalsText, this._resources.GetString(this.IoSelection.ToString()));
                }
            }
            return _noSignalsText;
        }

        /// <summary>
        /// Uses the enum name of IoSelection as the resource key.
        /// </summary>
        internal string GetIoSelectionText() 
        {
            if (_resources != null) 
            {
                return _resources.GetString(this.IoSelection.ToString());
            }
            return string.Empty;
        }

        internal string GetSelectionIndicatorText() 
        {
            if (this.TotalSignalsCounts > 0) 
            {
                return string.Format("{0} / {1}", this.SelectedLine + 1, this.TotalSignalsCounts);
            }
            return string.Empty;
        }

        #endregion

        /// <summary>
        /// Sets the index as given, without clamping it or moving TopSignal and the view.
        /// </summary>
        internal void SetSelectedLine(int index) 
        {
            _selectedLine = index;
            FireModelUpdated();
        }

        #region handlers

        /// <summary>
        /// Stores the mode for IsSelectedSignalRestricted and refreshes listeners once construction
        /// is done.
        /// </summary>
        void  _controller_ModeChanged(RobController sender, ControllerMode value1, AutoConditionRequest[] value2)         
        {
            _controllerMode = value1;
            if (init)
                FireModelUpdated();
        }

        /// <summary>
        /// Stores the state checked against MotorsOn in the settable and restricted queries.
        /// </summary>
        void _controller_StateChanged(RobController sender, ControllerState value)         
        {
            _controllerState = value;
            if (init)
                FireModelUpdated();
        }

        /// <summary>
        /// Empties the cached texts so each getter reloads it; _noSignalsText needs no reset
        /// because its getter rebuilds it every time.
        /// </summary>
        void Instance_LanguageChanged(ResourceManager sender, Language value)
        {
            _simulateText = string.Empty;
            _invalidSignalText = string.Empty;
            _headerNameText = string.Empty;
            _headerValueText = string.Empty;
            _headerTypeText = string.Empty;
            _viewText = string.Empty;
        }
        #endregion
    }
}
