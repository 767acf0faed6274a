// Stand-in for the IRC5 controller's IO system (DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem), a device:
// buses, their units and the IO signals, held in memory.
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem.Internal;

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem.Internal
{
	[System.Flags]
	public enum RobIOSignalAccessLevel
	{
		None = 0,
		ReadOnly = 1,
		Auto = 2
	}

	public enum RobIOSignalValueQuality
	{
		Ok,
		Good = Ok,
		Bad
	}
}

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem
{
	[System.Flags]
	public enum IOSignalType
	{
		Undefined = 0,
		Input = 1,
		Output = 2,
		Digital = 4,
		Analog = 8,
		Group = 16,
		DigitalInput = Digital | Input,
		DigitalOutput = Digital | Output,
		AnalogInput = Analog | Input,
		AnalogOutput = Analog | Output,
		GroupInput = Group | Input,
		GroupOutput = Group | Output
	}

	public enum IOFilterType
	{
		Undefined,
		MostCommon,
		DigitalInput,
		DigitalOutput,
		AnalogInput,
		AnalogOutput,
		GroupInput,
		GroupOutput,
		SafetyStates
	}

	public enum RobIOUnitLogicalState
	{
		Activated,
		Deactivated
	}

	public enum RobIOUnitPhysicalState
	{
		Running,
		Inible,
		Inhibited,
		Removed,
		NotPresent,
		NotPresentBeenPresent,
		SettingParameters,
		SimulatedInputAndOutput,
		NotPresentChangedId
	}

	public class IOSystem
	{
		private readonly List<Bus> _buses = new List<Bus>();
		private readonly List<IOSignal> _signals = new List<IOSignal>();

		public List<Bus> Buses
		{
			get { return _buses; }
		}

		internal List<IOSignal> Signals
		{
			get { return _signals; }
		}

		/// <summary>
		/// The signals of that kind (Undefined: all), sorted by name.
		/// </summary>
		public IList<IOSignal> GetSignals(IOFilterType filter)
		{
			return _signals.Where(signal => signal.IsOfKind(filter)).OrderBy(signal => signal.Name).ToList();
		}

		/// <summary>
		/// As <see cref="GetSignals(IOFilterType)"/>; with either flag only the simulated (blocked) signals.
		/// </summary>
		public IList<IOSignal> GetSignals(IOFilterType filter, bool simulated, bool blocked)
		{
			return GetSignals(filter).Where(signal => signal.Blocked || !(simulated || blocked)).ToList();
		}
	}

	/// <summary>
	/// What a bus and a unit share: a name, a logical and a physical state, and Changed when a state is set.
	/// </summary>
	public abstract class IOUnitStates<T> where T : IOUnitStates<T>
	{
		private RobIOUnitLogicalState _logicalState;
		private RobIOUnitPhysicalState _physicalState;

		protected IOUnitStates(string name)
		{
			Name = name;
		}

		/// <summary>
		/// Raised when a state is set.
		/// </summary>
		public event Handler<T> Changed;

		public string Name { get; private set; }

		public RobIOUnitLogicalState LogicalState
		{
			get { return _logicalState; }
			set
			{
				_logicalState = value;
				Changed?.Invoke((T)this);
			}
		}

		public RobIOUnitPhysicalState PhysicalState
		{
			get { return _physicalState; }
			set
			{
				_physicalState = value;
				Changed?.Invoke((T)this);
			}
		}
	}

	public class Bus : IOUnitStates<Bus>
	{
		private readonly List<Unit> _units = new List<Unit>();

		public Bus(string name)
			: base(name)
		{
		}

		public List<Unit> Units
		{
			get { return _units; }
		}
	}

	public class Unit : IOUnitStates<Unit>
	{
		public Unit(string name)
			: base(name)
		{
		}

		public bool SetLogicalState(RobIOUnitLogicalState state)
		{
			LogicalState = state;
			return true;
		}
	}

	public class IOSignal
	{
		internal static readonly IOSignalType[] SignalTypes =
		{
			IOSignalType.DigitalInput, IOSignalType.DigitalOutput, IOSignalType.AnalogInput,
			IOSignalType.AnalogOutput, IOSignalType.GroupInput, IOSignalType.GroupOutput
		};

		private readonly Unit _unit;
		private double _value;

		public IOSignal(string name, IOSignalType type, Unit unit)
		{
			Name = name;
			Type = type;
			_unit = unit;
			AccessLevel = RobIOSignalAccessLevel.ReadOnly;
			MaxValue = 1;
		}

		/// <summary>
		/// Raised with the new value when the value is set.
		/// </summary>
		public event Handler<IOSignal, double> ValueChanged;

		public string Name { get; private set; }

		public IOSignalType Type { get; private set; }

		public string SignalTypeString
		{
			get { return GetSignalTypeString(Type); }
		}

		public double Value
		{
			get { return _value; }
			set
			{
				_value = value;
				ValueChanged?.Invoke(this, value);
			}
		}

		/// <summary>
		/// Whether the signal is simulated.
		/// </summary>
		public bool Blocked { get; set; }

		/// <summary>
		/// Ok while the signal's unit is activated.
		/// </summary>
		public RobIOSignalValueQuality Quality
		{
			get { return _unit.LogicalState == RobIOUnitLogicalState.Activated ? RobIOSignalValueQuality.Ok : RobIOSignalValueQuality.Bad; }
		}

		public RobIOSignalAccessLevel AccessLevel { get; set; }

		internal double MinValue { get; set; }

		internal double MaxValue { get; set; }

		internal bool IsCommon { get; set; }

		internal bool IsSafety { get; set; }

		public double ReadSignalMinValue()
		{
			return MinValue;
		}

		public double ReadSignalMaxValue()
		{
			return MaxValue;
		}

		/// <summary>
		/// Tells the controller that a subscription is on its way; the in-memory controller needs no notice.
		/// </summary>
		public void SetSubscriptionInProgress(bool inProgress)
		{
		}

		internal static string GetSignalTypeString(IOSignalType type)
		{
			string kind = (type & IOSignalType.Digital) != 0 ? "D" : (type & IOSignalType.Analog) != 0 ? "A" : "G";
			return kind + ((type & IOSignalType.Input) != 0 ? "I" : "O");
		}

		internal bool IsOfKind(IOFilterType filter)
		{
			switch (filter)
			{
				case IOFilterType.Undefined:
					return true;
				case IOFilterType.MostCommon:
					return IsCommon;
				case IOFilterType.SafetyStates:
					return IsSafety;
				default:
					return Type.ToString() == filter.ToString();
			}
		}
	}
}
