/*
 * Shows buses and units in a property grid, one root entry per added item, holding the item's name
 * and its logical and physical states. Add builds the entry on a pool thread and waits for it up
 * to a time limit before adding it to the grid.
 */
using System.Drawing.Design;
using System.Threading;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.IOSystem;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.IO
{
  public class TpuIOPropertyItem : TpuPropertyGrid
  {
    public TpuIOPropertyItem()
      : base()
    {
    }
    /// <summary>
    /// If building the entry takes longer than 4000 ms, nothing is added and the grid is left
    /// unchanged.
    /// </summary>
    public void Add(object ioItem)
    {
      AutoResetEvent dataUpdated = new AutoResetEvent(false);
      ITpuPropertyItem tpuPropertyItem = null;
      ThreadPool.QueueUserWorkItem(delegate
      {
        tpuPropertyItem = AddSymbol(null, ioItem);
        dataUpdated.Set();
      });
      if (!dataUpdated.WaitOne(4000, false))
        return;
      Items.Add(tpuPropertyItem);
      SelectRoot();
      Invalidate();
    }
    /// <summary>
    /// Only the top-level items are collapsed.
    /// </summary>
    public void CollapseAll()
    {
      foreach (ITpuPropertyItem symbolItem in Items)
      {
        symbolItem.Expanded = false;
      }
    }
    /// <summary>
    /// Any object that is neither a Bus nor a Unit yields empty strings. Tag keeps the original
    /// object.
    /// </summary>
    private TpuPropertyValueItem CreateNewPropertyItem(object ioItem)
    {
      string value = string.Empty;
      string logical = string.Empty;
      string physical = string.Empty;
      Bus bus = null;
      Unit unit = null;

      if (ioItem != null && ioItem is Bus)
      {
        bus = ioItem as Bus;
        if (bus != null)
        {
          value = bus.Name;
          logical = bus.LogicalState.ToString();
          physical = bus.PhysicalState.ToString();
        }
      }

      else if (ioItem != null && ioItem is Unit)
      {
        unit = ioItem as Unit;
        if (unit != null)
        {
          value = unit.Name;
          logical = unit.LogicalState.ToString();
          physical = unit.PhysicalState.ToString();
        }
      }

      TpuPropertyValueItem newProperty = new TpuPropertyValueItem(value, logical, physical);
      newProperty.Tag = ioItem;
      newProperty.Expanded = true;
      return newProperty;
    }

    /// <summary>
    /// With no parent, the new item itself becomes the root that is returned. With a parent, the
    /// new item is added as a child and the parent is returned.
    /// </summary>
    private ITpuPropertyItem AddSymbol(TpuPropertyValueItem parent, object ioItem)
    {
      TpuPropertyValueItem aNewChild = null;
      if (ioItem != null)
      {
        aNewChild = CreateNewPropertyItem(ioItem);
      }
      if (parent == null)
      {
        parent = aNewChild;
      }
      else
      {
        parent.Children.Add(aNewChild);
      }
      return parent;
    }

    /// <summary>
    /// A cast to TpuPropertyValueItem is required, so any other ITpuPropertyItem throws
    /// InvalidCastException.
    /// </summary>
    public string GetValue(ITpuPropertyItem iTpuPropertyItem)
    {
      return ((TpuPropertyValueItem)iTpuPropertyItem).GetValue(iTpuPropertyItem);
    }
  }
}
