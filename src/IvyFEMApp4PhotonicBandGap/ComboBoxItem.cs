/*
 * Pairs a display string with an arbitrary value for one combo box entry.
 */
namespace IvyFEMApp4PhotonicBandGap
{
    /// <summary>
    /// コンボボックスの項目 (表示する文字列と値)
    /// </summary>
    public class ComboBoxItem
    {
        public string Text { get; set; } = "";
        public object Value { get; set; } = null;
    }
}
