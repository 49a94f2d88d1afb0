using System.Collections.Generic;
using System.ComponentModel;

namespace SELTARIX.Components.Components {
  /// <summary>
  /// The "no value" tick box of an input table row, shared by the row's nullable fields.
  /// </summary>
  [ToolboxItem(false)]
  public class MultiNullableSelect: NullableSelect {
    /// <summary>
    /// Names of the fields this selector stands for.
    /// </summary>
    public List<string> FieldNames { get; } = new List<string>();

    /// <summary>
    /// True when the named field is one of this selector's and it is marked as empty.
    /// </summary>
    public bool this[string fieldName] {
      get {
        return this.IsNull && this.FieldNames.Contains(fieldName);
      }
    }
  }
}
