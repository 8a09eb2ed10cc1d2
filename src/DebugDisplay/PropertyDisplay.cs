/*
 * Pairs a SyncAttribute state with a settable ModeKind property. The state is fixed at
 * construction, either passed in directly or built from a capabilities value. The debugger display
 * shows the property's name and value alongside the state.
 */
namespace DebugDisplay
{
  using System.Diagnostics;
  using App.Attributes;
  using Modes2;

  [DebuggerDisplay("Name={Property.Name}, Value={Property.Value}, State={State}")]
  internal class PropertyDisplay
  {
    private SyncAttribute state;
    private ModeKind property;

    public PropertyDisplay(uint capabilities)
      : this(new SyncAttribute(capabilities))
    {
    }

    public PropertyDisplay(SyncAttribute rule)
    {
      this.state = rule;
    }


    public SyncAttribute State
    {
      get
      {
        return this.state;
      }
    }

    public ModeKind Property
    {
      get
      {
        return this.property;
      }
      set
      {
        this.property = value;
      }
    }
  }
}
