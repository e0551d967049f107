/*
 * List of tool stack items with an id and a header, both fixed at construction. The constructor
 * copies the items from the given sequence into the list.
 */
using System.Collections.Generic;

namespace VelbeVik.Controls.Buttons
{
  public class ToolGroup : List<MyToolButtonStackItem>
  {
    public ToolGroup(string id, string header, IEnumerable<MyToolButtonStackItem> toolItems) : base(toolItems)
    {
      Id = id;
      Header = header;
    }

    public string Id { get; }

    public string Header { get; }
  }
}
