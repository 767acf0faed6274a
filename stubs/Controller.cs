// Stand-in for the IRC5 robot controller (DRAVEVIO.Robotics.Paint.Controller.IRC5), a device: held in memory
// and loaded from a configuration file (stubs/EIO.cfg is the sample; README.md gives its lines).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem.Internal;

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5
{
	public enum ControllerMode
	{
		Manual,
		Auto
	}

	public enum ControllerState
	{
		MotorsOff,
		MotorsOn
	}

	public class AutoConditionRequest
	{
	}

	public class Controller
	{
		private readonly IOSystem.IOSystem _ioSystem = new IOSystem.IOSystem();
		private ControllerMode _mode;
		private ControllerState _state;
		private Handler<Controller, ControllerMode, AutoConditionRequest[]> _modeChanged;
		private Handler<Controller, ControllerState> _stateChanged;

		public IOSystem.IOSystem IOSystem
		{
			get { return _ioSystem; }
		}

		/// <summary>
		/// Raised when the mode is set; a handler is called at once with the current mode when it is added.
		/// </summary>
		public event Handler<Controller, ControllerMode, AutoConditionRequest[]> ModeChanged
		{
			add
			{
				_modeChanged += value;
				value(this, _mode, new AutoConditionRequest[0]);
			}
			remove { _modeChanged -= value; }
		}

		/// <summary>
		/// Raised when the state is set; a handler is called at once with the current state when it is added.
		/// </summary>
		public event Handler<Controller, ControllerState> StateChanged
		{
			add
			{
				_stateChanged += value;
				value(this, _state);
			}
			remove { _stateChanged -= value; }
		}

		public ControllerMode Mode
		{
			get { return _mode; }
			set
			{
				_mode = value;
				_modeChanged?.Invoke(this, value, new AutoConditionRequest[0]);
			}
		}

		public ControllerState State
		{
			get { return _state; }
			set
			{
				_state = value;
				_stateChanged?.Invoke(this, value);
			}
		}

		/// <summary>
		/// Builds a controller from a configuration file: a line each of MODE, STATE, BUS, UNIT or SIGNAL;
		/// '#' starts a comment.
		/// </summary>
		public static Controller Load(string path)
		{
			Controller controller = new Controller();
			string[] lines = File.ReadAllLines(path);
			for (int number = 1; number <= lines.Length; number++)
			{
				string[] words = lines[number - 1].Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
				{
					continue;
				}
				try
				{
					controller.Read(words);
				}
				catch (Exception exception)
				{
					throw new FormatException(string.Format("{0}:{1}: {2}", path, number, exception.Message), exception);
				}
			}
			return controller;
		}

		private void Read(string[] words)
		{
			switch (words[0])
			{
				case "MODE":
					_mode = Parse<ControllerMode>(words[1]);
					break;
				case "STATE":
					_state = Parse<ControllerState>(words[1]);
					break;
				case "BUS":
					_ioSystem.Buses.Add(new Bus(words[1]));
					break;
				case "UNIT":
					Unit unit = new Unit(words[1]);
					foreach (string word in words.Skip(3))
					{
						RobIOUnitLogicalState logicalState;
						if (Enum.TryParse(word, out logicalState))
						{
							unit.LogicalState = logicalState;
						}
						else
						{
							unit.PhysicalState = Parse<RobIOUnitPhysicalState>(word);
						}
					}
					_ioSystem.Buses.Single(bus => bus.Name == words[2]).Units.Add(unit);
					break;
				case "SIGNAL":
					ReadSignal(words);
					break;
				default:
					throw new FormatException("unknown line " + words[0]);
			}
		}

		private void ReadSignal(string[] words)
		{
			IOSignalType type = IOSignal.SignalTypes.Single(t => IOSignal.GetSignalTypeString(t) == words[2]);
			Unit unit = _ioSystem.Buses.SelectMany(bus => bus.Units).Single(u => u.Name == words[3]);
			IOSignal signal = new IOSignal(words[1], type, unit);
			List<double> numbers = new List<double>();
			foreach (string word in words.Skip(4))
			{
				double number;
				if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				{
					numbers.Add(number);
				}
				else if (word == "common")
				{
					signal.IsCommon = true;
				}
				else if (word == "safety")
				{
					signal.IsSafety = true;
				}
				else if (word == "auto")
				{
					signal.AccessLevel = RobIOSignalAccessLevel.ReadOnly | RobIOSignalAccessLevel.Auto;
				}
				else if (word == "none")
				{
					signal.AccessLevel = RobIOSignalAccessLevel.None;
				}
				else
				{
					throw new FormatException("unknown word " + word);
				}
			}
			if (numbers.Count == 2)
			{
				signal.MinValue = numbers[0];
				signal.MaxValue = numbers[1];
			}
			_ioSystem.Signals.Add(signal);
		}

		private static T Parse<T>(string word)
		{
			return (T)Enum.Parse(typeof(T), word);
		}
	}
}
