/*
 * Lists the kinds of number a numeric text box may accept.
 */
namespace Obrotro.Windows.Controls
{
    public enum NumericTextBoxType
    {
        Any,

        Integer,
        
        Decimal,
    }
}
