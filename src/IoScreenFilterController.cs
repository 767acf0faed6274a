/*
 * Holds the list of I/O filter categories, the selected category index and the scroll window shown
 * by the filter viewer. Category names come from every member of the IoSelection enum, translated
 * through resources when they are present. Navigate moves the selection with wrap-around and keeps
 * it inside the visible window. Every change raises ModelUpdated, and CallOnEnter raises OnEnter
 * so the owner can apply the selection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using DRAVEVIO.Robotics.Paint.Resources;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.IO
{
  public class IoScreenFilterController : TpuControlBase
  {
    private Resources.Resources _resources;
    public event System.EventHandler ModelUpdated;
    public event System.EventHandler OnEnter;
    private List<string> _lines = new List<string>();
    int _filterIndex;
    int _filterLength;
    IoScreenController _ioScreenController;
    int _visibleLines;
    int _topLine;

    public IoScreenFilterController(IoScreenController ioScreenController, Resources.Resources resources)
    {
      _ioScreenController = ioScreenController;
      _resources = resources;
      UpdateFilterContent();
      _visibleLines = 10;
    }

    public int FilterListLength
    {
      get { return _filterLength; }
    }
    public int VisibleLines
    {
      get { return _visibleLines; }
    }
    public int TopLine
    {
      get { return _topLine; }
    }
    /// <summary>
    /// The list index is cast straight to the enum, so the cast matches the shown item only when
    /// the enum values count 0, 1, 2 in declaration order.
    /// </summary>
    public IoSelection SelectedIoSelection
    {
      get { return (IoSelection)_filterIndex; }
      set
      {
        _filterIndex = (int)value;
        FireModelUpdated();
      }
    }

    internal List<String> GetFilterNames()
    {
      List<string> arr = new List<string>();
      foreach (Enum enum_item in GetValues(IoSelection.MostCommon))
      {
        if (null != _resources)
        {
          arr.Add(this._resources.GetString(enum_item.ToString()));
        }
        else
        {
          arr.Add(enum_item.ToString());
        }
      }
      return arr;
    }

    internal List<string> GetLines()
    {
      List<string> arr = new List<string>();
      for (int i = _topLine; i < _visibleLines + _topLine; i++)
      {
        if (i >= 0 && i <= _lines.Count - 1)
        {
          arr.Add(_lines[i]);
        }
      }

      return arr;
    }

    /// <summary>
    /// Only the argument's type is used. It returns every public static field of that enum type,
    /// which means every member, in reflection order.
    /// </summary>
    public static IEnumerable<Enum> GetValues(Enum enumeration)
    {
      List<Enum> type_list = new List<Enum>();
      FieldInfo[] fields = enumeration.GetType().GetFields(BindingFlags.Static | BindingFlags.Public);
      foreach (FieldInfo field in fields)
      {
        type_list.Add((Enum)field.GetValue(enumeration));
      }
      return type_list;
    }

    internal int FilterListIndex
    {
      get { return _filterIndex; }
    }
    /// <summary>
    /// Returns at most VisibleLines entries starting at TopLine, and skips indices outside the
    /// list. For example, with 12 names, top 8 and 10 visible lines, it returns items 8 to 11.
    /// </summary>
    public System.Collections.Generic.IList<string> Lines
    {
      get
      {
        List<string> arr = new List<string>();

        for (int i = _topLine; i < _visibleLines + _topLine; i++)
        {
          if (i >= 0 && i <= _lines.Count - 1)
          {
            arr.Add(_lines[i]);
          }
        }

        return arr.AsReadOnly();
      }
    }

    /// <summary>
    /// Rebuilds the names and resets both the selection and the scroll position to the first entry.
    /// </summary>
    private void UpdateFilterContent()
    {
      _filterIndex = 0;
      _topLine = 0;
      lock (_lines)
      {
        _lines.Clear();
        _lines = GetFilterNames();
      }
      _filterLength = _lines.Count;
    }

    private void FireModelUpdated()
    {
      if (null != ModelUpdated)
        ModelUpdated(this, new EventArgs());
    }
    public void CallOnEnter()
    {
      if (null != OnEnter)
        OnEnter(this, new EventArgs());
    }
    /// <summary>
    /// Changing the window size also resets the selection to the first category.
    /// </summary>
    public void SetVisibleLines(int numberOfLines)
    {
      _visibleLines = numberOfLines;
      UpdateFilterContent();
      FireModelUpdated();
    }
    /// <summary>
    /// Other directions leave the index alone but still raise ModelUpdated. For example, with 12
    /// entries and 10 visible lines, UP from 0 wraps to 11 with top 11 - 10 + 1 = 2, and DOWN from
    /// 9 with top 0 moves the top to 1.
    /// </summary>
    public void Navigate(NavigationDirection direction)
    {
      switch (direction)
      {
        case NavigationDirection.UP:
          --_filterIndex;
          break;

        case NavigationDirection.DOWN:
          ++_filterIndex;
          break;

        case NavigationDirection.END:
          _filterIndex = _filterLength - 1;
          break;

        case NavigationDirection.START:
          _filterIndex = 0;
          break;
      }

      // Wrap down

      if (_filterIndex > _filterLength - 1)
      {
        _filterIndex = 0;
        _topLine = 0;
      }

      // Wrap up

      if (_filterIndex < 0)
      {
        _filterIndex = _filterLength - 1;
        _topLine = _filterIndex - _visibleLines + 1;
        if (_topLine < 0)
        {
          _topLine = 0;
        }
      }

      if ((direction == NavigationDirection.UP) || (direction == NavigationDirection.START))
      {
        if (_filterIndex < _topLine)
        {
          _topLine = _filterIndex;
        }
      }

      if ((direction == NavigationDirection.DOWN) || (direction == NavigationDirection.END))
      {
        if (_filterIndex >= _visibleLines + _topLine)
        {
          _topLine = _filterIndex - _visibleLines + 1;
        }
      }

      FireModelUpdated();
    }
  }
}
