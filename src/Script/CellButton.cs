using MousePlus.Controls;

namespace MousePlus.Script
{
    /// <summary>
    /// A palette button of the action editor; its Title names the step it adds.
    /// </summary>
    public class CellButton : CellBox
    {
    }
}
