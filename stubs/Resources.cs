// Stand-in for the maker's resource and logging libraries (DRAVEVIO.Robotics.Paint.Resources and .Logging):
// string tables embedded beside a type, the current language, and an exception log on standard error.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;

namespace DRAVEVIO.Robotics.Paint.Resources
{
	public enum Language
	{
		English,
		German
	}

	/// <summary>
	/// The string table embedded under a type's full name.
	/// </summary>
	public class Resources
	{
		private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

		public Resources(Type type)
		{
			Stream stream = type.Assembly.GetManifestResourceStream(type.FullName + ".resources");
			if (stream == null)
			{
				return;
			}
			using (ResourceReader reader = new ResourceReader(stream))
			{
				foreach (DictionaryEntry entry in reader)
				{
					_strings[(string)entry.Key] = entry.Value as string;
				}
			}
		}

		/// <summary>
		/// The text of that name, or the name itself when the table has none.
		/// </summary>
		public string GetString(string name)
		{
			string text;
			return _strings.TryGetValue(name, out text) ? text : name;
		}
	}

	public class ResourceManager
	{
		private static readonly ResourceManager _instance = new ResourceManager();
		private Language _language;

		public event Handler<ResourceManager, Language> LanguageChanged;

		public static ResourceManager Instance
		{
			get { return _instance; }
		}

		public Language Language
		{
			get { return _language; }
			set
			{
				_language = value;
				LanguageChanged?.Invoke(this, value);
			}
		}
	}
}

namespace DRAVEVIO.Robotics.Paint.Logging
{
	public static class Log
	{
		public static void Exception(Exception exception)
		{
			Console.Error.WriteLine(exception);
		}
	}
}
