namespace de.welvavia.config_net.data
{
  using System.Collections.Generic;

  public class CMetaObjectCollection : List<CMetaObject>
  {
    /// <summary>
    /// Stays at its default of 0 until the owner sets it.
    /// </summary>
    public int ItemType;                       // must be set by using object

    public override string ToString()
    {
      return "*";
    }
  }
}
